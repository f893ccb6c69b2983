/*
 * Runs one scene load at a time through a static entry point. A request is refused while another
 * is in progress; otherwise it becomes CurrentLoadRequest and the old one is kept as
 * previousLoadRequest. On the first request, before an instance exists, the save file is loaded or
 * created, Addressables is initialized and the "Persistent" scene is loaded additively before the
 * coroutine runs. The coroutine covers the screen with the request's transition, unloads the
 * previous request's scenes, loads the new ones and then uncovers the screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace Prinetix.Swaperoo
{
    public sealed class SceneLoader : MonoSingleton<SceneLoader>
    {
        private const string PersistentSceneName = "Persistent";

        public static ILoadRequest CurrentLoadRequest { get; private set; }

        private static ILoadRequest previousLoadRequest;
        private static bool isLoading;

        public static bool LoadScene(ILoadRequest request)
        {
            // A refused request is not queued, and the caller gets false.
            if (isLoading)
            {
                LogWarning($"Already loading a scene. Ignoring request: {request.ActiveSceneKey}");
                return false;
            }

            Log($"Received load request: {request.ActiveSceneKey}");

            isLoading = true;
            // The old request is saved before being overwritten so UnloadPreviousScenes can
            // release what it loaded.
            previousLoadRequest = CurrentLoadRequest;
            CurrentLoadRequest = request;

            if (instance == null)
            {
                Log("No instance set. Loading persistent scene.");

                SaveFile.LoadOrCreate();

                // True is returned at once, and the actual load continues in completion callbacks.
                Addressables.InitializeAsync().Completed += _ => LoadPersistentScene();

                return true;
            }

            instance.StartCoroutine(instance.LoadCurrentRequest());

            return true;
        }

        private static void LoadPersistentScene()
        {
            var handle = Addressables.LoadSceneAsync(PersistentSceneName, LoadSceneMode.Additive, priority: 100);

            // This callback dereferences instance, so instance must be set by the time the
            // persistent scene has finished loading.
            handle.Completed += _ => instance.StartCoroutine(instance.LoadCurrentRequest());
        }

        private IEnumerator LoadCurrentRequest()
        {
            Log("Loading asynchronously with request: " + CurrentLoadRequest.ActiveSceneKey);

            var transitionIdentifier = CurrentLoadRequest.TransitionIdentifier;
            var transition = TransitionManager.GetTransitionFromIdentifier(transitionIdentifier);

            // Every transition is stopped before the chosen one covers the screen.
            TransitionManager.StopRunningTransition();
            yield return transition.AnimateIn();

            yield return UnloadPreviousScenes();

            Log("Loading requested scenes.");

            yield return CurrentLoadRequest.Load();
            // The flag is cleared before the fade out, so a new request can be accepted while the
            // screen is still being uncovered.
            isLoading = false;

            yield return transition.AnimateOut();
        }

        private static IEnumerator UnloadPreviousScenes()
        {
            // The first load has nothing to unload.
            if (previousLoadRequest == null)
                yield break;

            Log("Unloading previous scenes.");

            yield return previousLoadRequest.Unload();
        }

        private static void Log(string message)
        {
            Debug.Log($"[SceneLoader] {message}", instance);
        }

        private static void LogWarning(string message)
        {
            Debug.LogWarning($"[SceneLoader] {message}", instance);
        }
    }
}
