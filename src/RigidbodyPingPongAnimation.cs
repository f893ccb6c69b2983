/*
 * Drives a rigidbody between a start pose and an end pose that are given relative to this
 * transform. The poses are converted to world space both when the body is placed and when the
 * tween is built.
 */
using DG.Tweening;
using Prinetix.Swaperoo.SignalResponse;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class RigidbodyPingPongAnimation : PingPongAnimation
    {
             [SerializeField] private Rigidbody targetBody;

        /// <summary>
        /// On start, the body is snapped to the start pose. Without a body assigned, nothing
        /// happens.
        /// </summary>
        protected override void Start()
        {
            if (!targetBody)
            {
                return;
            }
            targetBody.position = transform.TransformPoint(startPosition);
            targetBody.rotation = transform.rotation * Quaternion.Euler(startRotation);
        }

        public override Tween BuildTween()
        {
            if (!targetBody)
            {
                Debug.LogError("Trying to build tween while target body is null!", this);
            }
            // TransformPoint converts the inherited local start and end positions to world space.
            // As a result, moving this object moves the whole path with it.
            var positionTween = targetBody.DOMove(transform.TransformPoint(endPosition), animationDuration)
                .From(transform.TransformPoint(startPosition)).SetEase(curve);
            
            // The local Euler rotations are composed onto this transform's rotation. The tween
            // then works on the resulting world Euler angles.
            var startWorldRotation = transform.rotation * Quaternion.Euler(startRotation);
            var endWorldRotation = transform.rotation * Quaternion.Euler(endRotation);
            var rotationTween = targetBody.DORotate(endWorldRotation.eulerAngles, animationDuration).From(startWorldRotation.eulerAngles)
                .SetEase(curve);
            
            var sequence = DOTween.Sequence();

            // Joining both tweens makes them start together, so position and rotation share one
            // duration and one curve.
            sequence.Join(positionTween);
            sequence.Join(rotationTween);

            // The sequence advances on the physics step, in line with the rigidbody being moved.
            sequence.SetUpdate(UpdateType.Fixed);

            return sequence;
        }
    }
}
