/*
 * Bomb target contract: a collision detonation flag and delay, plus a callback that receives the
 * detonated Bomb.
 */
namespace Prinetix.Swaperoo
{
    public interface IBombTarget
    {
        bool DetonateOnCollision { get; }
        float CollisionDetonationDelay { get; }
    
        void OnBombDetonated(Bomb bomb);
    }
}
