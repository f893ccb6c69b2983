/*
 * Supplies the base range-indicator mesh with the beam radius and range of the linked sentry. Both
 * values are read on each access.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SentryRangeIndicatorMesh : RangeIndicatorMesh
    {
        [SerializeField] private Sentry sentry;

        protected override float raycastThickness => sentry.BeamRadius;
        protected override float range => sentry.Range;
    }
}
