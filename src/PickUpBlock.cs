/*
 * Describes one reason an object cannot be picked up and how long that reason lasts: indefinitely,
 * for one frame, or for a number of seconds counted down through UpdateBlock. Only timed blocks
 * ever report finished; the holder of a None or OneFrame block has to remove it itself.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PickUpBlock
    {
        public enum DurationType
        {
            None,
            OneFrame,
            TimerInSeconds
        }

        public DurationType Type { get; private set; }

        private float timer;

        /// <summary>
        /// Each read of these properties creates a new instance, so two callers never share the
        /// same block.
        /// </summary>
        public static PickUpBlock StandardBlock => new PickUpBlock { Type = DurationType.None };
        public static PickUpBlock OneFrameBlock => new PickUpBlock { Type = DurationType.OneFrame };

        public static PickUpBlock TimedBlock(float duration)
        {
            return new PickUpBlock()
            {
                Type = DurationType.TimerInSeconds,
                timer = duration
            };
        }

        public void UpdateBlock(float elapsedTime)
        {
            if (Type == DurationType.TimerInSeconds)
            {
                // Clamped at zero so IsFinished can test against 0. For example, a 3 s block
                // updated in 0.02 s steps stops at exactly 0 instead of going negative.
                timer = Mathf.Max(0f, timer - elapsedTime);
            }
        }

        public bool IsFinished()
        {
            return Type == DurationType.TimerInSeconds && Mathf.Approximately(timer, 0f);
        }
    }
}
