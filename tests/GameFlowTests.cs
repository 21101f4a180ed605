/*
 * Drives the built game scene through whole play flows and checks the results with xUnit: loading
 * and saving a puzzle, aiming, charging power, shooting, the shot preview, the UI overlays and the
 * camera. Most facts start from Play, then feed input through the scene's UI components or its
 * input handler, advance simulated time with EngineHost, and assert on positions, UI state and the
 * recorded event lists. The constructor subscribes to Application.logMessageReceived and Dispose
 * unsubscribes, so each fact collects its own warnings and errors in logs. xUnit creates a new
 * instance for each fact, so logs starts empty every time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Game flow through the game scene: load, save, aim, power, shot, preview, overlays and camera.</summary>
public class GameFlowTests : TestScene, IDisposable
{
    /// <summary>
    /// Short alias for the table height; every ball and object placed here uses it so that it sits
    /// on the table plane.
    /// </summary>
    private const float Y = GameScene.TableY;
    /// <summary>
    /// The second ball sits here so that AimPastPoolBall can set up a shot whose preview reaches
    /// it; J07 and the second-contact fact both depend on this spot.
    /// </summary>
    private static readonly Vector3 SecondBallSpot = new Vector3(-0.3943f, Y, -0.3056f);
    /// <summary>
    /// Holds entries such as "Warning: ..." or "Error: ..." built by Log, and the save and load
    /// facts match on those prefixes.
    /// </summary>
    private readonly List<string> logs = new List<string>();

    public GameFlowTests()
    {
        // Application.logMessageReceived is a static event, so Dispose must remove this handler or
        // the handlers of finished facts would keep collecting messages.
        Application.logMessageReceived += Log;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Log;
    }

    [Fact]
    public void J01_LoadPuzzleAndBeginPlay()
    {
        // Registration comes before Build so that the teleporter prefab can be loaded by its
        // resource path on the next line.
        GameScene.RegisterTeleporterPrefabs();
        GameScene s = GameScene.Build();
        var stray = (GameObject)Object.Instantiate(Resources.LoadAll("Prefabs/DynamicObject_TeleportBlue", typeof(GameObject))[0]);
        s.CueBall.position = new Vector3(0.3f, Y, 0.3f);
        // Gives the pool ball the -1 id, which J02 shows the save path warns about as unset.
        s.PoolBall.GetComponent<RestorableGameObject>().UniqueID = -1;
        // Id 2 must be matched by the loaded puzzle: it is expected to get exactly one Initialize
        // call and to be moved to (0.22, Y, 0.2).
        InitializeRecorder second = new GameObject("Second").AddComponent<InitializeRecorder>();
        second.UniqueID = 2;
        EngineHost.RunSeconds(1f);

        Assert.True(stray == null);
        Assert.Equal(1, second.Initialized);
        Assert.True(Vector3.Distance(new Vector3(0.22f, Y, 0.2f), second.transform.position) < 1e-4f);
        // Exactly two teleporters must remain once the stray one is gone. The red one carries id 3
        // and sits at (-0.5, Y, 0.5).
        DynamicObject_Teleporter[] teleporters = Object.FindObjectsOfType<DynamicObject_Teleporter>();
        Assert.Equal(2, teleporters.Length);
        DynamicObject_Teleporter red = Array.Find(teleporters, t => t.resourceType == WorldObjectType.DynamicObject_TeleportRed);
        Assert.Equal(3, red.UniqueID);
        Assert.True(Vector3.Distance(new Vector3(-0.5f, Y, 0.5f), red.transform.position) < 1e-4f);
        // The cue ball was moved to (0.3, Y, 0.3) before loading, so finding it at (0, Y, -0.4)
        // shows the load placed it.
        Assert.True(Vector3.Distance(new Vector3(0f, Y, -0.4f), s.CueBall.position) < 1e-4f);
        Assert.Equal(0, s.StateManager.CurrentRound);
        // Pins the exact order of the state events during the first second, so any extra or
        // reordered event fails the fact.
        Assert.Equal(new[] { GameStateEventType.EnterGameState_Aim, GameStateEventType.GameIntroFinished, GameStateEventType.RoundsAnimFinished }, Events.States);
        Assert.True(s.PowerButton.eventTrigger.gameObject.activeSelf);
    }

    [Fact]
    public void J02_SavePuzzleWritesSavablesAndLoadsBack()
    {
        // The 30° turn about y is checked later through the saved rotation's y component, to three
        // decimals.
        BaseSavableWorldObject ball = Savable("Ball", new Vector3(0.1f, Y, 0.2f), 7);
        ball.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
        Savable("Teleporter", new Vector3(-0.3f, Y, 0f), 8, WorldObjectType.DynamicObject_TeleportRed);
        // An id of -1 must be left out of the save and reported with a warning, which is why only
        // two saved entries are expected.
        Savable("Unset", Vector3.zero, -1);

        Serializer.SaveWorldState("GameFlowSave");
        string path = Serializer.GetPuzzlePath("GameFlowSave");
        // The file is deleted before the assertions run, so a failing assertion does not leave it
        // behind.
        WorldSaveData data = SerializeHelper.DeserializeXML<WorldSaveData>(File.ReadAllText(path));
        File.Delete(path);

        // Null slots in worldObjects are skipped before counting.
        List<RawSaveData> saved = new List<RawSaveData>(data.worldObjects).FindAll(d => d != null);
        Assert.Equal(2, saved.Count);
        RawSaveData first = saved.Find(d => d.UniqueID == 7);
        Assert.Equal(WorldObjectType.eWorldObject, first.resourceType);
        Assert.True(Vector3.Distance(new Vector3(0.1f, Y, 0.2f), first.position) < 1e-5f);
        Assert.Equal(30f, first.rotation.y, 3);
        Assert.Equal(WorldObjectType.DynamicObject_TeleportRed, saved.Find(d => d.UniqueID == 8).resourceType);
        Assert.Contains(logs, l => l.StartsWith("Warning") && l.Contains("-1 UniqueID @Unset"));

        // The ball is moved after this save, so finding it back at (0.1, Y, 0.2) after
        // LoadWorldStateTest shows that the saved state was restored.
        Serializer.SaveWorldState("Foo");
        ball.transform.position = new Vector3(0.5f, Y, 0.5f);
        Serializer serializer = new GameObject("Serializer").AddComponent<Serializer>();
        serializer.LoadWorldStateTest();
        // The fact waits two frames before checking, giving the load time to finish.
        EngineHost.RunFrames(2);
        File.Delete(Serializer.GetPuzzlePath("Foo"));
        Assert.True(Vector3.Distance(new Vector3(0.1f, Y, 0.2f), ball.transform.position) < 1e-5f);
    }

    [Fact]
    public void J03_PowerButtonChargesAndFires()
    {
        GameScene s = Play();
        // Holding for half a second is expected to charge the power to between 0.09 and 0.13.
        s.PowerButton.OnTouchDown();
        EngineHost.RunSeconds(0.5f);
        float power = s.Cue.Power;

        Assert.InRange(power, 0.09f, 0.13f);
        // The button label shows the power as a whole percent; for example, 0.11 becomes "11".
        Assert.Equal(Mathf.Round(power * 100f).ToString(), s.PowerButton.GetComponentInChildren<Text>().text);
        Assert.Contains(GameStateEventType.OnUIPowerIncrement, Events.States);
        // Releasing must keep the charged value and hand the same number to both the cue and the
        // indicator.
        s.PowerButton.OnTouchUp();
        Assert.Equal(power, s.Cue.Power);
        Assert.Equal(power, s.Indicator.Power);
        Assert.Contains(GameStateEventType.EnterGameState_Play, Events.States);
    }

    [Fact]
    public void J04_ShotFiresCueBallThenReportsAllStopped()
    {
        GameScene s = Play();
        // An angle of 90 points along +x, which the velocity checks confirm: x lies between 4 and
        // 4.5 at power 1, and z is 0.
        s.Cue.Angle = 90f;
        s.Cue.Power = 1f;
        s.StateManager.Goto_PlayMode();
        EngineHost.RunSeconds(0.1f);

        Assert.Equal(1, Events.Count(GameWorldEventType.CueBallFired));
        EngineHost.RunFrames(3);
        Assert.InRange(s.CueBall.velocity.x, 4f, 4.5f);
        Assert.Equal(0f, s.CueBall.velocity.z, 4);
        // After 7.4 s the ball must still be rolling faster than 0.05, and within the next 0.8 s
        // the stop event must fire exactly once with the velocity zeroed.
        EngineHost.RunSeconds(7.3f);
        Assert.True(s.CueBall.velocity.magnitude > 0.05f);
        Assert.Equal(0, Events.Count(GameWorldEventType.AllBallsStopped));
        EngineHost.RunSeconds(0.8f);
        Assert.Equal(1, Events.Count(GameWorldEventType.AllBallsStopped));
        Assert.Equal(Vector3.zero, s.CueBall.velocity);
    }

    [Fact]
    public void J05_RadialDragTurnsCueAndSnaps()
    {
        GameScene s = Play();
        // Starting at 350 makes the drag pass 360, so the fact can check that the angle is
        // unwrapped during the drag and wrapped again on release.
        s.Input.CueAngleValueChange(350f);
        Vector3 ball = s.Camera.WorldToScreenPoint(s.CueBall.position);
        ball.z = 0f;
        // The mouse starts 300 pixels below the ball's screen point, and the loop moves it around
        // a circle of that radius.
        EngineHost.SetMousePosition(ball + new Vector3(0f, -300f, 0f));
        EngineHost.RunFrames(1);
        s.Aim.BeginDrag();
        // There are 18 steps of 5°, a 90° sweep. If the sweep adds to 350, the angle reads 440
        // during the drag and 80 after EndDrag.
        for (int i = 1; i <= 18; i++)
        {
            float a = i * 5f * Mathf.Deg2Rad;
            EngineHost.SetMousePosition(ball + new Vector3(-Mathf.Sin(a), -Mathf.Cos(a), 0f) * 300f);
            EngineHost.RunFrames(1);
            s.Aim.Drag();
        }
        float dragged = s.Aim.Angle;

        Assert.True(dragged > 360f, "angle " + dragged);
        Assert.Equal(dragged, s.Cue.Angle, 3);
        Assert.Equal(dragged, s.Indicator.Angle, 3);
        s.Aim.EndDrag();
        Assert.Equal(dragged - 360f, s.Aim.Angle, 3);
        Assert.Equal(s.Aim.Angle, s.Cue.Angle, 3);

        // The heading 315 matches atan2(x, z), the convention used at 609, from (0.3, -0.3)
        // towards the table origin: atan2(-0.3, 0.3) = -45°, which wraps to 315.
        s.CueBall.position = new Vector3(0.3f, Y, -0.3f);
        s.StateManager.Goto_NextRound(true);
        Assert.Equal(315f, s.Aim.Angle, 2);
        Assert.Equal(315f, s.Cue.Angle, 2);
    }

    [Fact]
    public void J06_PaddlesTurnFasterWhenHeldAndHideOnPower()
    {
        GameScene s = Play();
        RectTransform left = (RectTransform)s.Paddles.transform.GetChild(0);
        // With the left paddle selected the cue angle falls, so firstHalf is the negated angle.
        EventSystem.current.SetSelectedGameObject(left.gameObject);
        s.Paddles.OnPointerDown();
        EngineHost.RunSeconds(0.5f);
        float firstHalf = -s.Cue.Angle;
        EngineHost.RunSeconds(0.5f);
        float secondHalf = -firstHalf - s.Cue.Angle;
        s.Paddles.OnPointerUp();

        // Holding longer must turn faster: the second half second must turn more than twice as far
        // as the first.
        Assert.True(firstHalf > 0.3f && secondHalf > 2f * firstHalf, firstHalf + " then " + secondHalf);
        // With nothing selected, the same press turns the other way and the angle rises.
        EventSystem.current.SetSelectedGameObject(null);
        float before = s.Cue.Angle;
        s.Paddles.OnPointerDown();
        EngineHost.RunSeconds(0.5f);
        s.Paddles.OnPointerUp();
        Assert.True(s.Cue.Angle > before);

        float shownX = left.anchoredPosition.x;
        // Pressing power is expected to slide the paddles 250 units left along the anchored x.
        s.PowerButton.OnTouchDown();
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(shownX - 250f, left.anchoredPosition.x, 2);
    }

    [Fact]
    public void J07_ShotPreviewFindsBallsAndFollowsTeleporter()
    {
        GameScene s = Play();
        AimPastPoolBall(s);

        // The first contact is expected at 0.2 to 0.26, and child 1 of the indicator must lie near
        // (0, Y, 0.1466) on the +z line.
        Assert.InRange(s.Indicator.HasFirstBallContact, 0.2f, 0.26f);
        Assert.True(Vector3.Distance(new Vector3(0f, Y, 0.1466f), s.Indicator.transform.GetChild(1).position) < 0.002f);
        Assert.InRange(s.Indicator.HasSecondBallContact, 0f, 0.05f);

        // Aims from the cue ball's start (0, Y, -0.4) straight at the red teleporter at (-0.5, Y,
        // 0.5): an offset of (-0.5, 0.9). Child 5 is then expected within 0.1 of (0.5, -0.5) in
        // x-z.
        s.Input.CueAngleValueChange(Mathf.Atan2(-0.5f, 0.9f) * Mathf.Rad2Deg);
        EngineHost.RunFrames(1);
        Vector3 secondLine = s.Indicator.transform.GetChild(5).position;
        Assert.True(new Vector2(secondLine.x - 0.5f, secondLine.z + 0.5f).magnitude < 0.1f, secondLine.ToString());
    }

    [Fact]
    public void J08_ExitRetryComboOpensAndClosesOnRelease()
    {
        // The object is created inactive so that all the button fields are assigned before the
        // component wakes on SetActive.
        GameObject go = Inactive("Combo");
        AimModeExitRetryCombo combo = go.AddComponent<AimModeExitRetryCombo>();
        var images = new List<Image>();
        // Each button is named after the combo field it is stored in.
        foreach (string field in new[] { "btnCombo", "btnExit", "btnRetry" })
        {
            var button = new GameObject(field, typeof(RectTransform), typeof(Image));
            button.transform.SetParent(go.transform, false);
            images.Add(button.GetComponent<Image>());
            Set(combo, field, button.transform);
        }
        RectTransform retry = (RectTransform)images[2].transform;
        retry.anchoredPosition = new Vector2(0f, 120f);
        go.SetActive(true);
        EngineHost.RunFrames(1);

        // After Show, the combo icon must fade out while exit and retry become visible and
        // clickable, with retry at its laid-out y of 120.
        combo.Show();
        EngineHost.RunSeconds(1.2f);
        Assert.Equal(0f, images[0].color.a, 3);
        Assert.Equal(1f, images[1].color.a, 3);
        Assert.Equal(1f, images[2].color.a, 3);
        Assert.Equal(120f, retry.anchoredPosition.y, 2);
        Assert.True(images[1].raycastTarget);

        // A full press and release anywhere must close the menu: the icon returns, retry slides
        // back to 0, and raycasts are turned off.
        EngineHost.SetMouseButton(0, true);
        EngineHost.RunFrames(1);
        EngineHost.SetMouseButton(0, false);
        EngineHost.RunSeconds(1f);
        Assert.Equal(1f, images[0].color.a, 3);
        Assert.Equal(0f, images[1].color.a, 3);
        Assert.Equal(0f, retry.anchoredPosition.y, 2);
        Assert.False(images[2].raycastTarget);
    }

    [Fact]
    public void J09_CameraSideBarFocusesObjectsAndToggles()
    {
        GameScene s = Play();
        Transform cam = s.Camera.transform;
        Image toggle = s.SideBar.transform.GetChild(2).GetComponentInChildren<Image>();

        // The first press enters camera mode, which must put the camera 0.8 from the focused ball;
        // right and left then step between the two balls.
        s.SideBar.OnCameraButtonPress();
        EngineHost.RunSeconds(0.6f);
        Assert.Contains(GameStateEventType.ShowCameraMovementUI, Events.States);
        Assert.Equal(0.8f, Vector3.Distance(cam.position, s.CueBall.position), 3);
        s.SideBar.OnBtnRightPressed();
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(0.8f, Vector3.Distance(cam.position, s.PoolBall.position), 3);
        s.SideBar.OnBtnLeftPressed();
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(0.8f, Vector3.Distance(cam.position, s.CueBall.position), 3);

        s.SideBar.OnCameraButtonPress();
        EngineHost.RunSeconds(0.6f);
        Assert.Contains(GameStateEventType.HideCameraMovementUI, Events.States);
        // Leaving camera mode must return the camera to (0, 3.3, 0).
        Assert.True(Vector3.Distance(new Vector3(0f, 3.3f, 0f), cam.position) < 1e-3f);
        s.SideBar.ToggleCamTopPersp();
        EngineHost.RunSeconds(0.6f);
        Assert.True(s.CameraFocus.IsTopdownPerp);
        Assert.Equal(60f, cam.eulerAngles.x, 1);
        Assert.Equal("TopDown", toggle.sprite.name);
        // The second toggle is checked with no wait, so the flag and the sprite must change at
        // once.
        s.SideBar.ToggleCamTopPersp();
        Assert.False(s.CameraFocus.IsTopdownPerp);
        Assert.Equal("Perspective", toggle.sprite.name);
    }

    [Fact]
    public void J10_PlayOverlayNextRewindFinishAndPenalty()
    {
        GameScene s = Play();
        Image rewind = s.Overlay.transform.GetChild(0).GetComponentInChildren<Image>();
        GameObject next = s.Overlay.transform.GetChild(1).GetChild(1).gameObject;
        // After a shot, the next button must appear with its active sprite, and pressing it
        // advances to round 1.
        Shoot(s);
        Assert.True(next.activeSelf);
        Assert.Equal("btnNextSpriteActive", next.GetComponent<Image>().sprite.name);
        s.Overlay.OnBtnNext();
        Assert.Equal(1, s.StateManager.CurrentRound);

        Vector3 roundStart = s.CueBall.position;
        EngineHost.RunSeconds(1f);
        Shoot(s);
        // The shot in round 1 shows the finish sprite, and rewinding must keep round 1, end in the
        // aim state and put the cue ball back where the round began.
        Assert.Equal("btnFinishSpriteActive", next.GetComponent<Image>().sprite.name);
        s.Overlay.OnBtnRewind();
        Assert.Equal(1, s.StateManager.CurrentRound);
        Assert.Equal(GameStateEventType.EnterGameState_Aim, Events.States[Events.States.Count - 1]);
        Assert.True(Vector3.Distance(roundStart, s.CueBall.position) < 1e-5f);

        s.Input.PowerButtonReleased(0.1f);
        // A penalty after a release must hide the next button, and OnBtnNext must then add no new
        // aim state.
        GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.PenatlyBarTriggerd, s.Overlay, s.CueBall.gameObject, null);
        EngineHost.RunSeconds(5f);
        Assert.False(next.activeSelf);
        int aims = Events.States.FindAll(t => t == GameStateEventType.EnterGameState_Aim).Count;
        s.Overlay.OnBtnNext();
        Assert.Equal(aims, Events.States.FindAll(t => t == GameStateEventType.EnterGameState_Aim).Count);

        s.Overlay.OnBtnRewind();
        // With a single round, a shot must leave next hidden and switch the rewind image to the
        // RewindOnly material.
        s.Puzzle.Rounds = 1;
        Shoot(s);
        Assert.False(next.activeSelf);
        Assert.Equal("RewindOnly", rewind.material.name);
    }

    [Fact]
    public void Rewind_MidRollOrDuringPocketPullLeavesBallsAtRestAndTheNextShotEnds()
    {
        GameScene s = Play();
        Vector3 cueStart = s.CueBall.position;
        Vector3 poolStart = s.PoolBall.position;
        Vector3 toPoolBall = poolStart - cueStart;
        // The aim angle follows atan2(x, z), so the cue points straight at the pool ball.
        s.Input.CueAngleValueChange(Mathf.Atan2(toPoolBall.x, toPoolBall.z) * Mathf.Rad2Deg);
        s.Input.PowerButtonReleased(0.5f);
        EngineHost.RunSeconds(1f);
        Assert.True(s.PoolBall.velocity.magnitude > 0.1f);
        // Rewinding while both balls still roll must leave both back at their starting spots,
        // within 1e-4, one second later.
        s.Overlay.OnBtnRewind();
        EngineHost.RunSeconds(1f);
        Assert.True(Vector3.Distance(cueStart, s.CueBall.position) < 1e-4f);
        Assert.True(Vector3.Distance(poolStart, s.PoolBall.position) < 1e-4f);

        s.Input.CueAngleValueChange(Mathf.Atan2(0.04f, 1.15f) * Mathf.Rad2Deg);
        s.Input.PowerButtonReleased(0.4f);
        for (int i = 0; i < 300 && !s.CueBall.isKinematic; i++)
        {
            EngineHost.RunFrames(1);
        }
        Assert.True(s.CueBall.isKinematic);
        s.Overlay.OnBtnRewind();
        Shoot(s);
        // Exactly one stop event must fire across the whole fact, so neither of the rewound shots
        // may report one.
        Assert.Equal(1, Events.Count(GameWorldEventType.AllBallsStopped));
    }

    [Fact]
    public void J11_ShakeAndVertigoMoveTheCamera()
    {
        GameObject go = Inactive("Camera");
        // The camera is built alone, tagged as the main camera, with a linear 0 to 1 curve for the
        // vertigo effect.
        go.tag = "MainCamera";
        Camera cam = go.AddComponent<Camera>();
        go.AddComponent<CameraFocusController>();
        go.AddComponent<CameraShakeFX>();
        Set(go.AddComponent<CameraVertigoFX>(), "curve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        go.SetActive(true);
        EngineHost.RunFrames(1);
        Vector3 rest = cam.transform.position;

        Ball("CueBall", new Vector3(0f, Y, 0f));
        // The balls start 0.03 apart, and exactly one hit event is expected within six frames.
        Ball("PoolBall", new Vector3(0.03f, Y, 0f)).velocity = new Vector3(1f, 0f, 0f);
        float shake = 0f;
        for (int i = 0; i < 6; i++)
        {
            EngineHost.RunFrames(1);
            shake = Mathf.Max(shake, Vector3.Distance(rest, cam.transform.position));
        }
        Assert.Equal(1, Events.Count(GameWorldEventType.PoolBallHitByCueBall));
        // The largest offset seen must fall between 0.003 and 0.06, and the camera must settle
        // back to rest within half a second.
        Assert.InRange(shake, 0.003f, 0.06f);
        EngineHost.RunSeconds(0.5f);
        Assert.True(Vector3.Distance(rest, cam.transform.position) < 1e-5f);

        // A power of 0.4 is expected to drop the camera by 0.3 and widen the field of view from 60
        // to 70.
        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerIncrement, null, 0.4f);
        EngineHost.RunFrames(1);
        Assert.Equal(rest.y - 0.3f, cam.transform.position.y, 3);
        Assert.Equal(70f, cam.fieldOfView, 2);
        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerButtonCanceled, null);
        EngineHost.RunSeconds(0.4f);
        // 0.4 s after cancelling, the field of view must lie strictly between its two ends, so it
        // eases back rather than jumping.
        Assert.InRange(cam.fieldOfView, 60.5f, 69.5f);
        // Charging again partway through the return must bring it back to 70 within three frames.
        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerIncrement, null, 0.4f);
        EngineHost.RunFrames(3);
        Assert.Equal(70f, cam.fieldOfView, 2);
        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerButtonCanceled, null);
        EngineHost.RunSeconds(0.9f);
        Assert.Equal(rest.y, cam.transform.position.y, 4);
        Assert.Equal(60f, cam.fieldOfView, 3);

        // Turning off only the shake must leave the vertigo field of view change working.
        go.GetComponent<CameraShakeFX>().OverrideDisabled = true;
        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerIncrement, null, 0.4f);
        EngineHost.RunFrames(1);
        Assert.Equal(70f, cam.fieldOfView, 2);
    }

    [Fact]
    public void PowerButton_LeavingAreaOrReleasingAtZeroCancelsAndAllowsAnotherPress()
    {
        GameScene s = Play();
        s.PowerButton.OnTouchDown();
        EngineHost.RunSeconds(0.5f);
        Assert.True(s.Cue.Power > 0f);
        // Leaving the area and then releasing must each send a cancel, two in all, with no
        // button-up and no play state, and the power must drop back to 0.
        s.PowerButton.OnDragAreaExit();
        s.PowerButton.OnTouchUp();
        EngineHost.RunSeconds(0.5f);

        Assert.Equal(2, Events.States.FindAll(t => t == GameStateEventType.OnUIPowerButtonCanceled).Count);
        Assert.DoesNotContain(GameStateEventType.OnUIPowerButtonUp, Events.States);
        Assert.DoesNotContain(GameStateEventType.EnterGameState_Play, Events.States);
        Assert.Equal(0f, s.Cue.Power, 4);
        // A later press and release must still fire a shot, so cancelling leaves the button
        // usable.
        s.PowerButton.OnTouchDown();
        EngineHost.RunSeconds(0.5f);
        s.PowerButton.OnTouchUp();
        Assert.Contains(GameStateEventType.EnterGameState_Play, Events.States);
    }

    [Fact]
    public void HandleLoadByXML_MalformedOrEmptyXmlLogsErrorAndRemovesNothing()
    {
        BaseSavableWorldObject spawned = Savable("Spawned", Vector3.zero, 5, WorldObjectType.DynamicObject_TeleportRed);
        Serializer serializer = new GameObject("Serializer").AddComponent<Serializer>();
        // A truncated document and an empty string each log their own error prefix, and the
        // spawned object must survive both.
        serializer.LoadWorldStateByXML("<WorldSaveData><worldObjects>");
        serializer.LoadWorldStateByXML("");
        EngineHost.RunFrames(2);

        Assert.True(spawned != null);
        Assert.Contains(logs, l => l.StartsWith("Error: HandleLoadByXML - Failed parsing XML"));
        Assert.Contains(logs, l => l.StartsWith("Error: HandleLoadByXML - Xml null or empty"));
    }

    [Fact]
    public void ShotIndicator_SecondContactResetsWhenSecondBallLeavesPath()
    {
        GameScene s = Play();
        Rigidbody second = AimPastPoolBall(s);
        Assert.True(s.Indicator.HasSecondBallContact >= 0f);
        // Moving the second ball off the path must reset its contact to -1 on the next frame while
        // the first contact stays.
        second.position = new Vector3(1f, Y, 1f);
        EngineHost.RunFrames(1);

        Assert.Equal(-1f, s.Indicator.HasSecondBallContact);
        Assert.True(s.Indicator.HasFirstBallContact >= 0f);
    }

    private static GameScene Play()
    {
        GameScene.RegisterTeleporterPrefabs();
        GameScene s = GameScene.Build();
        // One second covers the intro, so the scene is in the aim state when Play returns.
        EngineHost.RunSeconds(1f);
        return s;
    }

    /// <summary>Fires a slow shot toward +x, clear of every object, and waits until all balls stopped.</summary>
    private static void Shoot(GameScene s)
    {
        // A slow shot at 90 points along +x. At power 0.1, five seconds is the wait the overlay
        // and rewind facts rely on.
        s.Input.CueAngleValueChange(90f);
        s.Input.PowerButtonReleased(0.1f);
        EngineHost.RunSeconds(5f);
    }

    /// <summary>Puts the pool ball just right of +z and aims along +z onto it, with a second ball on the reflected path.</summary>
    private static Rigidbody AimPastPoolBall(GameScene s)
    {
        // The 0.02 x offset makes the cue ball strike the pool ball off-centre on a +z aim.
        s.PoolBall.position = new Vector3(0.02f, Y, 0.2f);
        // This second body reuses the "PoolBall" name and is returned so callers can move it
        // later.
        Rigidbody second = Ball("PoolBall", SecondBallSpot);
        s.Input.CueAngleValueChange(0f);
        EngineHost.RunFrames(1);
        return second;
    }

    private static BaseSavableWorldObject Savable(string name, Vector3 position, int id, WorldObjectType type = WorldObjectType.eWorldObject)
    {
        // Created inactive so the id and type are set before the component's activation callbacks
        // run.
        GameObject go = Inactive(name, position);
        BaseSavableWorldObject savable = go.AddComponent<BaseSavableWorldObject>();
        savable.UniqueID = id;
        savable.resourceType = type;
        go.SetActive(true);
        return savable;
    }

    private void Log(string condition, string stackTrace, LogType type)
    {
        // Plain Log messages are dropped, so only warnings, errors and the like reach logs.
        if (type != LogType.Log)
        {
            logs.Add(type + ": " + condition);
        }
    }

    /// <summary>A scene object that counts the Serializer's Initialize calls.</summary>
    private class InitializeRecorder : BaseSavableWorldObject
    {
        /// <summary>
        /// Counts the Initialize calls; J01 expects exactly one.
        /// </summary>
        public int Initialized;

        public override void Initialize()
        {
            Initialized++;
        }
    }
}
