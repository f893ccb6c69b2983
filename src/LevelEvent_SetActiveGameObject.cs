using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Sets a list of game objects to a specific active state.
    /// </summary>
    public class LevelEvent_SetActiveGameObject : LevelEvent
    {
        [SerializeField] private bool targetActiveState;
        [SerializeField] private GameObject[] gameObjects;

        protected override IEnumerator Execute()
        {
            // Empty entries are skipped.
            foreach (var gameObject in gameObjects)
            {
                if (gameObject != null)
                    gameObject.SetActive(targetActiveState);
            }

            yield break;
        }
    }
}
