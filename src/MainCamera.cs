/*
 * Singleton giving static access to the main camera and its position, and managing the URP stack
 * of overlay cameras on that camera. The stack methods do nothing when the instance or its camera
 * is missing; Camera and Position perform no such check.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Prinetix.Swaperoo
{
    public class MainCamera : MonoSingleton<MainCamera>
    {
        public static Camera Camera => instance.cam;
        public static Vector3 Position => instance.cam.transform.position;
        
        [SerializeField] private Camera cam;

        public static void AddOverlayCamera(Camera camera)
        {
            if (!ValidateInstance()) return;
            // Appends to the end of the stack, so the new overlay renders after those already in
            // it; adding the same camera twice is not prevented.
            instance.cam.GetUniversalAdditionalCameraData().cameraStack.Add(camera);
        }

        public static void RemoveOverlayCamera(Camera camera)
        {
            if (!ValidateInstance()) return;
            instance.cam.GetUniversalAdditionalCameraData().cameraStack.Remove(camera);
        }

        public static void ClearOverlayCameras()
        {
            if (!ValidateInstance()) return;
            instance.cam.GetUniversalAdditionalCameraData().cameraStack.Clear();
        }

        private static bool ValidateInstance()
        {
            return instance != null && instance.cam != null;
        }
    }
}
