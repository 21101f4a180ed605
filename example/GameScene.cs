/*
 * Assembles a playable pool scene entirely in code: a camera with its effects, two balls, a pocket
 * trigger, a star pickup, the game controllers, and a canvas of UI controls. Serialized private
 * fields are filled by name through EngineHost.SetField. Build creates everything under a
 * deactivated root. It then gives PoolInputController its references and connects the power
 * button, radial aim and paddle events to its handlers. Only after that does it activate the root.
 * RegisterTeleporterPrefabs is a separate step that puts three teleporter templates into
 * EngineHost's resource registry, and Program calls it before Build.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game scene as its scene file would: objects, their scene data and the UnityEvents wired to
/// PoolInputController. Art is left blank. Everything is built under an inactive root that is switched on at the end,
/// so every script has its data before Awake, as when Unity loads a scene.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Height of every ball centre and of the pocket; the balls and the pocket are all placed at
    /// this y.
    /// </summary>
    public const float TableY = 0.7935f;
    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer, so BallLayer gives mask 1 and TeleporterLayer gives 8.
    /// </summary>
    public const int BallLayer = 0;
    public const int TriggerLayer = 2;
    public const int TeleporterLayer = 3;

    /// <summary>
    /// Filled in by Build so that a caller such as Program can drive and inspect the scene
    /// afterwards.
    /// </summary>
    public PuzzleSerializedObject Puzzle;
    public GameStateManager StateManager;
    public PoolInputController Input;
    public CueController Cue;
    public ShotIndicator Indicator;
    public RadialCueAngleInput Aim;
    public AimLeftRightPaddles Paddles;
    public PowerButtonController PowerButton;
    public AimModeSideBar SideBar;
    public PlaymodeUIOverlay Overlay;
    public Camera Camera;
    public CameraFocusController CameraFocus;
    public Rigidbody CueBall;
    public Rigidbody PoolBall;
    public PickupWorldObject Star;
    public GameObject Root;

    /// <summary>
    /// Builds the scene for the puzzle of that name (its XML under Serializer.GetPuzzlePath) and switches it on; the
    /// start runs on the next frame.
    /// </summary>
    public static GameScene Build(string puzzleName = "Puzzle01", int rounds = 2)
    {
        var s = new GameScene();
        s.Root = new GameObject("GameScene");
        // Components added to an inactive object get no Awake or OnEnable yet. GameEventListener
        // registers in OnEnable, so listeners register only after their fields are set.
        s.Root.SetActive(false);
        Transform root = s.Root.transform;

        // Created in memory, not loaded from an asset; the name picks the puzzle, and the object
        // is later handed to SceneTransitionEventDispatcher.
        s.Puzzle = ScriptableObject.CreateInstance<PuzzleSerializedObject>();
        s.Puzzle.name = puzzleName;
        s.Puzzle.Rounds = rounds;

        GameObject cam = Node("Main Camera", root);
        // The tag makes Camera.main find this camera, which CameraFocusController reads in Start
        // and LateUpdate.
        cam.tag = "MainCamera";
        s.Camera = cam.AddComponent<Camera>();
        s.CameraFocus = cam.AddComponent<CameraFocusController>();
        cam.AddComponent<CameraShakeFX>();
        cam.AddComponent<CameraVertigoFX>();
        // Linear curves from (0,0) to (1,1) pass their input through unchanged.
        EngineHost.SetField(cam.GetComponent<CameraVertigoFX>(), "curve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        EngineHost.SetField(cam.GetComponent<CameraShakeFX>(), "powerIncrementCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));

        // Ball uses its first argument as both name and tag. The "CueBall" tag is what
        // CueController, CuePlacementController and CameraFocusController search for, and what
        // BasePenaltyTrigger checks.
        s.CueBall = Ball("CueBall", root, new Vector3(0f, TableY, -0.4f), 1, true);
        s.PoolBall = Ball("PoolBall", root, new Vector3(0.22f, TableY, 0.2f), 2, false);
        s.CueBall.gameObject.AddComponent<CueballExitAreaPenaltyTrigger>();

        GameObject pocket = Node("Pocket", root, new Vector3(0.04f, TableY, 0.75f));
        pocket.layer = TriggerLayer;
        Trigger(pocket, 0.06f);
        // Node sets a world position after parenting, so this position is in world space, not
        // relative to the pocket.
        Node("PocketExit", pocket.transform, new Vector3(0.04f, 0.65f, 0.8f));
        pocket.AddComponent<PocketEnterBallTrigger>();

        GameObject star = Node("Star", root, new Vector3(0.6f, 0.85f, 0f));
        star.layer = TriggerLayer;
        Trigger(star, 0.05f);
        // Given the star's own world position, so the model sits at zero offset from its parent.
        GameObject starModel = Node("StarModel", star.transform, star.transform.position);
        s.Star = star.AddComponent<PickupWorldObject>();
        EngineHost.SetField(s.Star, "type", PickupWorldObject.Type.StarSilver1);
        EngineHost.SetField(s.Star, "transformableChild", starModel.transform);

        GameObject game = Node("Game", root);
        game.AddComponent<GameTimeManager>();
        s.StateManager = game.AddComponent<GameStateManager>();
        s.Cue = Node("Cue", root).AddComponent<CueController>();
        CuePlacementController placement = Node("CuePlacement", root).AddComponent<CuePlacementController>();
        ShootCueBallController shoot = game.AddComponent<ShootCueBallController>();
        EngineHost.SetField(shoot, "cueController", s.Cue);

        Transform canvas = UiNode("Canvas", root);
        canvas.gameObject.AddComponent<Canvas>();
        canvas.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        Node("EventSystem", root).AddComponent<EventSystem>();
        s.Indicator = BuildIndicator(canvas);
        s.Aim = UiNode("RadialAim", canvas).gameObject.AddComponent<RadialCueAngleInput>();
        s.Paddles = BuildPaddles(canvas);
        s.PowerButton = BuildPowerButton(canvas);
        s.SideBar = BuildSideBar(canvas);
        s.Overlay = BuildOverlay(canvas);

        // Added after every object it refers to exists, so the SetField calls below can hand it
        // real references.
        s.Input = game.AddComponent<PoolInputController>();
        EngineHost.SetField(s.Input, "stateManager", s.StateManager);
        EngineHost.SetField(s.Input, "indicator", s.Indicator);
        EngineHost.SetField(s.Input, "placement", placement);
        EngineHost.SetField(s.Input, "aim", s.Aim);
        EngineHost.SetField(s.Input, "paddles", s.Paddles);
        EngineHost.SetField(s.Input, "cueController", s.Cue);
        s.PowerButton.OnButtonReleased.AddListener(s.Input.PowerButtonReleased);
        s.PowerButton.OnPowerIncrement.AddListener(s.Input.PowerButtonHold);
        // The radial aim and the paddles feed the same handler, so either control changes the cue
        // angle.
        s.Aim.OnAngleChanged.AddListener(s.Input.CueAngleValueChange);
        s.Paddles.OnAngleChanged.AddListener(s.Input.CueAngleValueChange);

        // GameStateManager only starts rounds when an AfterSaveDataRestored notification carries a
        // PuzzleSerializedObject, so this dispatcher is given the puzzle.
        SceneTransitionEventDispatcher start = game.AddComponent<SceneTransitionEventDispatcher>();
        EngineHost.SetField(start, "puzzle", s.Puzzle);
        // Activating the root runs Awake and OnEnable for the whole hierarchy at once, after all
        // fields are filled.
        s.Root.SetActive(true);
        return s;
    }

    /// <summary>
    /// Registers the three teleporter prefabs under Resources "Prefabs/", where the Serializer looks for them.
    /// </summary>
    public static void RegisterTeleporterPrefabs()
    {
        foreach (WorldObjectType type in new[] { WorldObjectType.DynamicObject_TeleportRed, WorldObjectType.DynamicObject_TeleportGreen, WorldObjectType.DynamicObject_TeleportBlue })
        {
            GameObject prefab = new GameObject(type.ToString());
            // Kept inactive so the template's own scripts never Awake or register as event
            // listeners.
            prefab.SetActive(false);
            prefab.AddComponent<AudioSource>();
            prefab.AddComponent<Rigidbody>().isKinematic = true;
            DynamicObject_Teleporter teleporter = prefab.AddComponent<DynamicObject_Teleporter>();
            teleporter.resourceType = type;
            // The mask covers only the ball layer, value 1.
            EngineHost.SetField(teleporter, "mask", (LayerMask)(1 << BallLayer));
            GameObject particles = Node("SpawnParticles", prefab.transform);
            particles.SetActive(false);
            particles.AddComponent<ParticleSystem>();
            EngineHost.SetField(teleporter, "spawnParticlesGO", particles);
            GameObject trigger = Node("Trigger", prefab.transform);
            // TeleporterLayer is included in ShotIndicator's mask, so the shot preview can hit
            // this capsule.
            trigger.layer = TeleporterLayer;
            CapsuleCollider capsule = trigger.AddComponent<CapsuleCollider>();
            capsule.radius = 0.05f;
            capsule.height = 0.3f;
            // The key comes from the enum name, for example "Prefabs/DynamicObject_TeleportRed".
            EngineHost.RegisterResource("Prefabs/" + type, prefab);
        }
    }

    /// <summary>
    /// Creates the ball object with a sphere collider, physics components and save identity, and
    /// returns its Rigidbody.
    /// </summary>
    private static Rigidbody Ball(string tag, Transform root, Vector3 position, int id, bool isCueBall)
    {
        GameObject ball = Node(tag, root, position);
        ball.tag = tag;
        ball.layer = BallLayer;
        ball.AddComponent<SphereCollider>().radius = 0.0285f;
        Rigidbody body = ball.AddComponent<Rigidbody>();
        body.drag = 0.6f;
        ball.AddComponent<PoolBall>();
        // The returned component is passed straight to SetField, so only the cue ball gets true.
        EngineHost.SetField(ball.AddComponent<PoolBallEventDispatcher>(), "isCueBall", isCueBall);
        // SimpleBillartPhysics is restricted to the ball layer.
        EngineHost.SetField(ball.AddComponent<SimpleBillartPhysics>(), "mask", (LayerMask)(1 << BallLayer));
        RestorableGameObject savable = ball.AddComponent<RestorableGameObject>();
        // Each ball gets a distinct id, 1 or 2, because CameraFocusController orders focus targets
        // by UniqueID and StoreData saves it.
        savable.UniqueID = id;
        return body;
    }

    private static ShotIndicator BuildIndicator(Transform canvas)
    {
        Transform node = UiNode("ShotIndicator", canvas);
        ShotIndicator indicator = node.gameObject.AddComponent<ShotIndicator>();
        // Each node is named after the ShotIndicator field it fills, so one string serves both as
        // node name and field name.
        foreach (string part in new[] { "circleStart", "circleHit", "lineConnect", "lineReflectCue", "circleSecondaryHit", "lineSecondaryConnect", "lineSecondaryReflectCue" })
        {
            Transform rect = UiNode(part, node);
            // Only the line parts get an Image and UIRepeatTextureBySize; the circles stay bare
            // RectTransforms.
            if (part.StartsWith("line"))
            {
                rect.gameObject.AddComponent<Image>();
                rect.gameObject.AddComponent<UIRepeatTextureBySize>();
            }
            EngineHost.SetField(indicator, part, rect);
        }
        // The mask is (1 << 0) | (1 << 3) = 9: balls and teleporter triggers.
        EngineHost.SetField(indicator, "layerMask", (LayerMask)((1 << BallLayer) | (1 << TeleporterLayer)));
        return indicator;
    }

    private static AimLeftRightPaddles BuildPaddles(Transform canvas)
    {
        AimLeftRightPaddles paddles = UiNode("Paddles", canvas).gameObject.AddComponent<AimLeftRightPaddles>();
        // With iconChild true, ImageButton returns the icon child, so .parent gives back the
        // button node itself.
        EngineHost.SetField(paddles, "paddleLeft", ImageButton("PaddleLeft", paddles.transform, true).parent);
        EngineHost.SetField(paddles, "paddleRight", ImageButton("PaddleRight", paddles.transform, true).parent);
        EngineHost.SetField(paddles, "sensitivityIncrementCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        return paddles;
    }

    private static PowerButtonController BuildPowerButton(Transform canvas)
    {
        Transform node = UiNode("PowerButton", canvas);
        PowerButtonController button = node.gameObject.AddComponent<PowerButtonController>();
        Transform parent = UiNode("ButtonParent", node);
        // These trigger nodes are empty RectTransforms with no components.
        EngineHost.SetField(button, "eventTrigger", UiNode("EventTrigger", node));
        EngineHost.SetField(button, "eventTriggerTarget", UiNode("EventTriggerTarget", node));
        EngineHost.SetField(button, "buttonParent", parent);
        EngineHost.SetField(button, "txtPower", UiNode("TxtPower", parent).gameObject.AddComponent<Text>());
        // The node names equal the field names, and each node gets one Image that is assigned to
        // its field.
        foreach (string image in new[] { "imgBtnShadow", "imgBtnCircle", "imgBtnGraphic", "imgExplosion" })
        {
            EngineHost.SetField(button, image, UiNode(image, parent).gameObject.AddComponent<Image>());
        }
        EngineHost.SetField(button, "rectCenter", UiNode("RectCenter", parent));
        // The curve eases from 0.8 at t = 0 to 1 at t = 1.
        EngineHost.SetField(button, "centerPulseAnimCurve", AnimationCurve.EaseInOut(0f, 0.8f, 1f, 1f));
        return button;
    }

    private static AimModeSideBar BuildSideBar(Transform canvas)
    {
        AimModeSideBar bar = UiNode("SideBar", canvas).gameObject.AddComponent<AimModeSideBar>();
        EngineHost.SetField(bar, "btnCamFocus", UiNode("BtnCamFocus", bar.transform));
        EngineHost.SetField(bar, "btnCamFocusTarget", UiNode("BtnCamFocusTarget", bar.transform));
        EngineHost.SetField(bar, "toggleCamTopPersp", ImageButton("ToggleCamTopPersp", bar.transform, true).parent);
        // The array order is TopDown first, then Perspective.
        EngineHost.SetField(bar, "toggleCamTopPerspSprites", new[] { new Sprite { name = "TopDown" }, new Sprite { name = "Perspective" } });
        Transform corner = UiNode("ContainerBottomLeft", bar.transform);
        // These children are reached only through containerBottomLeft; neither gets a field of its
        // own.
        UiNode("BtnExit", corner);
        UiNode("BtnRetry", corner);
        EngineHost.SetField(bar, "containerBottomLeft", corner);
        EngineHost.SetField(bar, "btnLeft", UiNode("BtnLeft", bar.transform));
        EngineHost.SetField(bar, "btnRight", UiNode("BtnRight", bar.transform));
        return bar;
    }

    private static PlaymodeUIOverlay BuildOverlay(Transform canvas)
    {
        PlaymodeUIOverlay overlay = UiNode("PlaymodeOverlay", canvas).gameObject.AddComponent<PlaymodeUIOverlay>();
        EngineHost.SetField(overlay, "btnRewindRect", ImageButton("BtnRewind", overlay.transform, true).parent);
        Transform next = UiNode("BtnNext", overlay.transform);
        EngineHost.SetField(overlay, "btnNextRect", next);
        // With iconChild false, ImageButton returns the node that carries the Image.
        EngineHost.SetField(overlay, "btnNextInactiveRect", ImageButton("BtnNextInactive", next, false));
        EngineHost.SetField(overlay, "btnNextActiveRect", ImageButton("BtnNextActive", next, false));
        foreach (string sprite in new[] { "btnNextSpriteInactive", "btnNextSpriteActive", "btnFinishSpriteActive", "btnFinishSpriteInactive" })
        {
            // Each sprite is named after the field it fills.
            EngineHost.SetField(overlay, sprite, new Sprite { name = sprite });
        }
        EngineHost.SetField(overlay, "rewindOnlyMaterial", new Material { name = "RewindOnly" });
        return overlay;
    }

    /// <summary>
    /// A UI node with an Image: on the node itself, or on a child icon when iconChild is set (the child is returned).
    /// </summary>
    private static Transform ImageButton(string name, Transform parent, bool iconChild)
    {
        Transform node = UiNode(name, parent);
        // For example, "PaddleLeft" gets a child "PaddleLeftIcon", and that child is returned.
        Transform image = iconChild ? UiNode(name + "Icon", node) : node;
        image.gameObject.AddComponent<Image>();
        return image;
    }

    private static GameObject Node(string name, Transform parent, Vector3 position = default(Vector3))
    {
        GameObject go = new GameObject(name);
        // Parenting first with worldPositionStays false, then setting a world position, means the
        // default (0,0,0) puts the object at the world origin.
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    private static Transform UiNode(string name, Transform parent)
    {
        // Created with a RectTransform from the start, so the node lives in UI layout space under
        // the canvas.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.transform;
    }

    private static void Trigger(GameObject go, float radius)
    {
        // A sphere trigger reports overlaps through OnTriggerEnter instead of blocking the balls.
        SphereCollider trigger = go.AddComponent<SphereCollider>();
        trigger.radius = radius;
        trigger.isTrigger = true;
    }
}
