/*
 * Removes the first match of each item in toRemove; items not found are ignored, and a repeated
 * item removes one more match each time.
 */
using System.Collections.Generic;

namespace Prinetix.Swaperoo
{
    public static class ListExtension
    {
        public static void Remove<T>(this List<T> collection, List<T> toRemove)
        {
            foreach (var item in toRemove)
            {
                collection.Remove(item);
            }
        }
    }
}
