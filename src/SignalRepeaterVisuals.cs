/*
 * Shows the repeater's remaining delay as text with one decimal, refreshed every frame.
 */
using TMPro;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SignalRepeaterVisuals : MonoBehaviour
    {
        [SerializeField] private SignalRepeater repeater;
        [SerializeField] private TMP_Text text;

        private void Update()
        {
            // With the F1 format, a value of 1.34 shows as "1.3". The current culture picks the
            // decimal separator.
            var timerText = string.Format("{0:F1}", repeater.Timer);

            text.SetText(timerText);
        }
    }
}
