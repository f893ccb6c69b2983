/*
 * Each frame casts a ray from the first-person camera, highlights the interactable object under
 * it, and clears the highlight on the object aimed at before. When pick-up input is pressed, it
 * calls OnInteract on an interaction handler on the hit collider, if that handler allows
 * interaction, and then raises Interacted. Initialize must supply the camera before the first
 * Update, and disabling the component clears any highlight.
 */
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
        private IInteractableObject aimedInteractable;

        public event Action Interacted;

        public void Initialize(FirstPersonCamera firstPersonCamera)
        {
            this.firstPersonCamera = firstPersonCamera;
        }

        private void OnDisable()
        {
            ShowIndicator(null);
        }

        private void Update()
        {
            // Trigger colliders are included, so trigger-only objects on the interaction layers
            // can be aimed at.
            bool hit = Physics.Raycast(firstPersonCamera.GetRay(), out RaycastHit hitInfo, interactionDistance, interactionLayers.Mask,
                QueryTriggerInteraction.Collide);
            // Runs every frame, even when nothing is hit (null is passed), so the previous object
            // loses its highlight as soon as the ray leaves it.
            ShowIndicator(hit && hitInfo.collider.TryGetComponent(out IInteractableObject aimed) ? aimed : null);

            if (!PlayerInput.PickUp || !hit)
            {
                return;
            }

            // The collider is queried again for a separate interface: IInteractableObject only
            // controls the highlight, while IPlayerInteractionHandler is what actually gets used.
            if (hitInfo.collider.TryGetComponent(out IPlayerInteractionHandler interactable) && interactable.CanBeInteractedWith)
            {
                interactable.OnInteract();
                Interacted?.Invoke();
            }
        }

        /// <summary>
        /// The object aimed at shows whether it can be interacted with; the one aimed at before
        /// hides its indicator, unless it was destroyed.
        /// </summary>
        private void ShowIndicator(IInteractableObject aimed)
        {
            if (aimedInteractable != aimed)
            {
                // Casting to UnityEngine.Object uses Unity's overloaded null check, which treats
                // destroyed objects as null even though a plain interface reference would still
                // look non-null.
                if (aimedInteractable as UnityEngine.Object != null)
                {
                    aimedInteractable.UpdateInteractableIndicator(false);
                }

                aimedInteractable = aimed;
            }

            aimed?.UpdateInteractableIndicator(aimed.CanBeInteractedWith);
        }
    }
}
