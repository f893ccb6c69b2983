/*
 * Respawnable objects expose a settable Respawned callback and an OnRespawn hook.
 */
using System;

namespace Prinetix.Swaperoo
{
    public interface IRespawnable
    {
        Action<IRespawnable> Respawned { get; set; }

        # nullable disable
        void OnRespawn();
        # nullable enable
    }
}
