/*
 * A ScriptableObject describing one area: a display name looked up through localization by its key
 * on every read, a menu background, and an ordered list of levels exposed only as a read-only
 * view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prinetix.LionLocalization;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class AreaData : ScriptableObject
    {
        public string AreaName => Localization.GetString(areaNameKey);
        public MenuBackgroundTemplate MenuBackground => menuBackground;
        /// <summary>
        /// The view is created on first access and cached in the non-serialized field below; it
        /// wraps the list instead of copying it, so later changes to the list show through.
        /// </summary>
        public ReadOnlyCollection<LevelData> Levels => readonlyLevels ??= new ReadOnlyCollection<LevelData>(levels);

        [SerializeField] private string areaNameKey;
        [SerializeField] private MenuBackgroundTemplate menuBackground;
        [SerializeField] private List<LevelData> levels;

        [NonSerialized] private ReadOnlyCollection<LevelData> readonlyLevels;
    }
}
