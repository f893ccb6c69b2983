/*
 * Changes the virtual camera's field of view while the player's swap move animation plays. Each
 * progress update sets the FOV to the value captured in Start plus the curve's value at that
 * progress.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Rendering;

namespace Prinetix.Swaperoo
{
    public class PlayerSwapCameraEffects : MonoBehaviour
    {
        [SerializeField] CinemachineVirtualCamera camera;

        [SerializeField] private AnimationCurve FOVOffset;

        private float defaultFOV;

        private SwapablePlayer swapablePlayer;

        private void Start()
        {
            defaultFOV = camera.m_Lens.FieldOfView;
            swapablePlayer = FindObjectOfType<SwapablePlayer>();
            if (swapablePlayer)
                swapablePlayer.OnMoveAnimationUpdated += UpdateFOVEffect;
        }
        private void UpdateFOVEffect(float progress)
        {
            // For example, a default of 60 with a curve value of 5 at progress 0.5 gives 65, and a
            // curve that ends at 0 restores 60.
            camera.m_Lens.FieldOfView = defaultFOV + FOVOffset.Evaluate(progress);
        }
        private void OnDestroy()
        {
            if (swapablePlayer)
                swapablePlayer.OnMoveAnimationUpdated -= UpdateFOVEffect;
        }
    }
}
