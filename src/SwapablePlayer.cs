/*
 * Makes the player a swappable that travels to the target over time instead of teleporting.
 * Preparation turns off gameplay input, character movement and the player colliders before the
 * base preparation runs, and execution moves the rigidbody along a curve at fixed updates.
 * Finalization turns them back on, as does a cancel once any running move has ended.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SwapablePlayer : Swapable
    {
        #region Settings

        [SerializeField] private FirstPersonController firstPersonController;
        /// <summary>
        /// The distance is divided by this to get the move time, e.g. 25 units at 10 gives 2.5
        /// seconds; the minimum keeps the inspector value away from zero.
        /// </summary>
        [SerializeField, Tooltip("Unity units in seconds"), Min(0.1f)] float playerSwapSpeed = 10;
        [SerializeField] private Collider[] playerColliders;
        [SerializeField] private AnimationCurve curve;

        #endregion

        #region Variables

        public System.Action<float> OnMoveAnimationUpdated;
        Coroutine movingRoutine;

        #endregion

        public override IEnumerator PrepareSwap()
        {
            // Runs before the base captures the rigidbody state, so that capture happens with
            // input, movement and colliders already off.
            PreparePlayer();
            yield return base.PrepareSwap();
        }

        public override IEnumerator ExecuteSwap(Vector3 targetPosition)
        {
            var currentPosition = GetObjectPosition();
            var moveDuration = Vector3.Distance(currentPosition, targetPosition) / playerSwapSpeed;
            movingRoutine = StartCoroutine(MoveToTarget(targetPosition, moveDuration));
            yield return movingRoutine;
        }

        public override IEnumerator FinalizeSwap(Vector3 targetPositionAdaptation)
        {
            yield return base.FinalizeSwap(targetPositionAdaptation);
            FinalizePlayer();
        }

        public override void CancelSwap()
        {
            base.CancelSwap();
            StartCoroutine(CancelSwapRoutine());
        }

        #region Helpers

        private void PreparePlayer()
        {
            PlayerInput.SetGameplayInputMap(false);
            firstPersonController.UpdateCharacterMovement = false;
            UpdateCollider(false);
        }

        private void FinalizePlayer()
        {
            PlayerInput.SetGameplayInputMap(true);
            firstPersonController.UpdateCharacterMovement = true;
            UpdateCollider(true);
        }

        #endregion

        #region Movement
        private IEnumerator MoveToTarget(Vector3 targetPosition, float duration)
        {
            var startPosition = GetObjectPosition();
            var elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                // Steps in fixed updates so the position changes in step with physics.
                yield return new WaitForFixedUpdate();
                elapsedTime += Time.fixedDeltaTime;
                // Progress can pass 1 on the last step, and a zero distance skips the loop; either
                // way the assignment after the loop snaps exactly to the target. The callback gets
                // linear progress, while the position follows the curve.
                var progress = elapsedTime / duration;
                var moveProgress = curve.Evaluate(progress);
                var position = Vector3.Lerp(startPosition, targetPosition, moveProgress);
                SetObjectPosition(position);
                OnMoveAnimationUpdated?.Invoke(progress);
            }
            SetObjectPosition(targetPosition);
            movingRoutine = null;
        }

        private IEnumerator CancelSwapRoutine()
        {
            // Waits for a move still in progress to finish before restoring control; with no move
            // running it waits one frame.
            yield return movingRoutine;
            FinalizePlayer();
        }
        #endregion

        #region Physics
        private void UpdateCollider(bool enabled)
        {
            foreach (Collider collider in playerColliders)
            {
                collider.enabled = enabled;
            }
        }
        #endregion
    }
}
