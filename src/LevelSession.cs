/*
 * Per-play state for a level: an optional checkpoint id, null while none is set.
 */
using System;

namespace Prinetix.Swaperoo
{
    public class LevelSession
    {
        public Guid? CheckpointId { get; set; }
    }
}
