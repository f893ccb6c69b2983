/*
 * Drives a DOTween sequence of animations from a boolean signal: true plays it forward and false
 * plays it backwards, each at its own time scale. The sequence is assembled from the serialized
 * elements by appending or inserting each element's tween, and it is kept alive so that it can
 * reverse. A signal that arrives during playback starts a turn, which eases the time scale to
 * zero, flips the direction and eases back up. Start and stop of the whole sequence are passed to
 * every ISignalResponseAnimationListener on this object and its children, inactive ones included.
 */
using System;
using System.Collections.Generic;
using AK.Wwise;
using DG.Tweening;
using UnityEngine;

namespace Prinetix.Swaperoo.SignalResponse
{
    public class AnimationSequence : MonoBehaviour, ISignalResponse
    {
        /// <summary>
        /// One step of the sequence; for Append, Interval is a gap before the tween, and for Join
        /// it is an offset added to the running join position.
        /// </summary>
        [Serializable]
        public class SequenceElement
        {
            public enum SequenceMode
            {
                Append,
                Join
            }

            public SignalResponseAnimation Animation;
            public SequenceMode Mode;
            public float Interval;
        }

        [SerializeField] private Ease ease = Ease.Linear;
        /// <summary>
        /// Used as the sequence time scale while playing forward; backward playback has its own,
        /// and turns ease between the two.
        /// </summary>
        [SerializeField] private float forwardAnimationSpeed = 1f;
        [SerializeField] private float backwardAnimationSpeed = 1f;
        [SerializeField] private float turnPauseTime = 0f;
        /// <summary>
        /// Total turn length, split evenly between slowing to zero and speeding back up.
        /// </summary>
        [SerializeField] private float turnTime = 1f;
        [SerializeField] private Event forwardSoundEvent;
        [SerializeField] private Event backwardSoundEvent;
        [SerializeField] private List<SequenceElement> elements;

        private Sequence animationSequence;
        /// <summary>
        /// A separate tween that animates the time scale of animationSequence during a direction
        /// change.
        /// </summary>
        private Sequence turnSequence;

        private void OnDisable()
        {
            // Kill(false) leaves the animated targets where they stopped rather than jumping them
            // to the end.
            animationSequence?.Kill(false);
        }

        public void OnSignalResponseChanged(bool signal)
        {
            // The sequence is built lazily on the first signal, so element tweens are created only
            // then; a sequence killed by OnDisable is rebuilt from reset elements.
            if (animationSequence == null)
            {
                BuildSequence();
            }
            else if (!animationSequence.IsActive())
            {
                RebuildSequence();
            }

            // A signal during playback reverses direction smoothly; otherwise playback starts in
            // the requested direction.
            if (animationSequence.IsPlaying())
            {
                AnimateTurn(signal);
            }
            else
            {
                PlaySequence(signal, true);
            }
        }

        private void PlaySequence(bool signal, bool setTimeScale)
        {
            if (signal)
            {
                if (setTimeScale)
                    animationSequence.timeScale = forwardAnimationSpeed;

                // When the sequence is already at its end, forward play has nothing left to run,
                // so stop listeners are told here instead of through OnComplete.
                if (Mathf.Approximately(animationSequence.ElapsedPercentage(), 1f))
                {
                    InformAnimationStopListeners();
                }

                animationSequence.PlayForward();
                forwardSoundEvent.Post(gameObject);
            }
            else
            {
                if (setTimeScale)
                    animationSequence.timeScale = backwardAnimationSpeed;

                // This is the same case at the start when playing backwards, where OnRewind would
                // not follow.
                if (Mathf.Approximately(animationSequence.ElapsedPercentage(), 0f))
                {
                    InformAnimationStopListeners();
                }

                animationSequence.PlayBackwards();
                backwardSoundEvent.Post(gameObject);
            }
        }

        private void AnimateTurn(bool signal)
        {
            turnSequence.Stop();

            var targetTimeScale = signal ? forwardAnimationSpeed : backwardAnimationSpeed;

            turnSequence = DOTween.Sequence();
            // Example: a turnTime of 1 gives 0.5 s of slowing to zero, an optional pause, the
            // direction flip, and then 0.5 s back up to the new direction's speed.
            turnSequence.Append(animationSequence.DOTimeScale(0, turnTime / 2f));
            // This is checked when the turn is built, so the pause is skipped if an earlier turn
            // had already brought the scale to 0.
            if (animationSequence.timeScale != 0)
                turnSequence.AppendInterval(turnPauseTime);
            // Passing false keeps the scale at zero, so the next tween ramps it up instead of
            // letting it jump.
            turnSequence.AppendCallback(() => PlaySequence(signal, false));
            turnSequence.Append(animationSequence.DOTimeScale(targetTimeScale, turnTime / 2f));
        }

        private void BuildSequence()
        {
            animationSequence.Stop();
            animationSequence = DOTween.Sequence();
            // Auto-kill is off so the finished sequence stays reusable for backward play and later
            // signals; it is paused so it waits for PlaySequence.
            animationSequence.SetAutoKill(false);
            animationSequence.SetEase(ease);
            animationSequence.Pause();
            animationSequence.OnPlay(InformAnimationStartListeners);
            animationSequence.OnComplete(InformAnimationStopListeners);
            // OnRewind fires when backward play reaches the start, which ends the animation in
            // that direction.
            animationSequence.OnRewind(InformAnimationStopListeners);

            // totalDuration tracks the end of everything placed so far; joinPosition is where Join
            // elements are inserted.
            var totalDuration = 0f;
            float joinPosition = 0;
            foreach (var element in elements)
            {
                switch (element.Mode)
                {
                    case SequenceElement.SequenceMode.Append:
                        // Example: A (Append, Interval 0.5, Duration 1) then B (Join, Interval
                        // 0.2, Duration 2): A ends at 1.5, B is inserted at 1.7, and totalDuration
                        // becomes 3.7.
                        AppendElement(element, ref totalDuration, out joinPosition);
                        break;
                    case SequenceElement.SequenceMode.Join:
                        JoinElement(element, ref totalDuration, ref joinPosition);
                        break;
                    default:
                        // Thrown for a Mode value outside the enum.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void InformAnimationStartListeners()
        {
            // The listeners are looked up on every call, so ones added later are included; the
            // true argument also includes inactive children.
            var listeners = GetComponentsInChildren<ISignalResponseAnimationListener>(true);

            foreach (var listener in listeners)
            {
                listener.OnStartAnimation();
            }
        }

        private void InformAnimationStopListeners()
        {
            var listeners = GetComponentsInChildren<ISignalResponseAnimationListener>(true);

            foreach (var listener in listeners)
            {
                listener.OnStopAnimation();
            }
        }

        private void AppendElement(SequenceElement element, ref float totalDuration, out float joinPosition)
        {
            var animationTween = element.Animation.BuildTween();

            if (element.Interval > 0f)
            {
                animationSequence.AppendInterval(element.Interval);
            }

            animationSequence.Append(animationTween);

            totalDuration += element.Animation.Duration + element.Interval;
            // Join elements after this one are placed relative to its end, not its start.
            joinPosition = totalDuration;
        }

        private void JoinElement(SequenceElement element, ref float totalDuration, ref float joinPosition)
        {
            var animationTween = element.Animation.BuildTween();
            // Consecutive Join elements add up their intervals, so each starts after the one
            // before; a leading Join, with joinPosition still 0, starts at its own interval.
            joinPosition += element.Interval;

            animationSequence.Insert(joinPosition, animationTween);

            // Max keeps the end from shrinking when a joined tween finishes before earlier content
            // does.
            totalDuration = Mathf.Max(joinPosition + element.Animation.Duration, totalDuration);
        }

        private void RebuildSequence()
        {
            foreach (var sequenceElement in elements)
            {
                sequenceElement.Animation.ResetAnimation();
            }

            BuildSequence();
        }
    }
}
