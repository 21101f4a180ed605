/*
 * Tests the balls, pockets, stars, penalty triggers, breakables and moving world objects, each
 * built from its real components in a scene of a few objects. A test places objects inactive,
 * wires their fields, activates them, then runs the engine for a set time and checks body state
 * and the world events collected by Events. The State and World helpers send game-state and world
 * events with null senders, as the game flow would, to switch components between aiming and play.
 * Each test gets a fresh engine from the base constructor; J23 resets it midway to run a second
 * scene.
 */
using UnityEngine;
using Xunit;

/// <summary>Balls, pockets, stars, penalties and the dynamic world objects, each in a tiny scene of its real classes.</summary>
public class WorldObjectTests : TestScene
{
    /// <summary>
    /// Every test builds around this point at height 0.8.
    /// </summary>
    private static readonly Vector3 Centre = new Vector3(0f, 0.8f, 0f);

    private static void State(GameStateEventType type)
    {
        // The sender is null because these components react only to the event type.
        GameEventDispatcher.DispatchGameStateEvent(type, null);
    }

    private static void World(GameWorldEventType type)
    {
        // The sender, interactor and arguments are all null.
        GameEventDispatcher.DispatchWorldObjectEvent(type, null, null, null);
    }

    /// <summary>
    /// Returns the component on an inactive object with a trigger sphere, so the caller can set
    /// fields before activating it.
    /// </summary>
    private static T Trigger<T>(string name, Vector3 position, float radius) where T : MonoBehaviour
    {
        GameObject go = Inactive(name, position);
        SphereCollider trigger = go.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = radius;
        return go.AddComponent<T>();
    }

    /// <summary>A breakable at Centre: its own collider, a solid body of mass 2 and two fractured pieces.</summary>
    private static BaseBreakableObject Vase(out GameObject solid, out GameObject fractured)
    {
        // The vase's own 0.05 sphere is what balls hit; the solid and fractured parts are children
        // that toggle between the intact and broken looks.
        GameObject root = Inactive("Vase", Centre);
        root.AddComponent<SphereCollider>().radius = 0.05f;
        solid = new GameObject("Solid");
        solid.transform.SetParent(root.transform, false);
        solid.AddComponent<Rigidbody>().mass = 2f;
        fractured = new GameObject("Fractured");
        fractured.transform.SetParent(root.transform, false);
        for (int i = 0; i < 2; i++)
        {
            var piece = new GameObject("Piece", typeof(Rigidbody));
            piece.transform.SetParent(fractured.transform, false);
            // For i = 0 and 1 this puts the pieces at x −0.02 and +0.02.
            piece.transform.localPosition = new Vector3(i * 0.04f - 0.02f, 0f, 0f);
        }
        var vase = root.AddComponent<BaseBreakableObject>();
        // Both containers are set by reflection before the caller activates the vase.
        Set(vase, "solidContainer", solid);
        Set(vase, "fracturedRigidBodyContainer", fractured);
        return vase;
    }

    /// <summary>A cue ball, offset sideways, sweeping at 2 into a pool ball; both sub-step with SimpleBillartPhysics.</summary>
    private static Rigidbody[] Billiards(float offset)
    {
        // The cue ball sits offset sideways at −offset x, and the pool ball sits 0.1 ahead on z.
        Rigidbody[] balls = { Ball("CueBall", Centre + new Vector3(-offset, 0f, 0f)), Ball("PoolBall", Centre + new Vector3(0f, 0f, 0.1f)) };
        foreach (Rigidbody ball in balls)
        {
            // A mask value of 1 is the bit for layer 0, where new objects are placed.
            Set(ball.gameObject.AddComponent<SimpleBillartPhysics>(), "mask", (LayerMask)1);
        }
        balls[0].velocity = new Vector3(0f, 0f, 2f);
        // Five steps of 0.02 s at 2 units/s carry the cue ball 0.2, far past the 0.1 − 0.057 gap
        // at which the two 0.0285 radii touch.
        EngineHost.RunSeconds(0.1f, 0.02f);
        return balls;
    }

    [Fact]
    public void J12_BallContactsAndCueBallRestGiveEvents()
    {
        Rigidbody cue = Ball("CueBall", Centre);
        Rigidbody ball = Ball("PoolBall", Centre + new Vector3(0.2f, 0f, 0f));
        Rigidbody other = Ball("PoolBall", Centre + new Vector3(0.25f, 0f, 0f));
        // The other ball is 0.05 from the first, less than the 0.057 diameter, so those two
        // already touch while the cue ball closes in at 1 unit/s.
        cue.velocity = Vector3.right;
        EngineHost.RunSeconds(0.2f);

        Assert.Contains(Events.World, e => e.Type == GameWorldEventType.CueBallHitByBall && e.Interactor == ball.gameObject);
        Assert.Contains(Events.World, e => e.Type == GameWorldEventType.PoolBallHitByCueBall && e.Interactor == cue.gameObject);
        Assert.Contains(Events.World, e => e.Type == GameWorldEventType.PoolBallHitByBall && e.Interactor == other.gameObject);
        // No stop is reported while the cue ball is still moving.
        Assert.Equal(0, Events.Count(GameWorldEventType.CueBallStopped));

        cue.velocity = Vector3.zero;
        EngineHost.RunSeconds(0.2f);
        // Each time the cue ball comes to rest again, a new CueBallStopped is raised, so the count
        // goes to 2 after it moves and stops once more.
        Assert.Equal(1, Events.Count(GameWorldEventType.CueBallStopped));
        cue.velocity = Vector3.forward;
        EngineHost.RunFrames(2);
        cue.velocity = Vector3.zero;
        EngineHost.RunFrames(2);
        Assert.Equal(2, Events.Count(GameWorldEventType.CueBallStopped));
    }

    [Fact]
    public void J13_PocketSwallowsBallAndReportsIt()
    {
        var pocket = Trigger<PocketEnterBallTrigger>("Pocket", Centre, 0.06f);
        // The exit is a child of the pocket, 0.15 below it and 0.05 ahead, and it is where a
        // swallowed ball ends up.
        Vector3 exit = Centre + new Vector3(0f, -0.15f, 0.05f);
        Inactive("Exit", exit, pocket.transform).SetActive(true);
        pocket.gameObject.SetActive(true);
        Rigidbody ball = Ball("PoolBall", Centre + new Vector3(0f, 0f, -0.15f));
        ball.velocity = new Vector3(0f, 0f, 2f);

        // Within 0.1 s the ball reaches the 0.06 trigger, is made kinematic and is held still;
        // PocketEnterBall is not raised until later.
        EngineHost.RunSeconds(0.1f);
        Assert.True(ball.isKinematic);
        Assert.Equal(Vector3.zero, ball.velocity);
        Assert.Equal(0, Events.Count(GameWorldEventType.PocketEnterBall));
        EngineHost.RunSeconds(0.5f);
        // By 0.6 s the ball sits at the exit, is a moving body again, and the event names it.
        Assert.True((ball.position - exit).magnitude < 1e-3f);
        Assert.False(ball.isKinematic);
        Assert.Contains(Events.World, e => e.Type == GameWorldEventType.PocketEnterBall && e.Interactor == ball.gameObject);

        Rigidbody cue = Ball("CueBall", Centre);
        // A cue ball left in the pocket gives no penalty by 0.6 s, but gives one naming it by 0.9
        // s.
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(0, Events.Count(GameWorldEventType.PenatlyCueballPocketTriggerd));
        EngineHost.RunSeconds(0.3f);
        Assert.Contains(Events.World, e => e.Type == GameWorldEventType.PenatlyCueballPocketTriggerd && e.Interactor == cue.gameObject);

        // An untagged body in the pocket gives PocketEnterObject instead of the ball event.
        var box = new GameObject("Box", typeof(SphereCollider), typeof(Rigidbody));
        box.transform.position = Centre;
        EngineHost.RunFrames(2);
        Assert.Contains(Events.World, e => e.Type == GameWorldEventType.PocketEnterObject && e.Interactor == box);
    }

    [Fact]
    public void J14_StarsAreCollectedByTouchOrByTheirPocket()
    {
        PickupWorldObject Star(Vector3 position)
        {
            var star = Trigger<PickupWorldObject>("Star", position, 0.05f);
            var model = new GameObject("Model");
            model.transform.SetParent(star.transform, false);
            // Type and transformableChild are set before activation, and Type is what the collect
            // event carries as its argument.
            Set(star, "type", PickupWorldObject.Type.StarGold);
            Set(star, "transformableChild", model.transform);
            star.gameObject.SetActive(true);
            return star;
        }
        PickupWorldObject free = Star(Centre);
        Vector3 over = new Vector3(1f, 0.85f, 0f);
        // This star sits 0.05 above the pocket at (1, 0.8, 0), so the pocket's trigger lies under
        // it.
        PickupWorldObject linked = Star(over);
        var pocket = Trigger<PocketEnterBallTrigger>("Pocket", new Vector3(1f, 0.8f, 0f), 0.06f);
        new GameObject("Exit").transform.SetParent(pocket.transform, false);
        pocket.gameObject.SetActive(true);
        EngineHost.RunFrames(1);
        // AfterSaveDataRestored is sent after the first frame, once the stars and the pocket are
        // all active.
        SceneTransitionEventDispatcher.DispatchSceneChangeEvent(SceneChangeEventType.AfterSaveDataRestored, null);

        Rigidbody ball = Ball("PoolBall", Centre);
        // This ball is 0.07 above the linked star, closer than the 0.05 + 0.0285 radii, yet it
        // does not collect that star.
        Ball("PoolBall", over + new Vector3(0f, 0.07f, 0f));
        EngineHost.RunFrames(2);
        Assert.True(free.WasPickedUp);
        Assert.False(linked.WasPickedUp);
        Assert.Contains(Events.World, e => e.Type == GameWorldEventType.PickupCollected && e.Sender == free && e.Interactor == ball.gameObject
            && (PickupWorldObject.Type)e.Args == PickupWorldObject.Type.StarGold);

        // Dropping a body into the pocket under the linked star collects that star, making two
        // collect events.
        new GameObject("Box", typeof(SphereCollider), typeof(Rigidbody)).transform.position = new Vector3(1f, 0.8f, 0f);
        EngineHost.RunFrames(2);
        Assert.True(linked.WasPickedUp);
        Assert.Equal(2, Events.Count(GameWorldEventType.PickupCollected));

        // Restore clears the pickup, and since the ball is still on the free star, it is collected
        // again, giving a third event.
        free.Restore();
        Assert.False(free.WasPickedUp);
        EngineHost.RunFrames(2);
        Assert.True(free.WasPickedUp);
        Assert.Equal(3, Events.Count(GameWorldEventType.PickupCollected));
    }

    [Fact]
    public void J15_PenaltyTriggersFireOnce()
    {
        Rigidbody escaping = Ball("CueBall", new Vector3(2f, 0.8f, 0f));
        escaping.gameObject.AddComponent<CueballExitAreaPenaltyTrigger>();
        // The escaping cue ball carries its own exit-area trigger and falls away at 1 unit/s.
        escaping.velocity = Vector3.down;
        var highlight = new GameObject("Highlight");
        highlight.SetActive(false);
        var wall = Trigger<WallPenaltyTrigger>("Bar", Centre, 0.1f);
        Set(wall, "highlightObject", highlight);
        wall.gameObject.SetActive(true);

        Ball("PoolBall", Centre);
        // Within half a second the fall gives one escape penalty. The bar gives none, since Play
        // has not been entered.
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(1, Events.Count(GameWorldEventType.PenatlyCueballEscapedTriggerd));
        Assert.Equal(0, Events.Count(GameWorldEventType.PenatlyBarTriggerd));

        State(GameStateEventType.EnterGameState_Play);
        Ball("PoolBall", Centre);
        EngineHost.RunFrames(3);
        // In Play, a pool ball in the bar turns the highlight on.
        Assert.True(highlight.activeSelf);
        Ball("CueBall", Centre);
        EngineHost.RunFrames(3);
        Assert.Equal(1, Events.Count(GameWorldEventType.PenatlyBarTriggerd));
        // A cue ball in the bar gives exactly one bar penalty, and the escape penalty is still
        // counted once.
        Assert.Equal(1, Events.Count(GameWorldEventType.PenatlyCueballEscapedTriggerd));
        State(GameStateEventType.EnterGameState_Aim);
        // Going back to Aim hides the highlight again.
        Assert.False(highlight.activeSelf);
    }

    [Fact]
    public void J16_HardHitFracturesAndRestoreMendsIt()
    {
        BaseBreakableObject vase = Vase(out GameObject solid, out GameObject fractured);
        vase.gameObject.SetActive(true);
        EngineHost.RunFrames(1);
        // State is saved one frame after activation, while the vase is intact, so RestoreState can
        // return to it later.
        vase.SaveState();
        EngineHost.RunSeconds(0.5f);
        Rigidbody ball = Ball("PoolBall", Centre + new Vector3(0f, 0f, -0.2f));
        ball.velocity = new Vector3(0f, 0f, 2f);
        // A ball starting 0.2 behind at 2 units/s reaches the vase within 0.1 s, hard enough to
        // break it.
        EngineHost.RunSeconds(0.1f);

        Assert.True(vase.IsBroken);
        Assert.False(solid.activeSelf);
        Assert.True(fractured.activeSelf);
        Rigidbody[] pieces = fractured.GetComponentsInChildren<Rigidbody>();
        // The pieces are sent flying, each faster than 0.1.
        Assert.All(pieces, p => Assert.True(p.velocity.magnitude > 0.1f));
        Assert.Equal(1, Events.Count(GameWorldEventType.BreakableObjectHitFractured));
        EngineHost.RunSeconds(3f);
        // After 3 s the pieces have shrunk below 0.02 and the vase object is deactivated.
        Assert.All(pieces, p => Assert.True(p.transform.localScale.x < 0.02f));
        Assert.False(vase.gameObject.activeSelf);

        // Restore mends every change: the object is active, the solid part shown, the fractured
        // part hidden, and each piece is back at scale 1.
        vase.RestoreState();
        Assert.False(vase.IsBroken);
        Assert.True(vase.gameObject.activeSelf && solid.activeSelf && !fractured.activeSelf);
        Assert.All(pieces, p => Assert.Equal(Vector3.one, p.transform.localScale));
    }

    [Fact]
    public void J17_ConveyorCarriesBodiesToItsCentreLine()
    {
        GameObject belt = Inactive("Belt", Centre);
        CapsuleCollider volume = belt.AddComponent<CapsuleCollider>();
        volume.isTrigger = true;
        // Direction 2 lays the capsule along z, so the belt's centre line runs along z through
        // Centre.
        volume.direction = 2;
        volume.radius = 0.2f;
        belt.AddComponent<DynamicObject_ConvayorBelt>();
        belt.SetActive(true);
        Rigidbody ball = Ball("PoolBall", Centre + new Vector3(0.1f, 0f, 0f));
        // Raising stopSpeed to 10, far above any speed reached here, makes a ball on the belt that
        // still counts as moving the thing under test.
        Set(ball.GetComponent<PoolBall>(), "stopSpeed", 10f);
        Rigidbody onCentreLine = Ball("PoolBall", Centre + new Vector3(0f, 0f, -0.1f));

        EngineHost.RunSeconds(0.1f);
        // A ball already on the centre line gets no sideways velocity at all.
        Assert.Equal(0f, onCentreLine.velocity.x);
        Assert.True(onCentreLine.velocity.z > 0.05f);
        Assert.True(ball.velocity.z > 0.05f);
        // The off-centre ball at x 0.1 is carried along z and also pulled back toward x 0.
        Assert.True(ball.velocity.x < -0.05f);
        Assert.True(ball.position.x < 0.1f);
        EngineHost.RunSeconds(0.4f);
        Assert.True(ball.velocity.z > 0.5f);
        // After 0.5 s the ball moves faster than 0.5 forward and is still not counted as stopped.
        Assert.False(ball.GetComponent<PoolBall>().HasStoppedOrEscaped);
    }

    [Fact]
    public void J18_DeskFanSweepsAndPushesOnlyDuringTheShot()
    {
        GameObject root = Inactive("DeskFan", Centre);
        root.AddComponent<AudioSource>();
        Transform head = new GameObject("Head").transform;
        head.SetParent(root.transform, false);
        Transform blades = new GameObject("Fan").transform;
        blades.SetParent(head, false);
        var fan = root.AddComponent<DynamicObject_DeskFan>();
        Set(fan, "head", head);
        Set(fan, "fan", blades);
        // A linear curve drives the head sweep.
        Set(fan, "headRotationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        root.SetActive(true);
        Rigidbody ball = Ball("PoolBall", Centre + new Vector3(0f, 0f, 0.3f));

        EngineHost.RunSeconds(0.45f);
        Assert.True(Quaternion.Angle(head.localRotation, Quaternion.identity) > 5f);
        Assert.True(Quaternion.Angle(blades.localRotation, Quaternion.identity) > 5f);
        // Before any shot, the head and blades turn but the ball 0.3 in front is not pushed.
        Assert.Equal(Vector3.zero, ball.velocity);

        World(GameWorldEventType.CueBallFired);
        EngineHost.RunSeconds(0.5f);
        // After CueBallFired, half a second of wind carries the ball more than 0.35 from the fan's
        // centre along z.
        Assert.True(ball.position.z > Centre.z + 0.35f);
        World(GameWorldEventType.AllBallsStopped);
        ball.velocity = Vector3.zero;
        // After AllBallsStopped the push stops, so the zeroed ball stays at rest.
        EngineHost.RunSeconds(0.1f);
        Assert.Equal(Vector3.zero, ball.velocity);

        // Once the fan is moved down to y 0.4, a shot neither turns the head nor pushes the ball.
        root.transform.position = new Vector3(0f, 0.4f, 0f);
        ball.position = root.transform.position + new Vector3(0f, 0f, 0.3f);
        Quaternion fallen = head.localRotation;
        World(GameWorldEventType.CueBallFired);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal(fallen, head.localRotation);
        Assert.Equal(Vector3.zero, ball.velocity);
    }

    [Fact]
    public void J19_RampSteersToCentreAndStraightensAtTheTop()
    {
        GameObject ramp = Inactive("Ramp", Centre);
        CapsuleCollider surface = ramp.AddComponent<CapsuleCollider>();
        surface.direction = 2;
        surface.radius = 0.05f;
        // The capsule lies along z, 0.4 long with radius 0.05, and the ball starts 0.03 to the
        // side of its centre line.
        surface.height = 0.4f;
        ramp.AddComponent<DynamicObject_Ramp>();
        ramp.SetActive(true);
        Rigidbody ball = Ball("PoolBall", Centre + new Vector3(0.03f, 0.04f, 0.12f));
        ball.velocity = new Vector3(0.5f, 0f, 1f);

        EngineHost.RunSeconds(0.04f, 0.02f);
        Vector3 climbing = ball.velocity;
        // After 0.04 s the sideways speed has dropped below its start of 0.5, steered toward the
        // centre.
        Assert.True(climbing.x < 0.46f);
        EngineHost.RunSeconds(0.1f, 0.02f);
        Assert.True(Vector3.Angle(ball.velocity, Vector3.forward) < 3f);
        // By the top the ball is within 3 degrees of straight ahead and faster than while climbing
        // by more than 0.2.
        Assert.True(ball.velocity.magnitude > climbing.magnitude + 0.2f);
    }

    [Fact]
    public void J20_SpinWheelIsDrivenWhileAimingUntilHit()
    {
        GameObject root = Inactive("SpinWheel", Centre);
        root.AddComponent<SphereCollider>().radius = 0.1f;
        var hinge = new GameObject("Wheel", typeof(HingeJoint), typeof(Rigidbody));
        hinge.transform.SetParent(root.transform, false);
        Rigidbody wheel = hinge.GetComponent<Rigidbody>();
        // The wheel is made light so that a ball can stop its drive in one hit.
        wheel.mass = 0.004f;
        var spin = root.AddComponent<DynamicObject_SpinWheel>();
        spin.MaxAngularVelocity = 5f;
        root.SetActive(true);
        EngineHost.RunFrames(1);
        // The starting rotation is saved one frame after activation.
        spin.SaveState();

        EngineHost.RunSeconds(3f);
        // While aiming, the wheel is driven to its MaxAngularVelocity of 5 about y.
        Assert.Equal(5f, wheel.angularVelocity.y, 0.15f);
        Assert.True(Quaternion.Angle(wheel.transform.rotation, Quaternion.identity) > 1f);

        Ball("PoolBall", Centre + new Vector3(0f, 0f, -0.15f)).velocity = Vector3.forward;
        EngineHost.RunSeconds(0.1f);
        wheel.angularVelocity = Vector3.up;
        EngineHost.RunSeconds(0.5f);
        // After the ball hits, a spin set to 1 stays near 1, which shows the drive has stopped.
        Assert.Equal(1f, wheel.angularVelocity.y, 0.05f);
        World(GameWorldEventType.AllBallsStopped);
        // AllBallsStopped halts the wheel at once, and RestoreState returns it to the saved
        // rotation.
        Assert.Equal(Vector3.zero, wheel.angularVelocity);
        spin.RestoreState();
        Assert.True(Quaternion.Angle(wheel.transform.rotation, Quaternion.identity) < 0.01f);
    }

    [Fact]
    public void J21_TeleporterSendsBallToItsPartner()
    {
        DynamicObject_Teleporter Teleporter(WorldObjectType type, Vector3 position)
        {
            GameObject go = Inactive(type.ToString(), position);
            go.AddComponent<AudioSource>();
            // The teleporter's own body is kinematic, and the ball is caught by the capsule on a
            // child object, radius 0.05 and height 0.3.
            go.AddComponent<Rigidbody>().isKinematic = true;
            var particles = new GameObject("Particles", typeof(ParticleSystem));
            particles.SetActive(false);
            var trigger = new GameObject("Trigger", typeof(CapsuleCollider));
            trigger.transform.SetParent(go.transform, false);
            trigger.GetComponent<CapsuleCollider>().radius = 0.05f;
            trigger.GetComponent<CapsuleCollider>().height = 0.3f;
            var teleporter = go.AddComponent<DynamicObject_Teleporter>();
            teleporter.resourceType = type;
            Set(teleporter, "mask", (LayerMask)1);
            Set(teleporter, "spawnParticlesGO", particles);
            go.SetActive(true);
            return teleporter;
        }
        DynamicObject_Teleporter red = Teleporter(WorldObjectType.DynamicObject_TeleportRed, new Vector3(-0.5f, 0.8f, 0.5f));
        DynamicObject_Teleporter green = Teleporter(WorldObjectType.DynamicObject_TeleportGreen, new Vector3(0.5f, 0.8f, -0.5f));
        EngineHost.RunFrames(1);
        // Teleporting only happens in Play.
        State(GameStateEventType.EnterGameState_Play);
        // The ball starts 0.09 short of the red teleporter, moving toward it at 0.2.
        Rigidbody ball = Ball("PoolBall", new Vector3(-0.5f, 0.8f, 0.41f));
        ball.velocity = new Vector3(0f, 0f, 0.2f);

        EngineHost.RunSeconds(0.1f);
        Assert.True(ball.isKinematic);
        // Within 0.1 s the ball is taken in: it is made kinematic, and the begin event names red
        // as sender and the ball as interactor.
        Assert.Contains(Events.World, e => e.Type == GameWorldEventType.WorldObjectTeleportBegin && e.Sender == red && e.Interactor == ball.gameObject);
        EngineHost.RunSeconds(0.15f);
        Assert.Equal(1, Events.Count(GameWorldEventType.WorldObjectTeleportSpawn));
        // By 0.25 s the ball has been spawned within 0.02 of the green partner.
        Assert.True((ball.position - new Vector3(0.5f, 0.8f, -0.5f)).magnitude < 0.02f);
        EngineHost.RunSeconds(0.25f);
        Assert.False(ball.isKinematic);
        Assert.Equal(Vector3.one, ball.transform.localScale);
        // By 0.5 s the ball is free again at full scale, moving forward at 0.35, and it has not
        // been sent back by arriving at green.
        Assert.Equal(0.35f, ball.velocity.z, 0.01f);
        Assert.Equal(1, Events.Count(GameWorldEventType.WorldObjectTeleportBegin));

        State(GameStateEventType.EnterGameState_Aim);
        // In Aim both capsules stop being triggers.
        Assert.False(red.GetComponentInChildren<CapsuleCollider>().isTrigger);
        Assert.False(green.GetComponentInChildren<CapsuleCollider>().isTrigger);
    }

    [Fact]
    public void J22_RiggedReflectionReflectsAlongThePredictedNormal()
    {
        Rigidbody striker = Ball("CueBall", Centre + new Vector3(0f, 0f, -0.6f));
        // The reflection tool is on the cue ball only, using the layer-0 mask.
        Set(striker.gameObject.AddComponent<RiggedReflection>(), "mask", (LayerMask)1);
        Rigidbody obstacle = Ball("PoolBall", Centre + new Vector3(0.03f, 0f, 0f));
        // Both colliders bounce fully so that the expected outgoing direction comes only from the
        // reflection rule.
        striker.GetComponent<Collider>().sharedMaterial = new PhysicMaterial { bounciness = 1f };
        obstacle.GetComponent<Collider>().sharedMaterial = new PhysicMaterial { bounciness = 1f };
        striker.velocity = Vector3.forward;

        EngineHost.RunSeconds(1f, 0.02f);
        // At contact the centres are 0.057 apart with an x offset of 0.03, so their z gap is
        // √(0.057² − 0.03²) ≈ 0.0485, and the normal points from the obstacle to the striker.
        Vector3 normal = new Vector3(-0.03f, 0f, -Mathf.Sqrt(0.057f * 0.057f - 0.03f * 0.03f)).normalized;
        Assert.True(Vector3.Angle(striker.velocity, Vector3.Reflect(Vector3.forward, normal)) < 2f);
        // The striker leaves along the reflection of its forward path at speed 0.9.
        Assert.Equal(0.9f, striker.velocity.magnitude, 0.02f);
        // The obstacle moves away along −normal at 0.1.
        Assert.True((obstacle.velocity + normal * 0.1f).magnitude < 0.01f);
    }

    [Fact]
    public void J23_SubSteppedHitHandsSpeedByAngle()
    {
        Rigidbody[] balls = Billiards(0f);
        // Head on, the pool ball leaves at 0.95 × 1.6 = 1.52 and the cue ball rebounds at 0.05 ×
        // 1.6 = 0.08.
        Assert.True((balls[1].velocity - new Vector3(0f, 0f, 0.95f * 1.6f)).magnitude < 0.01f);
        Assert.True((balls[0].velocity - new Vector3(0f, 0f, -0.05f * 1.6f)).magnitude < 0.01f);

        EngineHost.Reset();
        // This offset is 0.057 × sin 85°, a glancing contact 85 degrees from head on.
        float offset = 0.057f * Mathf.Sin(85f * Mathf.Deg2Rad);
        balls = Billiards(offset);
        // Even at that angle, the pool ball is pushed away from the cue ball along the line
        // between their centres at contact.
        Assert.True(Vector3.Dot(balls[1].velocity, new Vector3(offset, 0f, Mathf.Sqrt(0.057f * 0.057f - offset * offset))) > 0f);
    }

    [Fact]
    public void J24_RelaxOnStartupCalmsWhileAimingAndStopsForPlay()
    {
        var body = new GameObject("Prop", typeof(Rigidbody), typeof(RelaxOnStartup)).GetComponent<Rigidbody>();
        body.velocity = Vector3.right;
        body.angularVelocity = Vector3.up;
        // One frame of fixed-step length: before any Aim the body's velocity is left alone.
        EngineHost.RunFrames(1, Time.fixedDeltaTime);
        Assert.Equal(1f, body.velocity.x, 1e-4f);

        State(GameStateEventType.EnterGameState_Aim);
        EngineHost.RunFrames(1, Time.fixedDeltaTime);
        // In Aim each fixed step halves both velocities: 1 → 0.5 → 0.25.
        Assert.Equal(0.5f, body.velocity.x, 1e-4f);
        Assert.Equal(0.5f, body.angularVelocity.y, 0.01f);
        EngineHost.RunFrames(1, Time.fixedDeltaTime);
        Assert.Equal(0.25f, body.velocity.x, 1e-4f);

        State(GameStateEventType.EnterGameState_Play);
        // Entering Play zeroes both velocities and ends the damping, so a new velocity of 1
        // survives a step.
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.Equal(Vector3.zero, body.angularVelocity);
        body.velocity = Vector3.right;
        EngineHost.RunFrames(1, Time.fixedDeltaTime);
        Assert.Equal(1f, body.velocity.x, 1e-4f);
    }

    [Fact]
    public void BreakableSoftHitBouncesWithAVolumeByImpactSpeed()
    {
        BaseBreakableObject vase = Vase(out _, out _);
        new GameObject("FractureSound", typeof(RandomAudioPlaylist)).transform.SetParent(vase.transform, false);
        var bounce = new GameObject("BounceSound", typeof(AudioSource), typeof(RandomAudioPlaylist));
        bounce.transform.SetParent(vase.transform, false);
        // The bounce player gets one clip; the fracture player has none.
        Set(bounce.GetComponent<RandomAudioPlaylist>(), "clips", new[] { new AudioClip() });
        AudioSource sound = bounce.GetComponent<AudioSource>();
        vase.gameObject.SetActive(true);
        EngineHost.RunFrames(1);
        vase.SaveState();
        EngineHost.RunSeconds(0.5f);
        float Hit(float speed)
        {
            // The ball starts 0.07 behind the vase's centre, inside the 0.05 + 0.0285 contact
            // distance, so it touches the vase at once at the given speed.
            Rigidbody ball = Ball("PoolBall", Centre + new Vector3(0f, 0f, -0.07f));
            ball.velocity = new Vector3(0f, 0f, speed);
            EngineHost.RunFrames(2);
            // The ball is removed before the wait so that it cannot hit again, and a silent source
            // is read as volume 0.
            ball.gameObject.SetActive(false);
            EngineHost.RunSeconds(0.2f);
            return sound.isPlaying ? sound.volume : 0f;
        }

        Assert.Equal(0f, Hit(0.2f));
        float slow = Hit(0.5f);
        float fast = Hit(1f);
        // The expected volumes fit 0.15 + 0.5 × (speed − 0.25) / 0.875: 0.5 gives 0.293 and 1
        // gives 0.579, while 0.2, below 0.25, is silent.
        Assert.Equal(0.15f + 0.5f * 0.25f / 0.875f, slow, 1e-3f);
        Assert.Equal(0.15f + 0.5f * 0.75f / 0.875f, fast, 1e-3f);
        Assert.False(vase.IsBroken);
        // All three hits, the silent one included, count as solid hits, and none breaks the vase.
        Assert.Equal(3, Events.Count(GameWorldEventType.BreakableObjectHitSolid));
        Assert.Equal(0, Events.Count(GameWorldEventType.BreakableObjectHitFractured));
    }
}
