using System;
using System.Collections.Generic;
using System.IO;
using Host;
using Prinetix.Swaperoo;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Records the args every level load hands to the scene's handlers.</summary>
    public class LoadProbe : MonoBehaviour, ILevelLoadHandler
    {
        public readonly List<LevelLoadedArgs> Loads = new();

        public void OnLevelLoaded(LevelLoadedArgs args) => Loads.Add(args);
    }

    public class LevelTests : EngineTest, IDisposable
    {
        private readonly List<(LogType type, string message)> logs = new();

        public LevelTests() => EngineLoop.Logged += OnLogged;

        private void OnLogged(LogType type, string message) => logs.Add((type, message));

        void IDisposable.Dispose()
        {
            EngineLoop.Logged -= OnLogged;
            Dispose();
        }

        private bool Logged(LogType type, string part) => logs.Exists(l => l.type == type && l.message.Contains(part));

        private static string Active => SceneManager.GetActiveScene().name;

        /// <summary>The progress the save file holds on disk.</summary>
        private static int SavedLevelIndex()
        {
            var saved = ScriptableObject.CreateInstance<SaveFile>();
            Assert.True(saved.Load());
            return saved.CurrentLevelIndex;
        }

        /// <summary>Holds W until the condition holds.</summary>
        private static void WalkUntil(Func<bool> condition)
        {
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
            Assert.Equal(GameScenes.Levels[1], args.PlayerCamera.gameObject.scene.name);
            Assert.Equal(1, Object.FindObjectOfType<LevelEndPortal>().GetField("levelIndex"));
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn, player.transform.position) < 0.01f);
            // Level 1 is past the saved progress (0): it is loaded all the same, with a warning.
            Assert.True(Logged(LogType.Warning, "hasn't been unlocked"));
        }

        [Fact]
        public void WithALoadingRoomTheLevelWaitsForThePortalAndTheGameUiIsLoadedOnce()
        {
            BootToMenu();
            LevelLoadRequest ready = null;
            Action<LevelLoadRequest> onReady = r => ready = r;
            LevelLoadRequest.LevelReady += onReady;
            try
            {
                LevelManager.LoadLevel(0);
                Assert.True(EngineLoop.RunUntil(() => ready != null, 10));
            }
            finally
            {
                LevelLoadRequest.LevelReady -= onReady;
            }

            EngineLoop.RunFor(1);
            Assert.Equal(GameScenes.LoadingRoom, Active);
            Assert.False(SceneManager.GetSceneByName(GameScenes.Levels[0]).isLoaded);
            Assert.Null(Object.FindObjectOfType<LevelEndPortal>());

            WalkUntil(() => Active == GameScenes.Levels[0]);
            EngineLoop.RunFor(1);
            Assert.False(SceneManager.GetSceneByName(GameScenes.LoadingRoom).IsValid());
            Assert.Single(Object.FindObjectsOfType<FirstPersonController>());

            LevelManager.LoadLevel(1);
            Assert.True(EngineLoop.RunUntil(() => Active == GameScenes.Levels[1], 5));
            var gameUis = 0;
            for (var i = 0; i < SceneManager.sceneCount; i++)
                gameUis += SceneManager.GetSceneAt(i).name == GameScenes.GameUi ? 1 : 0;
            Assert.Equal(1, gameUis);
        }

        [Fact]
        public void AnIndexOutOfRangeLogsAnErrorAndLoadsNothing()
        {
            BootToMenu();
            var menuRequest = SceneLoader.CurrentLoadRequest;

            LevelManager.LoadLevel(GameScenes.Levels.Length);
            LevelManager.LoadLevel(-1);
            LevelManager.ReloadCurrentLevel(false);
            EngineLoop.RunFor(1);

            Assert.True(Logged(LogType.Error, $"out of range: {GameScenes.Levels.Length}"));
            Assert.True(Logged(LogType.Error, "out of range: -1"));
            Assert.True(Logged(LogType.Error, "not a level request"));
            Assert.Same(menuRequest, SceneLoader.CurrentLoadRequest);
            Assert.Equal(GameScenes.MainMenu, Active);
        }

        [Fact]
        public void ARequestWithoutALevelShowsOnlyTheLoadingRoomAndIsUnloadedByTheNext()
        {
            BootToMenu();
            SceneLoader.LoadScene(new LevelLoadRequest(null, true));
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<FirstPersonController>(), 5));
            EngineLoop.RunFor(1);
            Assert.Equal(GameScenes.LoadingRoom, Active);
            Assert.True(Logged(LogType.Warning, "key is null"));

            LevelManager.LoadLevel(1);
            Assert.True(EngineLoop.RunUntil(() => Active == GameScenes.Levels[1], 5));
            Assert.False(SceneManager.GetSceneByName(GameScenes.LoadingRoom).IsValid());
        }

        [Fact]
        public void EnteringTheEndPortalLoadsTheNextLevelAndSavesTheProgress()
        {
            LoadLevel();

            WalkUntil(() => Active == GameScenes.LoadingRoom);

            Assert.Equal(2, LevelManager.CurrentLevelIndex);
            Assert.Equal(2, SavedLevelIndex());
            Assert.Equal(GameScenes.Levels[2], SceneLoader.CurrentLoadRequest.ActiveSceneKey);
            Assert.Contains(AkSoundEngine.Posted, p => p.EventName == "Play_Portal_Enter");
        }

        [Fact]
        public void ProgressIsSavedOnlyUpwardAndTheLastLevelLoadsNoFurther()
        {
            BootToMenu();
            LevelManager.CurrentLevelIndex = 2;
            SaveFile.Current.MonologueFinished = true;

            LevelManager.LoadNextLevel(0);
            Assert.True(EngineLoop.RunUntil(() => Active == GameScenes.Levels[1], 5));
            Assert.Equal(2, SavedLevelIndex());
            Assert.False(SaveFile.Current.MonologueFinished);

            var request = SceneLoader.CurrentLoadRequest;
            LevelManager.LoadNextLevel(2);
            EngineLoop.RunFor(1);
            Assert.True(Logged(LogType.Error, "out of range: 3"));
            Assert.Same(request, SceneLoader.CurrentLoadRequest);
        }

        [Fact]
        public void TheLastLevelsPortalHandsOnToItsRequestAndMarksTheGameFinished()
        {
            var menu = GameScenes.Asset<SingleSceneLoadRequestAsset>("ToMenu")
                .SetField("scene", new UnityEngine.AddressableAssets.AssetReference(GameScenes.MainMenu));
            LoadLevel(() =>
            {
                var portal = Object.FindObjectOfType<LevelEndPortal>();
                portal.SetField("loadRequest", menu);
                GameScenes.Add<GameFinishedSetter>(new GameObject("GameFinished"), ("portal", portal));
            });

            WalkUntil(() => Active == GameScenes.MainMenu);

            Assert.False(SceneManager.GetSceneByName(GameScenes.Levels[1]).IsValid());
            var saved = ScriptableObject.CreateInstance<SaveFile>();
            Assert.True(saved.Load());
            Assert.True(saved.GameFinished);
            Assert.Equal(0, saved.CurrentLevelIndex);
        }

        [Fact]
        public void TheReloadInputReloadsTheLevelWithoutTheLoadingRoomKeepingTheSession()
        {
            BootToMenu();
            LevelManager.LoadLevel(0);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<FirstPersonController>(), 10));
            WalkUntil(() => Active == GameScenes.Levels[0]);
            EngineLoop.RunFor(1);
            var player = Object.FindObjectOfType<FirstPersonController>();
            var session = LevelManager.Session;
            session.CheckpointId = Guid.NewGuid();
            player.SetPositionAndRotation(GameScenes.LevelSpawn + new Vector3(3, 0, 3), Quaternion.identity);

            InputDriver.Tap("<Keyboard>/r");
            Assert.True(EngineLoop.RunUntil(() => !player, 5));
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<FirstPersonController>(), 5));

            Assert.Equal(GameScenes.Levels[0], Active);
            Assert.False(SceneManager.GetSceneByName(GameScenes.LoadingRoom).IsValid());
            var reloaded = Object.FindObjectOfType<FirstPersonController>();
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn, reloaded.transform.position) < 0.01f);
            Assert.Same(session, LevelManager.Session);
        }

        [Fact]
        public void AReloadCanResetTheSession()
        {
            LoadLevel();
            var session = LevelManager.Session;
            LevelManager.ReloadCurrentLevel(true);
            Assert.True(EngineLoop.RunUntil(() => LevelManager.Session != null && LevelManager.Session != session, 5));
            Assert.True(EngineLoop.RunUntil(() => Active == GameScenes.Levels[1], 5));
        }
    }
}
