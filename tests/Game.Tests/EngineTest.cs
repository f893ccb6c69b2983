using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Host;
using Prinetix.Swaperoo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from a reset engine, fresh game statics and its own persistent-data folder.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            Restart();
            EngineLoop.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(EngineLoop.PersistentDataPath);
        }

        /// <summary>A portable object on the box, with the Swapable the game's carried objects have.</summary>
        protected static PortableObject Portable(GameObject box, Rigidbody body, GameObject visuals) =>
            Portable<Swapable>(box, body, visuals);

        protected static PortableObject Portable<T>(GameObject box, Rigidbody body, GameObject visuals) where T : Swapable =>
            GameScenes.Add<PortableObject>(box, ("rigidbody", body), ("visualsGameObject", visuals),
                ("swapable", GameScenes.Add<T>(box, ("swapPositionTarget", body))));

        /// <summary>A floating swapable box (no gravity until dropped) as a level would hold it, inactive until the caller is done.</summary>
        protected static PortableObject Box(Vector3 position) => Box<Swapable>(position);

        protected static PortableObject Box<T>(Vector3 position) where T : Swapable
        {
            var box = GameScenes.Inactive("Box");
            box.transform.position = position;
            box.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            var body = box.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.mass = 2;
            return Portable<T>(box, body, GameScenes.Child(box, "Visuals")).SetField("pickedUpPhysicMaterial", new PhysicMaterial());
        }

        protected static PortableObject ActiveBox(Vector3 position)
        {
            var box = Box(position);
            box.gameObject.SetActive(true);
            return box;
        }

        /// <summary>A new start of the game: the engine and the game's statics are fresh; files stay.</summary>
        protected static void Restart()
        {
            EngineLoop.Reset();
            ResetStatic(typeof(SceneLoader), "<CurrentLoadRequest>k__BackingField", "previousLoadRequest", "isLoading");
            ResetStatic(typeof(LevelManager), "<Session>k__BackingField");
            ResetStatic(typeof(SaveFile), "<Current>k__BackingField");
            ResetStatic(typeof(VoiceOverPlayer), "<IsPlaying>k__BackingField", "currentlyPlayingId");
            foreach (var field in new[] { "currentOptions", "optionChangedListeners" })
                ((IDictionary)typeof(RuntimeOptions).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }

        /// <summary>Boots through the host's scenes until the main menu is active.</summary>
        protected static void BootToMenu()
        {
            GameScenes.Register();
            GameScenes.Start();
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameScenes.MainMenu, 5));
            EngineLoop.RunFor(0.5f);
        }

        /// <summary>
        /// Boots to the menu, then loads the level at that index (without a loading room by
        /// default) with the extra objects the test builds into it; returns the spawned player.
        /// </summary>
        protected static FirstPersonController LoadLevel(Action content = null, int index = 1)
        {
            BootToMenu();
            string key = GameScenes.Levels[index];
            SceneCatalog.Register(key, _ =>
            {
                GameScenes.BuildLevel();
                content?.Invoke();
            });
            LevelManager.LoadLevel(index);
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == key
                && Object.FindObjectOfType<FirstPersonController>(), 10));
            EngineLoop.RunFor(0.5f);
            return Object.FindObjectOfType<FirstPersonController>();
        }

        private static void ResetStatic(Type type, params string[] fields)
        {
            foreach (var field in fields)
            {
                var info = type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                info.SetValue(null, info.FieldType.IsValueType ? Activator.CreateInstance(info.FieldType) : null);
            }
        }

        public void Dispose()
        {
            Restart();
        }
    }
}
