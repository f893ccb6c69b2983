/*
 * Holds swap tuning as a ScriptableObject asset: easing curves and particle effects for a prepare
 * phase and a finalize phase, a swap color, and three timing values.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class ObjectSwapSettings : ScriptableObject
    {
        public AnimationCurve CurvePrepareSwap;
        public AnimationCurve CurveFinalizeSwap;
        public ParticleSystem[] PrepareVFX;
        public ParticleSystem[] FinalizeVFX;
        public Color SwapColor;
        public float SelectDelay = 0.1f;
        public float Duration = 0.15f;
        public float CancelDuration = 0.05f;
    }
}
