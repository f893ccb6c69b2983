/*
 * Drives a highlight mesh shown while a swappable is selected. Select enables the renderer, fades
 * _FadeAlpha to 1 after selectDelay and passes the hit point to the shader. Deselect has two
 * paths. A system-triggered one fades _Alpha to 0, then clears _FadeAlpha and hides the renderer.
 * Otherwise _FadeAlpha fades to 0 after deselectDelay and the renderer is hidden. Only one tween
 * is live at a time: every call first stops the previous one and restores _Alpha to 1.
 */
using DG.Tweening;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SelectListenerVFX : MonoBehaviour, ISwapableSelectListener, ISwapableDeselectListener
    {
        private static readonly int HitPositionID = Shader.PropertyToID("_HitPosition");
        private static readonly int AlphaID = Shader.PropertyToID("_Alpha");
        private static readonly int FadeAlphaID = Shader.PropertyToID("_FadeAlpha");
        
        [SerializeField] private float selectDelay;
        [SerializeField] private float deselectDelay;
        [SerializeField] private float fadeDuration = 0.03f;
        [SerializeField] private float swapFadeDuration = 0.05f;
        [SerializeField] private MeshRenderer selectableDisplay;

        private Tween tween;
        /// <summary>
        /// Renderer.material returns the same per-renderer instance on every access, so all tweens
        /// here act on one material.
        /// </summary>
        private Material material => selectableDisplay.material;

        private void Start()
        {
            // The display starts hidden and only select turns it on.
            selectableDisplay.enabled = false;
        }

        public void OnSwapableSelect(SwapableSelectionArgs args)
        {
            ResetTween();
            
            selectableDisplay.enabled = true;
            tween = material
                .DOFloat(1.0f, FadeAlphaID, fadeDuration)
                .SetDelay(selectDelay);
            
            SetHitPosition(args);
        }

        public void OnSwapableDeselect(SwapableSelectionArgs args)
        {
            ResetTween();

            // This path returns early, so it leaves the last hit position in the shader unchanged.
            if (args.TriggeredBySystem)
            {
                tween = material
                    .DOFloat(0.0f, AlphaID, swapFadeDuration)
                    .SetDelay(selectDelay)
                    .OnComplete(() =>
                    {
                        material.SetFloat(FadeAlphaID, 0.0f);
                        selectableDisplay.enabled = false;
                    });
                return;
            }
            else
            {
                tween = material
                    .DOFloat(0.0f, FadeAlphaID, fadeDuration)
                    .SetDelay(deselectDelay)
                    .OnComplete(() =>
                    {
                        selectableDisplay.enabled = false;
                    });
            }

            SetHitPosition(args);
        }

        private void SetHitPosition(SwapableSelectionArgs args)
        {
            if (args.Hit.HasValue)
            {
                selectableDisplay.material.SetVector(HitPositionID, args.Hit.Value.point);
            }
        }

        /// <summary>
        /// Restoring _Alpha to 1 undoes a system-triggered fade that was cut short, so a new
        /// selection is not left invisible.
        /// </summary>
        private void ResetTween()
        {
            material.SetFloat(AlphaID, 1.0f);
            tween.Stop();
        }

        private void OnDestroy()
        {
            tween.Stop();
        }
    }
}
