using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Lower-left and upper-right corners of a rect in one space.
    /// </summary>
    public struct RectBoundary
    {
        public Vector2 Min;
        public Vector2 Max;
    }
}
