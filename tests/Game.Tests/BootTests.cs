/*
 * Boots the game in the engine host and follows it to a playable level, and checks that the scene
 * loader takes one load at a time. A click on the menu's play button leads to the loading room,
 * with the game UI loaded beside it. Only after the player walks forward does the first level
 * replace the room, with a single player at the level spawn. The second test starts the scene
 * sequence and steps one frame so that a load is under way before it asks for another.
 */
using Host;
using Prinetix.Swaperoo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BootTests : EngineTest
    {
        [Fact]
        public void BootReachesTheSavedLevelThroughTheLoadingRoom()
        {
            BootToMenu();
            var play = Object.FindObjectOfType<TestLevelLoader>().GetComponentInChildren<Button>();
            // Sends a pointer click through the event system to the button's object, as a mouse
            // click would.
            ExecuteEvents.Execute(play.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<FirstPersonController>(), 10));
            Assert.Equal(GameScenes.LoadingRoom, SceneManager.GetActiveScene().name);
            Assert.True(SceneManager.GetSceneByName(GameScenes.GameUi).isLoaded);
            // The level waits behind the loading room until the player walks into its portal.
            EngineLoop.RunFor(1);
            Assert.False(SceneManager.GetSceneByName(GameScenes.Levels[0]).isLoaded);

            // Press, unlike a tap, holds the key down, so the player keeps walking until the
            // loading room is gone.
            InputDriver.Press("<Keyboard>/w");
            Assert.True(EngineLoop.RunUntil(() => !SceneManager.GetSceneByName(GameScenes.LoadingRoom).IsValid(), 15));

            Assert.Equal(GameScenes.Levels[0], SceneManager.GetActiveScene().name);
            var player = Assert.Single(Object.FindObjectsOfType<FirstPersonController>());
            Assert.Equal(GameScenes.Levels[0], player.gameObject.scene.name);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn, player.transform.position) < 0.01f);
            Assert.Equal(0, Object.FindObjectOfType<LevelEndPortal>().GetField("levelIndex"));
        }

        [Fact]
        public void ASecondRequestDuringALoadIsRefused()
        {
            GameScenes.Register();
            GameScenes.Start();
            // One step lets the start begin its first load, so CurrentLoadRequest is the load in
            // progress when the second request comes.
            EngineLoop.Step();
            var current = SceneLoader.CurrentLoadRequest;

            Assert.False(SceneLoader.LoadScene(new SingleSceneLoadRequest(GameScenes.Levels[1])));
            Assert.Same(current, SceneLoader.CurrentLoadRequest);
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameScenes.MainMenu, 5));
        }
    }
}
