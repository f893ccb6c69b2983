/*
 * True when the object's layer bit is set, because OR-ing that bit in leaves such a mask
 * unchanged.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public static class GameObjectExtensions
    {
        public static bool IsLayerInMask(this GameObject go, LayerMask layerMask)
        {
            return layerMask == (layerMask | (1 << go.layer));
        }
    }
}
