/*
 * Tag checks that work on any component: they look for a ScriptableTags component on the same
 * GameObject and return false if there is none; otherwise they ask it whether it holds the given
 * tag or any of the given tags.
 */
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public static class ScriptableTagExtensions
    {
        public static bool IsTaggedAs(this Component component, ScriptableTag scriptableTag)
        {
            return component.TryGetComponent(out ScriptableTags scriptableTags) && scriptableTags.Contains(scriptableTag);
        }

        public static bool IsTaggedAsAny(this Component component, ScriptableTag[] scriptableTags)
        {
            return component.TryGetComponent(out ScriptableTags tags) && tags.ContainsAny(scriptableTags);
        }
    }
}
