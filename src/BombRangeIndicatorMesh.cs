/*
 * Gives the base range indicator the bomb's effect radius as its range and resets the indicator to
 * upright after each base update.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class BombRangeIndicatorMesh : RangeIndicatorMesh
    {
        [SerializeField]
        private Bomb bomb;
        
        protected override float raycastThickness => 0.01f;
        protected override float range => bomb.EffectRadius;
        
        protected override void Update()
        {
            base.Update();
            transform.up = Vector3.up;
        }
    }
}
