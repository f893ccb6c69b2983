using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Sends a signal object which is either true or false to a list of signal receiver.
    /// </summary>
    public class LevelEvent_EmitSignal : LevelEvent
    {
        [SerializeField] private bool signal;
        [SerializeField] private List<SignalReceiver> receivers;

        /// <summary>
        /// Sends the signal on skip too, so receivers end in the same state as after a full play.
        /// </summary>
        public override void OnSequenceSkip()
        {
            base.OnSequenceSkip();
            SendSignal();
        }

        protected override IEnumerator Execute()
        {
            // The base Execute waits one frame before sending.
            yield return base.Execute();
            SendSignal();
        }

        private void SendSignal()
        {
            foreach (var receiver in receivers)
            {
                receiver.OverrideSignal(signal);
            }
        }
    }
}
