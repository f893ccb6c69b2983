using DG.Tweening;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Responds to signals by playing an animation or the animation in reverse.
    /// </summary>
    public abstract class SignalResponseAnimation : MonoBehaviour, ISignalResponse
    {
        [SerializeField] private float forwardAnimationSpeed = 1f;
        [SerializeField] private float backwardAnimationSpeed = 1f;

        [SerializeField] private float turnTime = 1f;
        [SerializeField] private float turnPauseTime = 0f;

        [SerializeField] private AK.Wwise.Event forwardSoundEvent;
        [SerializeField] private AK.Wwise.Event backwardSoundEvent;

        /// <summary>
        /// The tween is built lazily on the first signal and then reused, playing forwards or
        /// backwards.
        /// </summary>
        protected Tween AnimationTween;

        private Sequence turnSequence;

        public abstract float Duration { get; }

        /// <summary>
        /// Builds the signal response tween.
        /// </summary>
        public abstract Tween BuildTween();

        /// <summary>
        /// Resets the animation to the default starting values.
        /// </summary>
        public abstract void ResetAnimation();

        private void OnDisable()
        {
            // The killed tween is built anew on the next signal.
            AnimationTween.Kill();
        }

        public void OnSignalResponseChanged(bool signal)
        {
            if (!AnimationTween.IsActive())
            {
                AnimationTween = BuildTween();
                // Auto-kill is turned off so the tween survives reaching either end and can be
                // replayed in both directions.
                AnimationTween.SetAutoKill(false);
                AnimationTween.Pause();

                // This is used to ensure that animation events are fired when the frog interacts with the level while the frog is in the sentry
                AnimationTween.OnPlay(InformAnimationStartListeners);
                // Both completion and rewind mean the motion has stopped, whichever direction it
                // ran.
                AnimationTween.OnComplete(InformAnimationStopListeners);
                AnimationTween.OnRewind(InformAnimationStopListeners);
            }

            // A signal that arrives mid-play eases into the reversal instead of flipping direction
            // at once.
            if (AnimationTween.IsPlaying())
            {
                AnimateTurn(signal);
            }
            else
            {
                PlayAnimation(signal, true);
            }
        }

        private void PlayAnimation(bool signal, bool setTimeScale)
        {
            if (signal)
            {
                if (setTimeScale)
                {
                    AnimationTween.timeScale = forwardAnimationSpeed;
                }
                AnimationTween.PlayForward();
                forwardSoundEvent.Post(gameObject);
            }
            else
            {
                if (setTimeScale)
                {
                    AnimationTween.timeScale = backwardAnimationSpeed;
                }
                AnimationTween.PlayBackwards();
                backwardSoundEvent.Post(gameObject);
            }
        }

        private void AnimateTurn(bool signal)
        {
            // Kill current turn sequence
            turnSequence.Stop(false);

            // Store turn-end timeScale
            var turnEndTimeScale = signal ? forwardAnimationSpeed : backwardAnimationSpeed;

            // Create new turn sequence
            turnSequence = DOTween.Sequence();
            // The current speed eases down to zero over the first half of turnTime.
            turnSequence.Append(AnimationTween.DOTimeScale(0f, turnTime / 2));

            // This reads timeScale while the sequence is being built, before the slowdown runs, so
            // the pause is skipped only when the tween is already at zero.
            if (AnimationTween.timeScale != 0)
            {
                turnSequence.AppendInterval(turnPauseTime);
            }

            // Direction flips at zero speed and the time scale is left alone, so the following
            // ease-up sets it.
            turnSequence.AppendCallback(() => PlayAnimation(signal, false));
            turnSequence.Append(AnimationTween.DOTimeScale(turnEndTimeScale, turnTime / 2));
        }

        private void InformAnimationStartListeners()
        {
            // The search includes inactive children, so listeners on disabled objects are notified
            // as well.
            ISignalResponseAnimationListener[] listeners = GetComponentsInChildren<ISignalResponseAnimationListener>(true);

            foreach (ISignalResponseAnimationListener listener in listeners)
            {
                listener.OnStartAnimation();
            }
        } 
        
        private void InformAnimationStopListeners()
        {
            ISignalResponseAnimationListener[] listeners = GetComponentsInChildren<ISignalResponseAnimationListener>(true);

            foreach (ISignalResponseAnimationListener listener in listeners)
            {
                listener.OnStopAnimation();
            }
        }
    }
}
