/*
 * Level-sequence step that blocks until any one of the configured eyes reports destruction. It
 * subscribes to every non-null eye, polls a shared flag once per frame, and unsubscribes from the
 * same eyes once the flag is set.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelEvent_WaitForEyeDestruction : LevelEvent
    {
        [SerializeField] private ToblasEye[] eyes;

        private bool eyeDestroyed;

        protected override IEnumerator Execute()
        {
            foreach (var eye in eyes)
            {
                if (eye != null)
                {
                    eye.Destroyed += OnEyeDestroyed;
                }
            }

            // Cleared on each run so a flag left set by an earlier execution cannot end this wait
            // at once.
            eyeDestroyed = false;

            while (!eyeDestroyed)
            {
                yield return null;
            }

            foreach (var eye in eyes)
            {
                if (eye != null)
                {
                    eye.Destroyed -= OnEyeDestroyed;
                }
            }
        }

        private void OnEyeDestroyed()
        {
            eyeDestroyed = true;
        }
    }
}
