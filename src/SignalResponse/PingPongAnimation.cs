/*
 * Moves and rotates a target transform in local space from a start pose to an end pose over one
 * duration, shaped by a curve. Start snaps the target to the start pose, the built tween runs
 * position and rotation together, and ResetAnimation puts the target back at the start pose.
 */
using DG.Tweening;
using UnityEngine;

namespace Prinetix.Swaperoo.SignalResponse
{
    public class PingPongAnimation : SignalResponseAnimation
    {
        [SerializeField]
        private Transform target;
        
        [SerializeField]
        protected Vector3 startPosition = Vector3.zero;
        [SerializeField]
        protected Vector3 startRotation = Vector3.zero;
    
        [SerializeField]
        protected Vector3 endPosition = new(1f, 0f, 0f);
        [SerializeField]
        protected Vector3 endRotation = Vector3.zero;
    
        [SerializeField]
        protected float animationDuration = 1f;
        
        [SerializeField]
        protected AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        /// <summary>
        /// This matches the built tween's length, because both of its parts use animationDuration.
        /// </summary>
        public override float Duration => animationDuration;

        protected virtual void Start()
        {
            if (!target)
            {
                return;
            }
            
            target.localPosition = startPosition;
            target.localRotation = Quaternion.Euler(startRotation);
        }

        public override Tween BuildTween()
        {
            if (!target)
            {
                Debug.LogError("Trying to build tween while target is null! " + gameObject.name, gameObject);
            }
            
            // From sets the start value explicitly, so each built tween begins at the start pose
            // wherever the target currently is.
            var positionTween = target.DOLocalMove(endPosition, animationDuration)
                .From(startPosition)
                .SetEase(curve);
            
            var rotationTween = target.DOLocalRotate(endRotation, animationDuration)
                .From(startRotation)
                .SetEase(curve);
    
            // Joining both tweens at time 0 runs them in parallel.
            var sequence = DOTween.Sequence();
            sequence.Join(positionTween);
            sequence.Join(rotationTween);
            
            return sequence;
        }

        public override void ResetAnimation()
        {
            AnimationTween.Stop(false);
            AnimationTween = null;
            // The start pose is local to the target's parent, as Start places it.
            target.localPosition = startPosition;
            target.localRotation = Quaternion.Euler(startRotation);
        }
    }
}
