using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PlayerInteractionController : MonoBehaviour
    {
        [SerializeField]
        private LayerMaskAsset interactionLayers;

        [SerializeField]
        private float interactionDistance = 3f;

        private FirstPersonCamera firstPersonCamera;

        public event Action Interacted;

        public void Initialize(FirstPersonCamera firstPersonCamera)
        {
            this.firstPersonCamera = firstPersonCamera;
        }

        private void Update()
        {
            if (!PlayerInput.PickUp)
            {
                return;
            }

            // Includes trigger colliders, so trigger-only interactables can be hit within
            // interactionDistance.
            if (!Physics.Raycast(firstPersonCamera.GetRay(), out RaycastHit hitInfo, interactionDistance, interactionLayers.Mask,
                QueryTriggerInteraction.Collide))
            {
                return;
            }

            // Only the nearest hit collider is checked. Interacted fires only when that handler
            // accepts interaction.
            if (hitInfo.collider.TryGetComponent(out IPlayerInteractionHandler interactable) && interactable.CanBeInteractedWith)
            {
                interactable.OnInteract();
                Interacted?.Invoke();
            }
        }
    }
}
