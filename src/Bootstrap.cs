/*
 * Startup component that logs whether this is a development build, raises the log filter to
 * warnings and loads the initial scene through the scene loader by its addressable key.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Prinetix.Swaperoo
{
    public class Bootstrap : MonoBehaviour
    {
        [SerializeField] private AssetReference initialScene;
        
        private void Start()
        {
            Debug.Log($"Bootstrap is alive. Development build: {Debug.isDebugBuild}.");
            // Set after the greeting so that one Log-level message still appears; from here on
            // Log-level messages are dropped.
            Debug.unityLogger.filterLogType = LogType.Warning;
            SceneLoader.LoadScene(new SingleSceneLoadRequest(initialScene.RuntimeKey));
        }
    }
}
