/*
 * Destroys each assigned game object that is not null when the event executes, then finishes at
 * once.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Destroys one or more game objects.
    /// </summary>
    public class LevelEvent_DestroyGameObjects : LevelEvent
    {
        [SerializeField] private GameObject[] gameObjects;

        protected override IEnumerator Execute()
        {
            foreach (var gameObject in gameObjects)
            {
                // Null entries are skipped, and so are objects that Unity already destroyed, since
                // those compare equal to null.
                if (gameObject != null)
                    Destroy(gameObject);
            }

            yield break;
        }
    }
}
