/*
 * Checks level loading, scene requests, progress saving, reloads, the level menus and the ambient
 * sound setup. Each LevelTests instance records every message logged through EngineLoop.Logged
 * from construction until disposal, so tests can look for a warning or an error by a part of its
 * text. Tests drive the game through LevelManager, SceneLoader and InputDriver key presses, and
 * they read progress back from the save file on disk. Menu panels and element prefabs are built at
 * runtime by helpers that set the same serialized fields the menu scene holds.
 */
using System;
using System.Collections.Generic;
using Host;
using Prinetix.MangoMenus;
using Prinetix.Swaperoo;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Records the args every level load hands to the scene's handlers.</summary>
    public class LoadProbe : MonoBehaviour, ILevelLoadHandler
    {
        /// <summary>
        /// Each load appends its args, so Assert.Single on this list shows that the level was
        /// loaded once.
        /// </summary>
        public readonly List<LevelLoadedArgs> Loads = new();

        public void OnLevelLoaded(LevelLoadedArgs args) => Loads.Add(args);
    }

    public class LevelTests : EngineTest, IDisposable
    {
        private readonly List<(LogType type, string message)> logs = new();

        /// <summary>
        /// The handler is added in the constructor. Because xUnit creates a new instance for each
        /// test, the logs hold only the current test's messages.
        /// </summary>
        public LevelTests() => EngineLoop.Logged += OnLogged;

        private void OnLogged(LogType type, string message) => logs.Add((type, message));

        /// <summary>
        /// The log handler is removed before the inherited Dispose runs, so anything logged during
        /// that teardown is not added to logs.
        /// </summary>
        void IDisposable.Dispose()
        {
            EngineLoop.Logged -= OnLogged;
            // This resolves to the inherited Dispose. The explicit implementation above cannot be
            // called by this name, so the call does not recurse.
            Dispose();
        }

        /// <summary>
        /// The type must match exactly, and part only needs to occur somewhere in the message.
        /// </summary>
        private bool Logged(LogType type, string part) => logs.Exists(l => l.type == type && l.message.Contains(part));

        private static string Active => SceneManager.GetActiveScene().name;

        /// <summary>What the save file holds on disk.</summary>
        private static SaveFile Saved()
        {
            // A new instance is loaded from disk rather than reading SaveFile.Current, so the test
            // sees what was written, not the in-memory state.
            var saved = ScriptableObject.CreateInstance<SaveFile>();
            Assert.True(saved.Load());
            return saved;
        }

        /// <summary>Holds W until the condition holds.</summary>
        private static void WalkUntil(Func<bool> condition)
        {
            // W is held for at most 10 s. The extra half second after release gives the scene time
            // to settle.
            InputDriver.Press("<Keyboard>/w");
            Assert.True(EngineLoop.RunUntil(condition, 10));
            InputDriver.Release("<Keyboard>/w");
            EngineLoop.RunFor(0.5f);
        }

        [Fact]
        public void LoadingALevelSpawnsThePlayerAndHandsTheFilledArgsToTheScene()
        {
            LoadProbe probe = null;
            var player = LoadLevel(() => probe = new GameObject("Probe").AddComponent<LoadProbe>());

            var args = Assert.Single(probe.Loads);
            Assert.Equal(1, args.LevelIndex);
            Assert.Same(player, args.PlayerController);
            Assert.Same(player.gameObject, args.PlayerObject);
            Assert.NotNull(args.PlayerCamera);
            Assert.NotNull(args.SelectionMediator);
            Assert.NotNull(args.PlayerSwapRules);
            // The end portal in the scene has been told its level index during the load.
            Assert.Equal(1, Object.FindObjectOfType<LevelEndPortal>().GetField("levelIndex"));
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn, player.transform.position) < 0.01f);
            Assert.False(SceneManager.GetSceneByName(GameScenes.LoadingRoom).IsValid());
            // Level 1 is past the saved progress (0): it is loaded all the same, with a warning.
            Assert.True(Logged(LogType.Warning, "hasn't been unlocked"));
        }

        [Fact]
        public void AnIndexOutOfRangeLogsAnErrorAndLoadsNothing()
        {
            BootToMenu();
            var menuRequest = SceneLoader.CurrentLoadRequest;

            // With n levels, index n is one past the end, and index -1 is below it. Both must be
            // rejected.
            LevelManager.LoadLevel(GameScenes.Levels.Length);
            LevelManager.LoadLevel(-1);
            // The current request is still the main menu's, so a reload is refused with "not a
            // level request".
            LevelManager.ReloadCurrentLevel(false);
            EngineLoop.RunFor(1);

            Assert.True(Logged(LogType.Error, $"out of range: {GameScenes.Levels.Length}"));
            Assert.True(Logged(LogType.Error, "out of range: -1"));
            Assert.True(Logged(LogType.Error, "not a level request"));
            // None of the three calls replaced the menu's load request or changed the active
            // scene.
            Assert.Same(menuRequest, SceneLoader.CurrentLoadRequest);
            Assert.Equal(GameScenes.MainMenu, Active);
        }

        [Fact]
        public void ARequestWithoutALevelShowsOnlyTheLoadingRoomAndIsUnloadedByTheNext()
        {
            BootToMenu();
            // A request with a null key loads the loading room and the player but no level, and
            // logs a warning.
            SceneLoader.LoadScene(new LevelLoadRequest(null, true));
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<FirstPersonController>(), 5));
            EngineLoop.RunFor(1);
            Assert.Equal(GameScenes.LoadingRoom, Active);
            Assert.True(Logged(LogType.Warning, "key is null"));

            LevelManager.LoadLevel(1);
            Assert.True(EngineLoop.RunUntil(() => Active == GameScenes.Levels[1], 5));
            Assert.False(SceneManager.GetSceneByName(GameScenes.LoadingRoom).IsValid());

            // A loading room already open when a level loads is not loaded again, and completing goes past it.
            EngineLoop.RunFor(1);
            // The loading room is opened by hand before level 0 is requested. The request must
            // reuse it rather than load it a second time.
            SceneCatalog.Load(GameScenes.LoadingRoom);
            LevelManager.LoadLevel(0);
            EngineLoop.RunFor(2);
            ((LevelLoadRequest)SceneLoader.CurrentLoadRequest).Complete();
            Assert.True(EngineLoop.RunUntil(() => Active == GameScenes.Levels[0], 5));
            EngineLoop.RunFor(0.5f);
            Assert.False(SceneManager.GetSceneByName(GameScenes.LoadingRoom).IsValid());
            Assert.False(Logged(LogType.Error, "not valid"));
        }

        [Fact]
        public void EnteringTheEndPortalLoadsTheNextLevelAndSavesTheProgress()
        {
            // Carried in, with no portable achievement set on the portal.
            var player = LoadLevel(() => ActiveBox(GameScenes.LevelSpawn + new Vector3(0, 1.6f, 2)));
            InputDriver.Tap("<Keyboard>/e");
            EngineLoop.RunFor(0.3f);
            Assert.True(player.GetComponent<PortableObjectPicker>().IsCarrying);

            // Walking forward carries the player through the end portal, and with the box in hand
            // the next load goes to the loading room.
            WalkUntil(() => Active == GameScenes.LoadingRoom);

            // Leaving level 1 raises the index to 2, both in memory and in the save file on disk.
            Assert.Equal(2, LevelManager.CurrentLevelIndex);
            Assert.Equal(2, Saved().CurrentLevelIndex);
            Assert.Equal(GameScenes.Levels[2], SceneLoader.CurrentLoadRequest.ActiveSceneKey);
            Assert.Contains(AkSoundEngine.Posted, p => p.EventName == "Play_Portal_Enter");
        }

        [Fact]
        public void ProgressIsSavedOnlyUpwardAndTheLastLevelLoadsNoFurther()
        {
            BootToMenu();
            LevelManager.CurrentLevelIndex = 2;
            SaveFile.Current.MonologueFinished = true;

            // Finishing level 0 loads level 1. The saved index stays at 2 because 1 is lower, and
            // MonologueFinished is cleared.
            LevelManager.LoadNextLevel(0);
            Assert.True(EngineLoop.RunUntil(() => Active == GameScenes.Levels[1], 5));
            Assert.Equal(2, Saved().CurrentLevelIndex);
            Assert.False(SaveFile.Current.MonologueFinished);

            var request = SceneLoader.CurrentLoadRequest;
            // Trace: the next level after 2 is 3, which is out of range, so an error is logged and
            // the current request is kept.
            LevelManager.LoadNextLevel(2);
            EngineLoop.RunFor(1);
            Assert.True(Logged(LogType.Error, "out of range: 3"));
            Assert.Same(request, SceneLoader.CurrentLoadRequest);
        }

        [Fact]
        public void TheReloadInputReloadsTheLevelWithoutTheLoadingRoomKeepingTheSessionUnlessReset()
        {
            BootToMenu();
            LevelManager.LoadLevel(0);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<FirstPersonController>(), 10));
            // After level 0 is requested the player starts in the loading room, and walking
            // forward takes them into level 0.
            WalkUntil(() => Active == GameScenes.Levels[0]);
            EngineLoop.RunFor(1);
            var player = Object.FindObjectOfType<FirstPersonController>();
            var session = LevelManager.Session;
            // The checkpoint id is a fresh Guid that matches no event, so the reload below still
            // spawns the player at the level spawn.
            session.CheckpointId = Guid.NewGuid();
            player.SetPositionAndRotation(GameScenes.LevelSpawn + new Vector3(3, 0, 3), Quaternion.identity);

            // R reloads level 0 directly, without the loading room, and keeps the same session
            // object.
            InputDriver.Tap("<Keyboard>/r");
            Assert.True(EngineLoop.RunUntil(() => !player, 5));
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<FirstPersonController>(), 5));

            Assert.Equal(GameScenes.Levels[0], Active);
            Assert.False(SceneManager.GetSceneByName(GameScenes.LoadingRoom).IsValid());
            var reloaded = Object.FindObjectOfType<FirstPersonController>();
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn, reloaded.transform.position) < 0.01f);
            Assert.Same(session, LevelManager.Session);

            EngineLoop.RunFor(0.5f);
            // With true the session is reset, so the checkpoint id set earlier is gone.
            LevelManager.ReloadCurrentLevel(true);
            Assert.True(EngineLoop.RunUntil(() => !reloaded && Object.FindObjectOfType<FirstPersonController>(), 5));
            Assert.Null(LevelManager.Session.CheckpointId);
        }

        /// <summary>A closed menu panel of type T with a list for its elements, as the menu scene holds it.</summary>
        private static T MenuPanel<T>(string name, object elementPrefab, params (string field, object value)[] fields) where T : Panel
        {
            // The "List" child is the panel's first child, which Elements relies on when it reads
            // the elements through GetChild(0).
            var panel = GameScenes.Inactive(name);
            var list = GameScenes.Child(panel, "List").AddComponent<RectTransform>();
            // The caller's fields come first, and the four fields every panel needs are added
            // after them.
            var all = new List<(string, object)>(fields)
            {
                ("id", GameScenes.Asset<Identifier>(name)), ("selectionElementPrefab", elementPrefab),
                ("selectionElementParent", list), ("panelSelection", panel.AddComponent<PanelSelection>()),
            };
            return GameScenes.Add<T>(panel, all.ToArray());
        }

        /// <summary>An element prefab: a button with a label (and a preview image for levels).</summary>
        private static T ElementPrefab<T>(params string[] extraFields) where T : Component
        {
            // The element is built inactive and turned into a prefab, so the panel instantiates
            // copies of it rather than showing this object.
            var element = GameScenes.Inactive(typeof(T).Name);
            var fields = new List<(string, object)>
            {
                ("button", element.AddComponent<Button>()),
                ("label", GameScenes.Child(element, "Label").AddComponent<TextMeshProUGUI>()),
            };
            foreach (var field in extraFields)
                fields.Add((field, GameScenes.Child(element, field).AddComponent<Image>()));
            return GameScenes.Add<T>(element, fields.ToArray()).gameObject.MakePrefab().GetComponent<T>();
        }

        private static List<GameObject> Elements(Panel panel)
        {
            var list = new List<GameObject>();
            // This reads the panel's first child, the "List" object MenuPanel creates, where the
            // panel places its elements.
            foreach (Transform element in panel.transform.GetChild(0))
                list.Add(element.gameObject);
            return list;
        }

        private static string Label(GameObject element) => element.GetComponentInChildren<TMP_Text>().text;

        /// <summary>
        /// The click is sent straight to the element's pointer click handlers through
        /// ExecuteEvents, without any raycast or pointer position.
        /// </summary>
        private static void Click(GameObject element) =>
            ExecuteEvents.Execute(element, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

        private static (AreaSelectionPanel areas, LevelSelectionPanel levels) LevelMenu()
        {
            // The level panel is built first because the area panel needs a reference to it.
            var levels = MenuPanel<LevelSelectionPanel>("Levels", ElementPrefab<LevelSelectionElement>("preview"));
            var areas = MenuPanel<AreaSelectionPanel>("Areas", ElementPrefab<AreaSelectionElement>(), ("levelSelectionPanel", levels));
            return (areas, levels);
        }

        [Fact]
        public void TheMenusListOnlyWhatTheSavedProgressHasUnlockedAndAChoiceLoadsThatLevel()
        {
            BootToMenu();
            var (areas, levels) = LevelMenu();

            areas.ID.RequestOpen();
            EngineLoop.Step();
            // With saved progress at 0, only area 0 is listed, and its element is selected on
            // open.
            var area = Assert.Single(Elements(areas));
            Assert.Equal(LevelManager.GetAreaData(0).AreaName, Label(area));
            Assert.Same(area, EventSystem.current.currentSelectedGameObject);
            Click(area);
            EngineLoop.Step();
            Assert.True(levels.IsOpen);
            // Labels are 1-based: the level at index 0 is shown as "1".
            Assert.Equal("1", Label(Assert.Single(Elements(levels))));

            PanelManager.RequestCloseAll();
            // Raising the index to 2 unlocks area 1, and that area's only unlocked level is index
            // 2, which is labelled "3".
            LevelManager.CurrentLevelIndex = 2;
            Assert.True(LevelManager.IsAreaUnlocked(1));
            areas.ID.RequestOpen();
            EngineLoop.Step();
            Assert.Equal(2, Elements(areas).Count);
            Click(Elements(areas)[1]);
            EngineLoop.Step();
            var level = Assert.Single(Elements(levels));
            Assert.Equal("3", Label(level));

            Click(level);
            // A level chosen from the menu loads through the loading room, with level 2 as the
            // request's active scene.
            Assert.True(EngineLoop.RunUntil(() => Active == GameScenes.LoadingRoom, 5));
            Assert.Equal(GameScenes.Levels[2], SceneLoader.CurrentLoadRequest.ActiveSceneKey);
        }

        [Fact]
        public void MusicAndAmbienceRunWithTheManagerAndEachSwitchSetsTheAmbienceAtItsMoment()
        {
            LoadLevel(() =>
            {
                var sequence = new GameObject("Sequence").AddComponent<LevelEventSequence>();
                // The modes of AmbientSoundSwitch: Never, Awake, Start, OnLevelLoaded, LevelEvent.
                for (var mode = 0; mode < 5; mode++)
                {
                    // Mode 4 (LevelEvent) is placed under the sequence, because in that mode the
                    // switch acts as an event of the sequence. The other modes are placed on root
                    // objects.
                    var parent = mode == 4 ? sequence.gameObject : null;
                    var target = parent ? GameScenes.Child(parent, "Switch") : new GameObject("Switch" + mode);
                    GameScenes.Add<AmbientSoundSwitch>(target, ("setSwitchEvent", mode),
                        ("ambientSoundSwitch", new AK.Wwise.Switch("Mode" + mode, "On")));
                }
                GameScenes.Add<LevelEvent_AmbientSoundSwitch>(GameScenes.Child(sequence.gameObject, "ToHell"),
                    ("startDelay", 2f), ("ambientSoundSwitch", new AK.Wwise.Switch("Ambience", "Hell")));
            });
            var manager = Object.FindObjectOfType<AmbientSoundManager>().gameObject;
            Assert.Contains(AkSoundEngine.Posted, p => p.EventName == "Play_Music" && p.GameObject == manager);
            Assert.Contains(AkSoundEngine.Posted, p => p.EventName == "Play_Ambience" && p.GameObject == manager);

            // The Never mode's switch is never set, while the switches for all four other modes
            // are set by this point.
            Assert.Null(AkSoundEngine.GetSwitch("Mode0", manager));
            for (var mode = 1; mode < 5; mode++)
                Assert.Equal("On", AkSoundEngine.GetSwitch("Mode" + mode, manager));
            Assert.Null(AkSoundEngine.GetSwitch("Ambience", manager));
            // ToHell has a 2 s start delay, so the Ambience switch is unset until that time has
            // passed.
            EngineLoop.RunFor(2);
            Assert.Equal("Hell", AkSoundEngine.GetSwitch("Ambience", manager));

            // Destroying the manager's object must post the stop events for music and ambience.
            Object.Destroy(manager);
            EngineLoop.Step();
            Assert.Contains(AkSoundEngine.Posted, p => p.EventName == "Stop_Music");
            Assert.Contains(AkSoundEngine.Posted, p => p.EventName == "Stop_Ambience");
        }
    }
}
