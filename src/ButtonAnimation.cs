/*
 * Plays a short press tween on a button transform and posts a sound each time the incoming signal
 * turns on; an off signal does nothing. The rest position is stored when the component is enabled.
 * Each press builds a fresh sequence that moves the button to the pressed pose and then back to
 * that stored rest position.
 */
using DG.Tweening;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class ButtonAnimation : MonoBehaviour, ISignalResponse
    {
        [SerializeField] private Transform buttonTransform;
        [SerializeField] private AK.Wwise.Event soundEvent;
        [SerializeField] private Vector3 buttonPressedOffset = new Vector3(0f, 0.05f, 0f);
        [SerializeField] private float duration = 0.1f;

        private Sequence sequence;
        private Vector3 buttonDefaultPosition;

        private void OnEnable()
        {
            // This is a world position. Moving the button after enabling shifts where every later
            // press returns to.
            buttonDefaultPosition = buttonTransform.position;
        }

        public void OnSignalResponseChanged(bool signal)
        {
            if (signal)
            {
                PlayButtonAnimation();
            }
        }

        private void PlayButtonAnimation()
        {
            sequence.Stop(true);

            sequence = DOTween.Sequence();
            // The tween targets buttonPressedOffset itself as the local position, rather than an
            // offset added to the current position. With duration 0.1, each half takes 0.05 s.
            var pressMove = buttonTransform.DOLocalMove(buttonPressedOffset, duration / 2f);
            // This tween is appended after the press, so the button returns only once the press
            // has finished.
            var returnMove = buttonTransform.DOMove(buttonDefaultPosition, duration / 2f);

            sequence.Append(pressMove);
            sequence.Append(returnMove);

            soundEvent.Post(gameObject);
        }
    }
}
