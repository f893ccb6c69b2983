/*
 * Contract for objects spawned by a Respawner, with the spawn step returned as an enumerator.
 */
using System.Collections;

namespace Prinetix.Swaperoo
{
    public interface IRespawnListener
    {
        IEnumerator OnSpawnFromRespawner(Respawner respawner);
    }
}
