using System;
using System.IO;
using Prinetix.Swaperoo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Plays Unity's part for the boot flow: opens the first scene with Bootstrap, runs the loop,
    /// presses the menu's play button and walks the player through the loading room into the level.
    /// Usage: dotnet run --project examples/Host [persistent-data folder]; the folder may also come
    /// from GAME_DATA_DIR and defaults to ~/.local/share/swap-puzzle.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataPath = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            if (string.IsNullOrEmpty(dataPath))
                dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "swap-puzzle");
            Directory.CreateDirectory(dataPath);
            EngineLoop.PersistentDataPath = dataPath;
            bool saveExisted = File.Exists(Path.Combine(dataPath, "profile.adg"));

            GameScenes.Register();
            GameScenes.Start();
            Report(EngineLoop.RunUntil(() => SceneManager.GetSceneByName(GameScenes.Persistent).isLoaded, 5), "Persistent loaded");
            Console.WriteLine($"[Host] Save file {(saveExisted ? "read" : "created")}: {SaveFile.Current != null}, level index {LevelManager.CurrentLevelIndex}");
            Report(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameScenes.MainMenu, 5), "Transition in; menu scene active");
            EngineLoop.RunFor(1);
            Console.WriteLine("[Host] Transition out");

            var play = UnityEngine.Object.FindObjectOfType<TestLevelLoader>().GetComponentInChildren<Button>();
            ExecuteEvents.Execute(play.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Report(EngineLoop.RunUntil(() => SceneManager.GetSceneByName(GameScenes.LoadingRoom).isLoaded && PlayerPosition().HasValue, 10),
                "GameUI and loading room loaded, player spawned");

            // The player walks forward into the loading room's portal, which completes the level load.
            InputDriver.Press("<Keyboard>/w");
            string level = GameScenes.Levels[LevelManager.CurrentLevelIndex];
            bool reached = EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == level
                && !SceneManager.GetSceneByName(GameScenes.LoadingRoom).IsValid(), 15);
            InputDriver.Release("<Keyboard>/w");
            EngineLoop.RunFor(1);
            Report(reached, $"Level {level} loaded");

            for (int i = 0; i < SceneManager.sceneCount; i++)
                Console.WriteLine($"[Host] Scene loaded: {SceneManager.GetSceneAt(i).name}");
            Console.WriteLine($"[Host] Active scene: {SceneManager.GetActiveScene().name}; player at {PlayerPosition()}");
            return reached ? 0 : 1;
        }

        private static Vector3? PlayerPosition()
        {
            var player = UnityEngine.Object.FindObjectOfType<FirstPersonController>();
            return player ? player.transform.position : null;
        }

        private static void Report(bool done, string what)
        {
            Console.WriteLine(done ? $"[Host] {what}" : $"[Host] Timed out waiting: {what}");
        }
    }
}
