/*
 * Loads one addressable scene additively, waits for it and makes it the active scene, while Unload
 * releases it through the stored handle. The handle stays default, and therefore invalid, until
 * Load runs, so calling Unload before any load does nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace Prinetix.Swaperoo
{
    public class SingleSceneLoadRequest : ILoadRequest
    {
        public object ActiveSceneKey => sceneKey;
        public TransitionIdentifier TransitionIdentifier { get; set; }

        private readonly object sceneKey;
        private AsyncOperationHandle<SceneInstance> handle;

        public SingleSceneLoadRequest(object sceneKey)
        {
            this.sceneKey = sceneKey;
        }

        public IEnumerator Load()
        {
            handle = Addressables.LoadSceneAsync(sceneKey, LoadSceneMode.Additive, priority: 100);

            // An AsyncOperationHandle can be yielded from a coroutine, which resumes once the load
            // finishes.
            yield return handle;

            SceneManager.SetActiveScene(handle.Result.Scene);
        }

        public IEnumerator Unload()
        {
            // Passing true also releases the handle once unloading completes.
            if (handle.IsValid())
                yield return Addressables.UnloadSceneAsync(handle, true);
        }
    }
}
