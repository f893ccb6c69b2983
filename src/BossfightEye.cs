/*
 * Acts as a bomb target that detonates on collision with no delay and only logs a hit.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class BossfightEye : MonoBehaviour, IBombTarget
    {
        public bool DetonateOnCollision => true;
        public float CollisionDetonationDelay => 0f;

        public void OnBombDetonated(Bomb bomb)
        {
            Debug.Log("Eye hit!");
        }
    }
}
