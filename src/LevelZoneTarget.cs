/*
 * Base for objects that react when they stop overlapping every trigger collider tagged as a level
 * zone. Entering or leaving a tagged collider raises or lowers a touch count, and the exit that
 * brings the count to zero or below calls the subclass's OnLeaveAllPlayerZones.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public abstract class LevelZoneTarget : MonoBehaviour
    {
        [SerializeField] private ScriptableTag levelZoneTag;

        /// <summary>
        /// A count rather than a flag, so moving between overlapping zones, e.g. enter A (1), enter
        /// B (2), exit A (1), does not count as leaving.
        /// </summary>
        private int levelZoneTouchCount;

        private bool touchesLevelZone => levelZoneTouchCount > 0;
        protected abstract void OnLeaveAllPlayerZones();

        private void OnTriggerEnter(Collider other)
        {
            ScriptableTags tags = other.GetComponent<ScriptableTags>();

            if (tags && tags.Contains(levelZoneTag))
            {
                levelZoneTouchCount++;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            ScriptableTags tags = other.GetComponent<ScriptableTags>();

            if (tags && tags.Contains(levelZoneTag))
            {
                levelZoneTouchCount--;

                if (!touchesLevelZone)
                {
                    OnLeaveAllPlayerZones();
                }
            }
        }
    }
}
