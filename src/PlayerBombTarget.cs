/*
 * Lets a bomb kill the player: it asks for detonation on collision after a serialized delay, and
 * detonation kills with the bomb cause.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PlayerBombTarget : MonoBehaviour, IBombTarget
    {
        [SerializeField] private float collisionDetonationDelay;

        public bool DetonateOnCollision => true;
        public float CollisionDetonationDelay => collisionDetonationDelay;

        public void OnBombDetonated(Bomb bomb)
        {
            PlayerStatus.Kill(PlayerStatus.DeathCause.Bomb);
        }
    }
}
