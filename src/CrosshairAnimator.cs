/*
 * Colors the crosshair while it is shown: each frame the image is reset to white, then turned to
 * the hover color when a ray from the raycast source hits a Swapable. Visibility follows the
 * SwapInput enable and disable events wired up in Initialize, and OnDestroy unsubscribes from that
 * same instance.
 */
using TNRD;
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo
{
    public class CrosshairAnimator : MonoBehaviour
    {
        [SerializeField] private SerializableInterface<IRaycastSource> raycastSource;
        [SerializeField] private Image crosshairImage;
        [SerializeField] private Color swapableHoverColor;
        [SerializeField] private LayerMaskAsset interactionLayers;

        private SwapInput swapInput;

        public void Initialize(SwapInput swapInput)
        {
            this.swapInput = swapInput;
            crosshairImage.enabled = swapInput.enabled;

            swapInput.Enabled += EnableCrosshair;
            swapInput.Disabled += DisableCrosshair;
        }

        private void OnDestroy()
        {
            swapInput.Enabled -= EnableCrosshair;
            swapInput.Disabled -= DisableCrosshair;
        }

        private void EnableCrosshair() => crosshairImage.enabled = true;
        private void DisableCrosshair() => crosshairImage.enabled = false;

        private void Update()
        {
            if (!crosshairImage.enabled)
                return;

            // Reset color to default
            crosshairImage.color = Color.white;

            // Change image color to represent swapable objects
            if (Physics.Raycast(raycastSource.Value.GetRay(), out var hit, float.MaxValue, interactionLayers.Mask, QueryTriggerInteraction.Ignore) 
                && hit.collider.TryGetComponent<Swapable>(out _))
            {
                // TryGetComponent checks only the hit collider's own GameObject, so a Swapable on
                // a parent does not count, and the ray ignores trigger colliders.
                crosshairImage.color = swapableHoverColor;
            }
        }
    }
}
