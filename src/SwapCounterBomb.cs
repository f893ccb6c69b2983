/*
 * Bomb that counts down once per swap. The counter resets to startCounter on each enable. The
 * counter display is hidden while a swap is prepared and shown when it finishes. After the base
 * finalize and the VFX duration, the counter drops by one, listeners get the new value, and the
 * bomb detonates at zero or below.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SwapCounterBomb : Bomb
    {
        public Action<int> CounterChanged;
        public int Counter { get; private set; }

        [SerializeField]
        private BombAnimation bombAnimation;
        [SerializeField]
        private int startCounter;

        private void OnEnable()
        {
            Counter = startCounter;
        }

        public override IEnumerator PrepareSwap()
        {
            bombAnimation.HideCounter();
            return base.PrepareSwap();
        }

        public override IEnumerator FinalizeSwap(Vector3 targetPositionAdaptation)
        {
            bombAnimation.ShowCounter();
            yield return base.FinalizeSwap(targetPositionAdaptation);

            yield return new WaitForSeconds(VFXSettings.Duration);
            
            // Starting at 1, one swap reaches 0 and detonates; the selection rules then refuse
            // further selection of this bomb.
            Counter--;
            CounterChanged?.Invoke(Counter);

            if (Counter <= 0)
            {
                Detonate();
            }
            
            yield return null;
        }
    }
}
