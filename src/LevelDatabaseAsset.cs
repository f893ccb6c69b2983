/*
 * Asset holding the ordered areas and, built on first use, a flat list of all their levels in area
 * order, so a level's global index is its position in that list. Lookups by key, by level index
 * and by area index go through these lists, and out-of-range indices log a warning and return
 * null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelDatabaseAsset : ScriptableObject
    {
        public int LevelCount => levels.Count;
        public int AreaCount => areas.Count;

        public int IndexOfLevel(object key)
        {
            // The static Equals treats two null keys as equal and otherwise uses the key's own
            // Equals.
            LevelData level = levels.Find(x => Equals(x.Key, key));
            if (level == null)
            {
                return -1;
            }

            // If the same level asset appears twice, the first position is returned.
            return levels.IndexOf(level);
        }
        
        public LevelData GetLevelData(int index)
        {
            if (index < 0 || index >= levels.Count)
            {
                Debug.LogWarning($"[LevelDatabase] Level index out of range: {index}");
                return null;
            }
            
            return levels[index];
        }

        public AreaData GetAreaData(int index)
        {
            if (index < 0 || index >= areas.Count)
            {
                Debug.LogWarning($"[LevelDatabase] Area index out of range: {index}");
                return null;
            }
            
            return areas[index];
        }

        /// <summary>
        /// Sums the level counts of all areas before the given one. Example: areas of 3 and 4
        /// levels give 0 for area 0, 3 for area 1 and 7 for area 2; an index past the area count
        /// throws.
        /// </summary>
        public int GetFirstLevelIndexInArea(int index)
        {
            int count = 0;
            for (int i = 0; i < index; i++)
            {
                count += areas[i].Levels.Count;
            }

            return count;
        }

        [SerializeField] private List<AreaData> areas;
        
        [NonSerialized] private List<LevelData> _levels;
        private List<LevelData> levels
        {
            get
            {
                // Built once and cached, so changes to the areas after the first access are not
                // reflected.
                if (_levels == null)
                {
                    _levels = new List<LevelData>();
                    foreach (AreaData area in areas) 
                        _levels.AddRange(area.Levels);
                }

                return _levels;
            }
        }
    }
}
