/*
 * Register must run first: it fills the static tag and level-database properties, then gives
 * SceneCatalog one builder per scene key. Those builders read the properties only when their scene
 * loads, so a load before Register would wire null tags. Start then loads Boot, whose Bootstrap
 * names MainMenu as its initial scene. The Persistent builder assembles the player, camera and
 * swap-system templates through the private prefab helpers and hands them to LevelSetup. The
 * loading room and every level share Room and Trigger, so their floors and spawn markers follow
 * one layout, and all wiring goes through Add, which sets serialized fields by name.
 */
using System.Collections.Generic;
using Cinemachine;
using EasyCharacterMovement;
using Prinetix.Swaperoo;
using TMPro;
using TNRD;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Event = AK.Wwise.Event;

namespace Host
{
    /// <summary>
    /// Plays Unity's part: builds, in code, the few objects each scene of the boot flow holds and
    /// registers them under the scene's key. The tests reuse these builders.
    /// </summary>
    public static class GameScenes
    {
        /// <summary>
        /// The string values, not the field names, are the scene keys passed to SceneCatalog and to
        /// AssetReference; GameUi's value is "GameUI".
        /// </summary>
        public const string Boot = "Boot";
        public const string Persistent = "Persistent";
        public const string MainMenu = "MainMenu";
        public const string GameUi = "GameUI";
        public const string LoadingRoom = "LoadingRoom";
        /// <summary>
        /// Program indexes this array with LevelManager.CurrentLevelIndex to name the level it
        /// waits for, and Register builds the areas from these entries in this order.
        /// </summary>
        public static readonly string[] Levels = { "Level_1_1", "Level_1_2", "Level_2_1" };

        /// <summary>Where each level's and the loading room's spawn marker stands.</summary>
        public static readonly Vector3 LevelSpawn = new(10, 0, 0);
        /// <summary>
        /// The origin; with the portal at (0, 1, 4) below, the portal stands 4 units along z from
        /// the spawn and 1 unit up.
        /// </summary>
        public static readonly Vector3 LoadingRoomSpawn = Vector3.zero;
        /// <summary>The loading room's portal, straight ahead of its spawn marker.</summary>
        public static readonly Vector3 LoadingRoomPortalPosition = new(0, 1, 4);

        /// <summary>
        /// These properties are set only by Register and stay null until it runs; each call
        /// replaces them with new instances.
        /// </summary>
        public static ScriptableTag PlayerTag { get; private set; }
        public static ScriptableTag SpawnTag { get; private set; }
        /// <summary>
        /// Filled with two areas by Register; Persistent's LevelManager receives it as its
        /// levelDatabase.
        /// </summary>
        public static LevelDatabaseAsset LevelDatabase { get; private set; }
        /// <summary>The tag the swap beam knows barriers by.</summary>
        public static ScriptableTag BarrierTag { get; private set; }

        /// <summary>
        /// Creates the assets the scenes share and registers every scene builder. Call it after
        /// each EngineLoop.Reset, which destroys the assets.
        /// </summary>
        public static void Register()
        {
            // Every tag is a new instance, so any component wired before a later Register call
            // still holds the old one.
            PlayerTag = Asset<ScriptableTag>("Player");
            SpawnTag = Asset<ScriptableTag>("PlayerSpawnPosition");
            BarrierTag = Asset<ScriptableTag>("Barrier");
            // area_1 holds Level_1_1, which loads the loading room, and Level_1_2, which does not;
            // area_2 holds Level_2_1, which loads it.
            var areas = new List<AreaData>
            {
                Area("area_1", Level(Levels[0], true), Level(Levels[1], false)),
                Area("area_2", Level(Levels[2], true)),
            };
            // The "areas" string must match LevelDatabaseAsset's serialized field name.
            LevelDatabase = Asset<LevelDatabaseAsset>("LevelDatabase").SetField("areas", areas);
            // The project's layer setting: held objects' visuals move to it to be outlined.
            LayerMask.SetLayerName(6, "Outlined");

            // Only Bootstrap is built here; Program then waits for Persistent to load and for
            // MainMenu to become the active scene.
            SceneCatalog.Register(Boot, _ => Add<Bootstrap>(new GameObject("Bootstrap"), ("initialScene", new AssetReference(MainMenu))));
            SceneCatalog.Register(Persistent, BuildPersistent);
            SceneCatalog.Register(MainMenu, BuildMainMenu);
            // GameUI holds only an empty named object.
            SceneCatalog.Register(GameUi, _ => new GameObject("GameUICanvas"));
            // The loading room gets the same floor and spawn marker as a level, at the origin,
            // plus a portal trigger tagged to react to PlayerTag.
            SceneCatalog.Register(LoadingRoom, _ =>
            {
                Room(LoadingRoomSpawn);
                var portal = new GameObject("LoadingRoomPortal");
                portal.transform.position = LoadingRoomPortalPosition;
                // A 2 by 2 by 1 box, thin along z, centred on the portal's position.
                Trigger(portal, new Vector3(2, 2, 1));
                Add<LoadingRoomPortal>(portal, ("playerTag", PlayerTag), ("enterSoundEvent", new Event("Play_Portal_Enter")));
            });
            // Every level key gets the same builder; the scene argument is ignored, so all levels
            // have an identical layout.
            foreach (var level in Levels)
            {
                SceneCatalog.Register(level, _ => BuildLevel());
            }
        }

        /// <summary>What every level holds: a floor, the spawn marker and, ahead of it, the exit portal.</summary>
        public static void BuildLevel()
        {
            // With LevelSpawn (10, 0, 0) the floor is centred at (10, -0.5, 0) and the marker
            // stands at (10, 0, 0).
            Room(LevelSpawn);
            var exit = new GameObject("LevelEndPortal");
            // (10, 0, 0) + (0, 1, 8) = (10, 1, 8): 8 units along z from the spawn, still inside
            // the 20-unit floor, which reaches z = 10.
            exit.transform.position = LevelSpawn + new Vector3(0, 1, 8);
            Trigger(exit, new Vector3(2, 2, 1));
            Add<LevelEndPortal>(exit, ("playerTag", PlayerTag), ("enterSoundEvent", new Event("Play_Portal_Enter")));
        }

        /// <summary>The first scene, as Unity would open it: Bootstrap starts the game.</summary>
        public static void Start() => SceneCatalog.Load(Boot);

        /// <summary>
        /// Runs on every Persistent load and builds new player, camera and swap-system templates
        /// each time; the scene argument is unused.
        /// </summary>
        private static void BuildPersistent(UnityEngine.SceneManagement.Scene scene)
        {
            new GameObject("SceneLoader").AddComponent<SceneLoader>();
            new GameObject("CoroutineRunner").AddComponent<CoroutineRunner>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("CursorController").AddComponent<CursorController>();
            new GameObject("PlayerInput").AddComponent<PlayerInput>();
            new GameObject("ActiveInputDevice").AddComponent<ActiveInputDevice>();
            new GameObject("VoiceOverPlayer").AddComponent<VoiceOverPlayer>();

            var transitions = new GameObject("TransitionManager");
            // Passing the component types to the constructor adds them at creation, so the
            // GetComponent calls below find them.
            var fadeObject = new GameObject("FadeTransition", typeof(CanvasGroup), typeof(Image));
            fadeObject.transform.SetParent(transitions.transform);
            var fade = Add<FadeTransition>(fadeObject, ("canvasGroup", fadeObject.GetComponent<CanvasGroup>()),
                ("image", fadeObject.GetComponent<Image>()), ("duration", 0.25f));
            Add<TransitionManager>(transitions, ("DefaultTransition", fade));

            // The credits fade the outer group; lines and the subtitle option act on the letterbox inside it.
            var subtitles = new GameObject("Subtitles", typeof(CanvasGroup));
            // The letterbox is the child whose CanvasGroup SubtitleVisual receives as its layout
            // group; its own Image is the letterbox field.
            var letterbox = new GameObject("Letterbox", typeof(CanvasGroup), typeof(Image));
            letterbox.transform.SetParent(subtitles.transform);
            var text = Child(letterbox, "Text").AddComponent<TextMeshProUGUI>();
            var visual = Add<SubtitleVisual>(subtitles, ("layoutCanvasGroup", letterbox.GetComponent<CanvasGroup>()),
                ("HideCanvasGroup", subtitles.GetComponent<CanvasGroup>()), ("text", text),
                ("letterbox", letterbox.GetComponent<Image>()));
            // SubtitlePlayer sits on the same object as the visual it receives.
            Add<SubtitlePlayer>(subtitles, ("visuals", visual));

            // Each field gets a Wwise event built from its name only.
            Add<AmbientSoundManager>(new GameObject("AmbientSoundManager"), ("musicPlayEvent", new Event("Play_Music")),
                ("musicStopEvent", new Event("Stop_Music")), ("ambientPlayEvent", new Event("Play_Ambience")),
                ("ambientStopEvent", new Event("Stop_Ambience")));

            // LevelSetup and LevelManager share one object; LevelManager receives the setup and
            // the database, and the setup receives SpawnTag, the same tag Room puts on every spawn
            // marker.
            var levels = new GameObject("LevelManager");
            var setup = Add<LevelSetup>(levels, ("playerSpawnPositionTag", SpawnTag), ("playerPrefab", PlayerPrefab()),
                ("cameraPrefab", CameraPrefab()), ("swapSystemPrefab", SwapSystemPrefab()));
            Add<LevelManager>(levels, ("levelDatabase", LevelDatabase), ("levelSetup", setup));
        }

        private static void BuildMainMenu(UnityEngine.SceneManagement.Scene scene)
        {
            var menu = new GameObject("MainMenu");
            // The play button's click runs this component's LoadCurrentLevel.
            var loader = menu.AddComponent<TestLevelLoader>();
            var play = new GameObject("PlayButton").AddComponent<Button>();
            // Parenting the button under the menu object lets Program find it through
            // FindObjectOfType<TestLevelLoader>().GetComponentInChildren<Button>().
            play.transform.SetParent(menu.transform);
            // The inspector's persistent listener: the button starts the saved level.
            play.onClick.AddListener(loader.LoadCurrentLevel);
        }

        /// <summary>
        /// The player is assembled on an inactive object and then turned into a prefab; the
        /// returned component is taken from what MakePrefab returns.
        /// </summary>
        private static FirstPersonController PlayerPrefab()
        {
            var player = Inactive("Player");
            var capsule = player.AddComponent<CapsuleCollider>();
            var body = player.AddComponent<Rigidbody>();
            body.isKinematic = true;
            var movement = player.AddComponent<CharacterMovement>();
            var head = new GameObject("CameraTarget");
            head.transform.SetParent(player.transform);
            // The camera target sits 1.6 units above the player's origin in local space.
            head.transform.localPosition = new Vector3(0, 1.6f, 0);
            var controller = Add<FirstPersonController>(player, ("cameraTarget", head.transform));
            Add<CharacterCollisionBehaviourOverride>(player, ("characterMovement", movement), ("firstPersonController", controller));
            Add<ScriptableTags>(player, ("tags", new List<ScriptableTag> { PlayerTag }));
            // ~0 sets every bit, so the mask covers all layers; the picker and the interaction
            // controller share this one asset.
            var interaction = Asset<LayerMaskAsset>("InteractionLayers").SetField("mask", (LayerMask)(~0));
            Add<PortableObjectPicker>(player, ("characterMovement", movement), ("head", head.transform), ("interactionLayers", interaction));
            Add<PlayerInteractionController>(player, ("interactionLayers", interaction));
            Add<PlayerStatus>(player, ("deathAchievement", Asset<AchievementAsset>("Death")));
            // The linear curve runs from (0, 0) to (1, 1); the kinematic Rigidbody is the swap
            // position target and the capsule is the only player collider.
            var swapable = Add<SwapablePlayer>(player, ("firstPersonController", controller), ("curve", AnimationCurve.Linear(0, 0, 1, 1)),
                ("swapPositionTarget", body), ("playerColliders", new Collider[] { capsule }));
            // SwapInput lives on a child object and reaches the player only through the ISwapable
            // wrapper.
            var swapInput = new GameObject("SwapInput");
            swapInput.transform.SetParent(player.transform);
            Add<SwapInput>(swapInput, ("player", new SerializableInterface<ISwapable>(swapable)),
                ("eyeHitAchievement", Asset<AchievementAsset>("EyeHit")));
            return controller.gameObject.MakePrefab().GetComponent<FirstPersonController>();
        }

        private static FirstPersonCamera CameraPrefab()
        {
            var cameraObject = Inactive("PlayerCamera");
            // The "MainCamera" tag is what Unity's Camera.main searches for.
            cameraObject.tag = "MainCamera";
            var cam = cameraObject.AddComponent<Camera>();
            Add<MainCamera>(cameraObject, ("cam", cam));
            var aimAssist = cameraObject.AddComponent<AimAssist>();
            var virtualCamera = cameraObject.AddComponent<CinemachineVirtualCamera>();
            var firstPersonCamera = Add<FirstPersonCamera>(cameraObject, ("aimAssist", aimAssist), ("virtualCamera", virtualCamera));
            // The FOV curve rises from 0 to 10 at its midpoint and returns to 0 at its end.
            Add<PlayerSwapCameraEffects>(cameraObject, ("camera", virtualCamera),
                ("FOVOffset", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 10), new Keyframe(1, 0))));
            // One wrapper around the FirstPersonCamera serves as the raycast source for both the
            // swap beam and the crosshair.
            var source = new SerializableInterface<IRaycastSource>(firstPersonCamera);

            var hands = Child(cameraObject, "Hands");
            var handRenderer = hands.AddComponent<SkinnedMeshRenderer>();
            handRenderer.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
            Add<PlayerHandAnimator>(hands, ("animator", hands.AddComponent<Animator>()));
            var collectVolume = Child(cameraObject, "SwapPowerCollectVolume").AddComponent<UnityEngine.Rendering.Volume>();
            // A Volume with weight 0 contributes nothing until its weight is raised.
            collectVolume.weight = 0;
            Add<PlayerHandVFX>(hands, ("playerHandRenderer", handRenderer), ("loseSelectionVFX", hands.AddComponent<ParticleSystem>()),
                ("swapCollectionEmissionCurve", AnimationCurve.Linear(0, 0, 1, 1)), ("swapPowerCollectVolume", collectVolume),
                ("swapPowerReceivePivot", hands.transform), ("swapPowerCollectSoundEvent", new Event("Play_SwapPower_Collect")));
            // The beam starts at the hands' transform; its shot template comes from BeamPrefab and
            // its hit effect from the SwapBeamHit particle prefab.
            Add<SwapBeamVFX>(Child(cameraObject, "SwapBeam"), ("raycastSource", source), ("beamStartPosition", hands.transform),
                ("beamPrefab", BeamPrefab()), ("swapBeamHit", Particles("SwapBeamHit").gameObject), ("barrierTag", BarrierTag),
                ("beamFireEvent", new Event("Play_Beam_Fire")), ("beamHitEvent", new Event("Play_Beam_Hit")));
            var crosshair = Child(cameraObject, "Crosshair");
            // The crosshair gets its own all-layers mask asset, separate from the player's
            // InteractionLayers.
            Add<CrosshairAnimator>(crosshair, ("raycastSource", source), ("crosshairImage", crosshair.AddComponent<Image>()), ("swapableHoverColor", Color.cyan),
                ("interactionLayers", Asset<LayerMaskAsset>("CrosshairLayers").SetField("mask", (LayerMask)(~0))));
            return cameraObject.MakePrefab().GetComponent<FirstPersonCamera>();
        }

        /// <summary>One shot of the swap beam: a smooth background line and a jittered foreground line with particles.</summary>
        private static GameObject BeamPrefab()
        {
            // Built inactive and finished with MakePrefab, like the player and camera templates.
            var beam = Inactive("SwapBeamShot");
            var background = Child(beam, "Background").AddComponent<LineRenderer>();
            background.sharedMaterial = new Material((Shader)null);
            var foreground = Child(beam, "Foreground").AddComponent<LineRenderer>();
            foreground.sharedMaterial = new Material((Shader)null);
            // Both visuals go into one array typed as the SwapBeamVisual base, which SwapBeam
            // receives as swapBeamVisuals.
            var visuals = new SwapBeamVisual[]
            {
                Add<SwapBeamBackgroundVisual>(background.gameObject, ("lineRenderer", background), ("alphaCurve", AnimationCurve.Linear(0, 0, 1, 1))),
                Add<SwapBeamForegroundVisual>(foreground.gameObject, ("lineRenderer", foreground), ("beamParticle", Particles("BeamParticle"))),
            };
            Add<SwapBeam>(beam, ("swapBeamVisuals", visuals));
            return beam.MakePrefab();
        }

        /// <summary>
        /// Returns the ParticleSystem added before MakePrefab is called; MakePrefab's result is not
        /// used.
        /// </summary>
        private static ParticleSystem Particles(string name)
        {
            var particles = Inactive(name);
            var system = particles.AddComponent<ParticleSystem>();
            particles.MakePrefab();
            return system;
        }

        /// <summary>
        /// Both mediators live on the one object, and the rules reference them there.
        /// </summary>
        private static GameObject SwapSystemPrefab()
        {
            var system = Inactive("SwapSystem");
            var mediator = system.AddComponent<SwapMediator>();
            Add<PlayerSwapRules>(system, ("swapMediator", mediator));
            var selection = system.AddComponent<SelectionMediator>();
            // The selection rules SelectionMediator.Initialize collects from its object.
            Add<SelectionDelayRule>(system, ("selectionMediator", selection), ("delayBeforeSelect", 0.2f), ("delayBeforeDeselect", 0.2f));
            // This rule is wired to the swap mediator, not the selection mediator.
            Add<SelectionOfSwapObjectsRule>(system, ("swapMediator", mediator));
            system.AddComponent<SelectionOfRespawningObjectsRule>();
            system.AddComponent<BombSelectionRules>();
            return system.MakePrefab();
        }

        /// <summary>A floor with the spawn marker on it.</summary>
        private static void Room(Vector3 spawn)
        {
            var floor = new GameObject("Floor");
            // The floor box is 1 unit tall and centred 0.5 below the spawn, so its top face lies
            // at the spawn's height; it spans 10 units each way in x and z.
            floor.transform.position = spawn + new Vector3(0, -0.5f, 0);
            floor.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
            var marker = new GameObject("PlayerSpawnPosition");
            marker.transform.position = spawn;
            // The marker is found by SpawnTag, which LevelSetup receives as
            // playerSpawnPositionTag.
            Add<ScriptableTags>(marker, ("tags", new List<ScriptableTag> { SpawnTag }));
        }

        /// <summary>
        /// Public so callers outside this class can add the same trigger box.
        /// </summary>
        public static void Trigger(GameObject gameObject, Vector3 size)
        {
            var box = gameObject.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = true;
        }

        /// <summary>
        /// The level asset's name and its scene reference both use the key that Register also gives
        /// SceneCatalog for that level's builder.
        /// </summary>
        private static LevelData Level(string key, bool loadingRoom) =>
            Asset<LevelData>(key).SetField("scene", new AssetReference(key)).SetField("loadLoadingRoom", loadingRoom);

        /// <summary>
        /// The name key serves as both the asset's name and its areaNameKey; the levels are copied
        /// into a new list.
        /// </summary>
        private static AreaData Area(string nameKey, params LevelData[] levels) =>
            Asset<AreaData>(nameKey).SetField("areaNameKey", nameKey).SetField("levels", new List<LevelData>(levels));

        /// <summary>
        /// The asset's name is set from the argument; nothing else is initialised.
        /// </summary>
        public static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>Adds a component and sets its serialized fields, as the inspector would.</summary>
        public static T Add<T>(GameObject gameObject, params (string field, object value)[] fields) where T : Component
        {
            // On an active object, Unity runs the new component's Awake when AddComponent is
            // called, before the fields below are set; on an object made by Inactive, that runs
            // only once the object is activated.
            var component = gameObject.AddComponent<T>();
            foreach (var (field, value) in fields)
                component.SetField(field, value);
            return component;
        }

        public static GameObject Inactive(string name)
        {
            var gameObject = new GameObject(name);
            // A new GameObject starts active, so it is switched off straight away.
            gameObject.SetActive(false);
            return gameObject;
        }

        public static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            // Passing false keeps the child's local transform, so it starts at its parent's origin
            // rather than at the world origin.
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
