/*
 * Orders hits by ascending distance, so sorting with it puts the nearest hit first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class RaycastHitDistanceComparer : IComparer<RaycastHit>
    {
        public int Compare(RaycastHit x, RaycastHit y)
        {
            return x.distance.CompareTo(y.distance);
        }
    }
}
