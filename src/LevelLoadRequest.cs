/*
 * Loads a level as additive Addressables scenes: the GameUI scene if it is not already loaded,
 * optionally a loading room, then the level scene itself. Without a loading room, the level
 * activates at once and Load announces completion itself. With one, the level stays inactive,
 * LevelReady is raised, and Complete must be called later to run the transition, activate the
 * level, drop the loading room and announce completion. The handles stored here belong only to
 * scenes this request loaded, and Unload releases them.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace Prinetix.Swaperoo
{
    public class LevelLoadRequest : ILoadRequest
    {
        /// <summary>
        /// Static, so listeners hear every request; with a loading room it fires once for that room
        /// and again for the level.
        /// </summary>
        public static event Action<Scene, LevelLoadRequest> SceneLoaded;
        public static event Action<LevelLoadRequest> LevelReady;
        /// <summary>
        /// Raised after the level scene is active and SceneLoaded has fired for it.
        /// </summary>
        public event Action LoadingCompleted;

        private const string GameUiSceneName = "GameUI";
        private const string LoadingRoomSceneName = "LoadingRoom";

        private readonly object levelSceneKey;
        private readonly bool loadLoadingRoom;
        private TransitionIdentifier transitionIdentifier;
        
        private AsyncOperationHandle<SceneInstance> sceneHandle;
        private AsyncOperationHandle<SceneInstance> gameUiHandle;
        private AsyncOperationHandle<SceneInstance> loadingRoomHandle;

        public object ActiveSceneKey => levelSceneKey;
        public TransitionIdentifier TransitionIdentifier => transitionIdentifier;

        public LevelLoadRequest(object levelSceneKey, bool loadLoadingRoom)
        {
            this.levelSceneKey = levelSceneKey;
            this.loadLoadingRoom = loadLoadingRoom;
        }

        public LevelLoadRequest(LevelData levelData)
        {
            this.levelSceneKey = levelData.Key;
            this.loadLoadingRoom = levelData.LoadLoadingRoom;
        }

        public IEnumerator Load()
        {
            // A scene found by name is valid only while it is loaded, so GameUI is loaded, and its
            // handle kept, only when absent.
            if (!SceneManager.GetSceneByName(GameUiSceneName).IsValid())
            {
                gameUiHandle = Addressables.LoadSceneAsync(GameUiSceneName, LoadSceneMode.Additive, activateOnLoad: true, priority: 100);
                yield return gameUiHandle;
                
                yield return new WaitForEndOfFrame();
            }
            
            if (loadLoadingRoom)
            {
                if (!SceneManager.GetSceneByName(LoadingRoomSceneName).IsValid())
                {
                    loadingRoomHandle = Addressables.LoadSceneAsync(LoadingRoomSceneName, LoadSceneMode.Additive, activateOnLoad: true, priority: 100);
                    yield return loadingRoomHandle;
                    // The loading room becomes the active scene, so objects created without a
                    // scene go into it, and SceneLoaded lets listeners such as the level manager
                    // set it up.
                    var loadingRoomScene = loadingRoomHandle.Result.Scene;
                    SceneManager.SetActiveScene(loadingRoomScene);
                    SceneLoaded?.Invoke(loadingRoomScene, this);
                }
            }
            
            // A null key stops after GameUI and the loading room; Complete also returns early in
            // this case.
            if (levelSceneKey == null)
            {
                Debug.LogWarning("[LevelLoadRequest] Level scene key is null. No level will be loaded.");
                yield break;
            }
            
            yield return new WaitForEndOfFrame();
            // With a loading room the level loads but stays inactive until CompleteRoutine
            // activates it.
            sceneHandle = Addressables.LoadSceneAsync(levelSceneKey, LoadSceneMode.Additive, activateOnLoad: !loadLoadingRoom, priority: 100);
            yield return sceneHandle;

            // Only the loading-room path defers activation, so only it hands off through
            // LevelReady and leaves completion to Complete.
            if (loadLoadingRoom)
            {
                LevelReady?.Invoke(this);
            }
            else
            {
                // Without a loading room the level is already active, so it becomes the active
                // scene and completion is announced here.
                SceneManager.SetActiveScene(sceneHandle.Result.Scene);
                SceneLoaded?.Invoke(sceneHandle.Result.Scene, this);
                LoadingCompleted?.Invoke();
            }

            yield return null;
        }

        public IEnumerator Unload()
        {
            // A level still held inactive is activated first, then unloaded through its handle
            // like an active one.
            if (sceneHandle.IsValid() && !sceneHandle.Result.Scene.isLoaded)
            {
                var op = sceneHandle.Result.ActivateAsync();
                while (!op.isDone) yield return null;
            }

            // Scenes unload in reverse of load order: level, loading room, then GameUI; handles
            // never set are not valid and are skipped.
            if (sceneHandle.IsValid())
                yield return Addressables.UnloadSceneAsync(sceneHandle, autoReleaseHandle: true);
            
            if (loadingRoomHandle.IsValid())
                yield return Addressables.UnloadSceneAsync(loadingRoomHandle, autoReleaseHandle: true);
            
            if (gameUiHandle.IsValid())
                yield return Addressables.UnloadSceneAsync(gameUiHandle, autoReleaseHandle: true);

            yield return null;
        }

        public void Complete()
        {
            // A request with no level has loaded nothing to complete.
            if (levelSceneKey == null) return;
            // CoroutineRunner hosts the routine because this class is not a MonoBehaviour and
            // cannot start a coroutine itself.
            CoroutineRunner.StartRoutine(CompleteRoutine());
        }

        private IEnumerator CompleteRoutine()
        {
            // Any transition already running is stopped before this one animates in.
            TransitionManager.StopRunningTransition();
            var transition = TransitionManager.GetTransitionFromIdentifier(TransitionIdentifier);
            if (transition)
            {
                yield return transition.AnimateIn();
            }
            
            // The level is activated only after the transition's in-animation has finished.
            var op = sceneHandle.Result.ActivateAsync();
            while (!op.isDone) yield return null;

            SceneManager.SetActiveScene(sceneHandle.Result.Scene);
            // A loading room that was already there before this request has no handle here and is
            // unloaded by its name.
            if (loadingRoomHandle.IsValid())
                Addressables.UnloadSceneAsync(loadingRoomHandle, autoReleaseHandle: true);
            else
                SceneManager.UnloadSceneAsync(LoadingRoomSceneName);
            
            // Waits one frame after starting the loading room unload before announcing the level.
            yield return null;

            SceneLoaded?.Invoke(sceneHandle.Result.Scene, this);
            LoadingCompleted?.Invoke();
            
            // The out-animation plays only after listeners have set up the level.
            if (transition)
            {
                yield return transition.AnimateOut();
            }
        }
    }
}
