/*
 * Sentry target contract: a position, an active-target flag with a change event carrying the
 * target, and notifications for entering and leaving the sentry beam.
 */
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public interface ISentryTarget
    {
        event Action<ISentryTarget> ActiveTargetStatusChanged;
        
        bool IsActiveTarget { get; }
        Vector3 Position { get; }

        # nullable disable
        void OnSentryBeamEnter();
        void OnSentryBeamExit();
        # nullable enable
    }
}
