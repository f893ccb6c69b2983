/*
 * Holds a serialized list of tag assets on a GameObject and answers membership queries by
 * searching the list in order. A null list counts as holding nothing, and Add creates the list on
 * first use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class ScriptableTags : MonoBehaviour
    {
        [SerializeField] private List<ScriptableTag> tags;

        public bool Contains(ScriptableTag scriptableTag)
        {
            return tags != null && tags.Contains(scriptableTag);
        }

        /// <summary>
        /// With no arguments this returns true, unless the list is null.
        /// </summary>
        public bool ContainsAll(params ScriptableTag[] scriptableTags)
        {
            if (tags == null)
                return false;

            foreach (var tag in scriptableTags)
            {
                if (!tags.Contains(tag))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// With no arguments this returns false.
        /// </summary>
        public bool ContainsAny(params ScriptableTag[] scriptableTags)
        {
            if (tags == null)
                return false;
            
            foreach (var tag in scriptableTags)
            {
                if (tags.Contains(tag))
                    return true;
            }

            return false;
        }

        public void Add(ScriptableTag tag)
        {
            // Duplicates are not checked, so the same tag can be added twice.
            tags ??= new();

            tags.Add(tag);
        }
    }
}
