/*
 * Tests the effect, UI, designer, store-art and video-ad components by building each one inactive,
 * setting its private fields by reflection, activating it, and then advancing simulated frames or
 * seconds before asserting on the results. Some state outlives a single component and is checked
 * directly: the static CapturedImages table, Time.timeScale, the capture folder on disk and the
 * GameSceneViews player preference. The ad tests share adEvents, which the Ads helper fills from
 * each manager's IncentifiedEvent.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>Effects, the slider, the designer and store art tools, and the video ads (J25–J31).</summary>
public class ToolsAndAdsTests : TestScene
{
    /// <summary>
    /// Receives the AdEvent of every IncentifiedEvent raised by a manager built through Ads; tests
    /// that check several cases clear it before each one.
    /// </summary>
    private readonly List<VideoAdsManager.AdEvent> adEvents = new List<VideoAdsManager.AdEvent>();

    [Fact]
    public void J25_RemoveDestroysWhatCollidesAfterDelay()
    {
        // The ball is placed 0.05 from the wall's centre, inside the wall's 0.1 sphere, so the two
        // overlap from the first step.
        GameObject wall = Inactive("Wall");
        wall.AddComponent<SphereCollider>().radius = 0.1f;
        Set(wall.AddComponent<Remove>(), "delay", 0.5f);
        wall.SetActive(true);
        GameObject ball = new GameObject("Ball", typeof(SphereCollider), typeof(Rigidbody));
        ball.transform.position = new Vector3(0.05f, 0f, 0f);

        // With a 0.5 s delay, the ball must still exist at 0.4 s and be gone by 0.6 s. The null
        // checks rely on Unity's equality, which reports destroyed objects as null.
        EngineHost.RunSeconds(0.4f);
        Assert.True(ball != null);

        EngineHost.RunSeconds(0.2f);
        Assert.True(ball == null);
        // Only the object that touched the wall is destroyed; the wall itself stays.
        Assert.True(wall != null);
    }

    [Fact]
    public void J26_VfxRotateSpinsAboutY()
    {
        VFX_Rotate spinner = new GameObject("Spinner").AddComponent<VFX_Rotate>();
        spinner.rotationSpeed = 90f;

        // At 90 degrees per second, half a second turns the spinner 45 degrees, and only about y.
        EngineHost.RunSeconds(0.5f);

        Vector3 euler = spinner.transform.eulerAngles;
        Assert.Equal(45f, euler.y, 2);
        Assert.Equal(0f, euler.x, 3);
        Assert.Equal(0f, euler.z, 3);
    }

    [Fact]
    public void J27_ShaderVectorFollowsTarget()
    {
        Transform target = new GameObject("Target").transform;
        GameObject ui = Inactive("Glow");
        Image image = ui.AddComponent<Image>();
        // A fresh material is assigned so the vector can be read back from image.material.
        image.material = new Material();
        SetShaderWorldPosition follower = ui.AddComponent<SetShaderWorldPosition>();
        Set(follower, "targetObject", target);
        Set(follower, "shaderPropertyName", "_BallPos");
        // Both fields are set before activation so the component finds them when it starts.
        ui.SetActive(true);

        target.position = new Vector3(1f, 2f, 3f);
        EngineHost.RunFrames(1);
        // The target's world position is copied into the vector with w set to 0, and it is copied
        // again every frame, as the second move shows.
        Assert.Equal(new Vector4(1f, 2f, 3f, 0f), image.material.GetVector("_BallPos"));

        target.position = new Vector3(-4f, 0.5f, 0f);
        EngineHost.RunFrames(1);
        Assert.Equal(new Vector4(-4f, 0.5f, 0f, 0f), image.material.GetVector("_BallPos"));
    }

    [Fact]
    public void J28_MaterialDesignSliderShowsPercentAndAnimatesDrag()
    {
        GameObject go = Inactive("Slider");
        MaterialDesignSlider mds = go.AddComponent<MaterialDesignSlider>();
        var normal = new GameObject("Normal", typeof(RectTransform), typeof(CanvasGroup), typeof(Text)).GetComponent<CanvasGroup>();
        var down = new GameObject("Down", typeof(RectTransform), typeof(CanvasGroup), typeof(Text)).GetComponent<CanvasGroup>();
        Image fill = new GameObject("Fill").AddComponent<Image>();
        var gradient = new Gradient();
        gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.blue, 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        Set(mds, "normalState", normal);
        Set(mds, "downState", down);
        Set(mds, "fillBar", fill);
        mds.fillColor = gradient;
        go.SetActive(true);
        // 0.123 is 12.3 percent, and both labels show "13", so the percentage is rounded up.
        go.GetComponent<Slider>().value = 0.123f;

        EngineHost.RunFrames(1);
        Assert.Equal("13", normal.GetComponent<Text>().text);
        Assert.Equal("13", down.GetComponent<Text>().text);
        // The gradient runs from red at 0 to blue at 1, so at 0.123 the red channel is 1 − 0.123 =
        // 0.877 and the blue channel is 0.123.
        Assert.Equal(0.877f, fill.color.r, 3);
        Assert.Equal(0.123f, fill.color.b, 3);

        // Half a second of drag fades the down state fully in, fades the normal state out and
        // raises the normal state to y 50; EndDrag reverses all three.
        mds.BeginDrag();
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(1f, down.alpha, 3);
        Assert.Equal(0f, normal.alpha, 3);
        Assert.Equal(50f, normal.GetComponent<RectTransform>().anchoredPosition.y, 2);

        mds.EndDrag();
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(0f, down.alpha, 3);
        Assert.Equal(1f, normal.alpha, 3);
        Assert.Equal(0f, normal.GetComponent<RectTransform>().anchoredPosition.y, 2);

        // A quick drag, release, drag, release must still leave the normal state back at y 0, with
        // no offset left over from the interrupted animations.
        mds.BeginDrag();
        EngineHost.RunSeconds(0.5f);
        mds.EndDrag();
        EngineHost.RunSeconds(0.1f);
        mds.BeginDrag();
        mds.EndDrag();
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(0f, normal.GetComponent<RectTransform>().anchoredPosition.y, 2);
    }

    [Fact]
    public void J29_DesignerToolsCaptureEachRoundAndFlyTheCamera()
    {
        GameStateManager manager = Inactive("Manager").AddComponent<GameStateManager>();
        // Round 2 is the key that each capture is stored under in CapturedImages.
        Set(manager, "CurrentRound", 2);
        Camera cam = new GameObject("CaptureCam", typeof(PuzzleDesignerCaptureHitImages)).GetComponent<Camera>();
        // The capture camera starts disabled and is only enabled while the power button is held.
        Assert.False(cam.enabled);
        // Entering Aim with the manager as sender tells the capture tool which round is current.
        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.EnterGameState_Aim, manager);

        var kept = new List<RenderTexture>();
        for (int shot = 0; shot < 2; shot++)
        {
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerButtonDown, null);
            Assert.True(cam.enabled);
            kept.Add(cam.targetTexture);
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerButtonUp, null);
            Assert.False(cam.enabled);
            // On release the camera is disabled and its target texture is cleared.
            Assert.True(cam.targetTexture == null);
        }
        Assert.True(kept[1] != null);
        Assert.Same(kept[1], PuzzleDesignerCaptureHitImages.CapturedImages[2]);
        // A second shot in the same round replaces the first: the earlier texture is destroyed,
        // and only the later one is stored under round 2.
        Assert.True(kept[0] == null);

        Transform free = new GameObject("FreeCam", typeof(PuzzleDesignerKeyVisCam)).transform;
        EngineHost.SetKey(KeyCode.W, true);
        EngineHost.RunSeconds(1f);
        EngineHost.SetKey(KeyCode.W, false);
        EngineHost.SetKey(KeyCode.RightArrow, true);
        EngineHost.RunSeconds(1f);
        // Holding W for one second moves the camera 0.75 forward; the right arrow held for one
        // second then turns it 45 degrees, without changing z.
        Assert.Equal(0.75f, free.position.z, 3);
        Assert.Equal(45f, free.eulerAngles.y, 2);
    }

    [Fact]
    public void J30_StoreArtCaptureWritesShotsWhileArmedInPlay()
    {
        string folder = Path.GetFullPath(Application.dataPath + "/../StoreArtCaptures/FullApp");
        // Any folder left from an earlier run is deleted so that the file count starts at zero.
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        GameObject rig = Inactive("StoreArt");
        Camera cine = new GameObject("Cine", typeof(Camera)).GetComponent<Camera>();
        cine.transform.SetParent(rig.transform, false);
        StoreArtCapture capture = rig.AddComponent<StoreArtCapture>();
        capture.Armed = true;
        rig.SetActive(true);
        EngineHost.RunFrames(1);
        // While armed, the capture rig disables its child camera after the first frame.
        Assert.False(cine.enabled);

        try
        {
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.EnterGameState_Play, null);
            EngineHost.RunFrames(20);
            // Entering Play yields two PNG files and two textures for this camera, the newer one
            // being the camera's live target, and slows time to 0.25.
            Assert.Equal(2, Directory.GetFiles(folder, "*.png").Length);
            Assert.Equal(2, capture.Table[cine].Count);
            Assert.Same(capture.Table[cine][1], cine.targetTexture);
            Assert.Equal(0.25f, Time.timeScale);

            GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.AllBallsStopped, null, null, null);
            EngineHost.RunFrames(20);
            // AllBallsStopped puts the time scale back to 1 and ends the capture, so the file
            // count stays at two.
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(2, Directory.GetFiles(folder, "*.png").Length);

            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.EnterGameState_Play, null);
            EngineHost.RunFrames(1);
            Assert.Equal(0.25f, Time.timeScale);
            // Entering Aim also ends a capture started by Play: time returns to 1 and no new
            // textures are added.
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.EnterGameState_Aim, null);
            EngineHost.RunFrames(20);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(2, capture.Table[cine].Count);
        }
        finally
        {
            // The folder is deleted even when an assertion fails, so that the next run starts
            // clean.
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void J31_VideoAdsShowRewardAdsAndInterstitials()
    {
        VideoAdsManager ads = Ads(out BasePopupWindow wait, out PopupVideoAdFailed fail);
        EngineHost.RunFrames(1);
        // One frame after activation, the manager has initialised the advertisement service.
        Assert.True(Advertisement.isInitialized);

        var rewarded = new List<bool>();
        // With the rewarded placement ready to finish, the callback gets true at once, and the
        // events arrive as Reward_Succes and then ShowAd.
        Advertisement.SetReadyForTest("rewardedVideo", ShowResult.Finished);
        ads.ShowRewardAd(rewarded.Add, VideoAdsManager.RewardType.Reward_GetHint, "Puzzle01");
        EngineHost.RunFrames(1);
        Assert.Equal(new[] { true }, rewarded);
        Assert.Equal(new[] { VideoAdsManager.AdEvent.Reward_Succes, VideoAdsManager.AdEvent.ShowAd }, adEvents);

        adEvents.Clear();
        Advertisement.SetReadyForTest("video", ShowResult.Finished);
        ads.ShowRewardAd(rewarded.Add, VideoAdsManager.RewardType.Reward_GetHint, "Puzzle01");
        // Only the "video" placement is made ready here. For as long as the wait timeout has not
        // passed, the wait popup stays up and no event is raised.
        EngineHost.RunSeconds(ApplicationGlobals.Ads_RewardWaitTimeOut - 1f);
        Assert.True(wait.gameObject.activeSelf);
        Assert.Empty(adEvents);
        // Once the timeout passes, the wait popup hides, the fail popup shows and a single
        // NotReady event is raised.
        EngineHost.RunSeconds(1.5f);
        Assert.False(wait.gameObject.activeSelf);
        Assert.True(fail.gameObject.activeSelf);
        Assert.Equal(new[] { VideoAdsManager.AdEvent.NotReady }, adEvents);

        var interstitials = new List<bool>();
        ads.InterstitialEvent += interstitials.Add;
        GameScene.RegisterTeleporterPrefabs();
        // Each build of the game scene adds one to the GameSceneViews count; the loop runs exactly
        // the threshold number of times.
        for (int i = 0; i < ApplicationGlobals.Ads_InterstitialSceneViewCount; i++)
        {
            EngineHost.LoadScene(1);
            GameScene.Build();
            EngineHost.RunSeconds(1f);
        }
        Assert.Equal(ApplicationGlobals.Ads_InterstitialSceneViewCount, PlayerPrefs.GetInt("GameSceneViews", 0));
        EngineHost.LoadScene(0);
        Advertisement.SetReadyForTest("video", ShowResult.Finished);
        var exceptions = new List<string>();
        // Records any exception logged while the home scene starts, since an exception there would
        // not fail the test on its own.
        Application.LogCallback onLog = (condition, stackTrace, type) => { if (type == LogType.Exception) exceptions.Add(condition); };
        Application.logMessageReceived += onLog;
        // Loading the home scene once the threshold is reached shows one interstitial, reports
        // true through InterstitialEvent and resets the view count to 0.
        new GameObject("HomeScene", typeof(SceneTransitionEventDispatcher));
        EngineHost.RunSeconds(1f);
        Application.logMessageReceived -= onLog;
        Assert.Empty(exceptions);
        Assert.Equal(new[] { true }, interstitials);
        Assert.Equal(0, PlayerPrefs.GetInt("GameSceneViews", 0));
    }

    [Fact]
    public void SkippedOrFailedRewardAdGivesNoRewardAndShowsFailPopup()
    {
        VideoAdsManager ads = Ads(out _, out PopupVideoAdFailed fail);
        EngineHost.RunFrames(1);
        // Each case gives a show result, the reward event it should raise and a fragment of the
        // fail message.
        var cases = new[]
        {
            (ShowResult.Skipped, VideoAdsManager.AdEvent.Reward_Skipped, "skipped"),
            (ShowResult.Failed, VideoAdsManager.AdEvent.Reward_Failed, "could not be played")
        };
        foreach (var (result, expected, message) in cases)
        {
            var rewarded = new List<bool>();
            adEvents.Clear();
            // The fail popup is hidden before each case so that activeSelf shows this case's
            // outcome.
            fail.Hide();
            Advertisement.SetReadyForTest("rewardedVideo", result);
            ads.ShowRewardAd(rewarded.Add, VideoAdsManager.RewardType.Reward_GetExtraShot, "Puzzle01");
            EngineHost.RunFrames(1);
            // A skipped or failed ad gives false to the callback, shows the fail popup with the
            // matching text, and raises the reward event before ShowAd.
            Assert.Equal(new[] { false }, rewarded);
            Assert.True(fail.gameObject.activeSelf);
            Assert.Contains(message, fail.GetComponent<Text>().text);
            Assert.Equal(new[] { expected, VideoAdsManager.AdEvent.ShowAd }, adEvents);
        }
    }

    [Fact]
    public void KeyVisCamRisesAtFullSpeedWhenTilted()
    {
        Transform free = new GameObject("FreeCam", typeof(PuzzleDesignerKeyVisCam)).transform;
        EngineHost.SetKey(KeyCode.Space, true);
        // The camera is pitched to 60 and then to 85 degrees, and Space is held through both
        // passes.
        foreach (float pitch in new[] { 60f, 85f })
        {
            free.position = Vector3.zero;
            free.rotation = Quaternion.Euler(pitch, 0f, 0f);
            EngineHost.RunSeconds(1f);
            // One second of rise always adds 0.35 to world y, with x and z unchanged, whatever the
            // pitch.
            Assert.Equal(0.35f, free.position.y, 3);
            Assert.Equal(0f, free.position.x, 4);
            Assert.Equal(0f, free.position.z, 4);
        }
    }

    private VideoAdsManager Ads(out BasePopupWindow wait, out PopupVideoAdFailed fail)
    {
        GameObject go = Inactive("Ads");
        VideoAdsManager ads = go.AddComponent<VideoAdsManager>();
        // The popups are inactive children of the manager, so they start hidden, and activating
        // the manager does not show them.
        wait = Inactive("Wait", default, go.transform).AddComponent<BasePopupWindow>();
        fail = Inactive("Fail", default, go.transform).AddComponent<PopupVideoAdFailed>();
        // The fail popup's message is a Text on the popup's own object, which the skipped/failed
        // test reads.
        Set(fail, "message", fail.gameObject.AddComponent<Text>());
        Set(ads, "androidGameId", "android-id");
        Set(ads, "popupWait", wait);
        Set(ads, "popupFail", fail);
        ads.IncentifiedEvent += (e, r, p) => adEvents.Add(e);
        // All fields and the event handler are in place before activation, so that the manager's
        // start-up sees them.
        go.SetActive(true);
        return ads;
    }
}
