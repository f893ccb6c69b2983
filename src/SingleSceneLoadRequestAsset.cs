/*
 * Turns an inspector-assigned scene reference into a SingleSceneLoadRequest and hands it to
 * SceneLoader.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Prinetix.Swaperoo
{
    public class SingleSceneLoadRequestAsset : LoadRequestAsset
    {
        [SerializeField] private AssetReference scene;
        [SerializeField] private TransitionIdentifier transitionOverride;

        public override void Load()
        {
            var request = new SingleSceneLoadRequest(scene.RuntimeKey);

            // Without an override the identifier stays null, and TransitionManager looks null up
            // like any other identifier before falling back to its default.
            if (transitionOverride)
                request.TransitionIdentifier = transitionOverride;

            // The result is ignored, so a call made while another load is running is dropped.
            SceneLoader.LoadScene(request);
        }
    }
}
