/*
 * Kills the player with the fall cause once it has left every player level zone.
 */
namespace Prinetix.Swaperoo
{
    public class PlayerLevelZoneTarget : LevelZoneTarget
    {
        protected override void OnLeaveAllPlayerZones()
        {
            PlayerStatus.Kill(PlayerStatus.DeathCause.Fall);
        }
    }
}
