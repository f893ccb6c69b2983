/*
 * Stores a layer mask in an asset so several objects can share one setting.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LayerMaskAsset : ScriptableObject
    {
        [SerializeField] private LayerMask mask;
        
        public LayerMask Mask => mask;
    }
}
