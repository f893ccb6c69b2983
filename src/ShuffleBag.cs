using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Hands out the indices 0 to count - 1 once each, in random order.
    /// </summary>
    public class ShuffleBag
    {
        private readonly List<int> items;

        public bool HasItems => items.Count > 0;

        public ShuffleBag(int count)
        {
            items = new List<int>(count);
            for (int i = 0; i < count; i++)
            {
                items.Add(i);
            }
        }

        /// <summary>
        /// Takes a random remaining index out of the bag; only valid while HasItems.
        /// </summary>
        public int Next()
        {
            int position = Random.Range(0, items.Count);
            int item = items[position];
            items.RemoveAt(position);
            return item;
        }
    }
}
