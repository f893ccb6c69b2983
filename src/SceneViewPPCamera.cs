/*
 * Destroys its own GameObject as soon as Awake runs in play unless the flag is cleared; Awake does
 * not run in edit mode, so there the camera stays.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    [RequireComponent(typeof(Camera))]
    public class SceneViewPPCamera : MonoBehaviour
    {
        [SerializeField] private bool destroyOnAwake = true;
        
        private void Awake()
        {
            if (destroyOnAwake)
            {
                Destroy(gameObject);
            }
        }
    }
}
