/*
 * Each frame turns this object so its forward axis points from the camera toward its parent, or
 * toward the world origin when it has no parent. With pushToCamera it also places the object
 * distance units from the parent toward the camera.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class Billboard : MonoBehaviour
    {
        [SerializeField] private float distance = 1f;
        [SerializeField] private bool pushToCamera;
        
        private void Update()
        {
            var toCameraPosition = MainCamera.Position;
            
            var parentPosition = transform.parent == null ? Vector3.zero : transform.parent.position;
            
            var dir = toCameraPosition - parentPosition;
            
            transform.forward = dir * -1f;

            if (pushToCamera)
            {
                transform.position = transform.parent.position + dir.normalized * distance;
            }
        }
    }
}
