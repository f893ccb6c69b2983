using UnityEngine;

namespace Prinetix.Swaperoo
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Returns a copy of the colour with only its alpha replaced.
        /// </summary>
        public static Color SetAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
    }
}
