/*
 * Level-sequence step that subscribes to one destructible wall, waits frame by frame until its
 * Destroyed event fires, then unsubscribes.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelEvent_WaitForWallDestruction : LevelEvent
    {
        [SerializeField] private DestructibleWall destructibleWall;

        private bool wallDestroyed;

        protected override IEnumerator Execute()
        {
            destructibleWall.Destroyed += OnWallDestroyed;
            // Cleared on each run so a flag set by an earlier execution does not end this one at
            // once.
            wallDestroyed = false;

            while (!wallDestroyed)
            {
                yield return null;
            }

            destructibleWall.Destroyed -= OnWallDestroyed;
        }

        private void OnWallDestroyed()
        {
            wallDestroyed = true;
        }
    }
}
