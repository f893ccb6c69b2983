/*
 * Each lookup scans the entry list from the start, comparing keys with the default equality
 * comparer. The cost grows with the number of entries, and the first match is returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Serializable list of key/value entries; with duplicate keys the first entry wins.
    /// </summary>
    [Serializable]
    public class LookupTable<TKey, TValue>
    {
        [SerializeField] private List<Entry> entries = new();

        public bool TryGet(TKey key, out TValue value)
        {
            foreach (var entry in entries)
            {
                if (EqualityComparer<TKey>.Default.Equals(entry.Key, key))
                {
                    value = entry.Value;
                    return true;
                }
            }

            // On a miss, value is default(TValue) and the method returns false.
            value = default;
            return false;
        }

        [Serializable]
        public struct Entry
        {
            public TKey Key;
            public TValue Value;
        }
    }
}
