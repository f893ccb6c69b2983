/*
 * Tracks targets inside its trigger sphere and aims a beam at the first active one. Targets that
 * enter are subscribed to status changes and listed while IsActiveTarget is true. Each Update,
 * unless the sentry is suppressed or disabled by a respawn animation, it casts a ray the length of
 * the sphere's radius toward that target, and the nearest qualifying collider decides what the
 * beam hits. Assigning HitTarget calls the targets' beam enter and exit hooks and raises
 * TargetChanged, while StartSuppressing and StopSuppressing let other components pause the beam.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Prinetix.Swaperoo
{
    public class Sentry : MonoBehaviour
    {
        public event Action<ISentryTarget> TargetChanged;

        private ISentryTarget hitTarget;
        private SphereCollider sphereCollider;
        private readonly List<ISentryTarget> currentActiveTargets = new();
        /// <summary>
        /// Only the first 16 ray hits are kept; any further hits along the ray are dropped.
        /// </summary>
        private readonly RaycastHit[] hitCache = new RaycastHit[16];
        private readonly RaycastHitDistanceComparer distanceComparer = new();

        [SerializeField] private float beamRadius = 0.05f;
        [SerializeField] private LayerMask targetLayers;
        [SerializeField] private LayerMask beamBlockingLayers;
        [SerializeField] private LayerMask sightBlockingLayers;
        [SerializeField] private Transform beamOrigin;
        [SerializeField] private Collider selfCollider;
        [SerializeField] private RespawnObjectAnimation respawnAnimation;

        /// <summary>
        /// HitPosition is set only when the beam stops at a target or a beam-blocking collider;
        /// otherwise it keeps its last value.
        /// </summary>
        [HideInInspector] public Vector3 HitPosition;

        /// <summary>
        /// The trigger sphere's radius is both the detection range and the ray length.
        /// </summary>
        public float Range => sphereCollider.radius;
        public float BeamRadius => beamRadius;
        public bool Suppressed { get; private set; }
        public bool Disabled { get; private set; }

        private ISentryTarget ActiveTarget
        {
            get
            {
                if (currentActiveTargets.Count <= 0)
                    return null;

                // The earliest target still in the list is the one aimed at, so later arrivals
                // wait their turn.
                return currentActiveTargets[0];
            }
        }

        private ISentryTarget HitTarget
        {
            set
            {
                // Enter and exit hooks run only when the target actually changes, but
                // TargetChanged is raised on every assignment, which happens every Update while an
                // active target exists.
                if (hitTarget != value)
                {
                    hitTarget?.OnSentryBeamExit();

                    if (value != null)
                        value.OnSentryBeamEnter();
                }

                hitTarget = value;

                TargetChanged?.Invoke(hitTarget);
            }
        }

        public event Action SuppressedStarted;
        public event Action SuppressedStopped;

        private void Awake()
        {
            // A SphereCollider on the same object is required, because Range and the raycast both
            // read it.
            sphereCollider = GetComponent<SphereCollider>();
        }

        private void OnEnable()
        {
            // The respawn animation is optional, and its events are followed only while the sentry
            // is enabled.
            if (respawnAnimation)
            {
                respawnAnimation.AnimationStarted += OnRespawnAnimationStarted;
                respawnAnimation.AnimationEnded += OnRespawnAnimationEnded;
            }
        }

        private void OnDisable()
        {
            if (respawnAnimation)
            {
                respawnAnimation.AnimationStarted -= OnRespawnAnimationStarted;
                respawnAnimation.AnimationEnded -= OnRespawnAnimationEnded;
            }

            // A removed sentry ends its beam on the target it was hitting.
            HitTarget = null;
        }

        private void OnRespawnAnimationStarted()
        {
            Debug.Log("Setting disabled to true");
            Disabled = true;
        }

        private void OnRespawnAnimationEnded()
        {
            Debug.Log("Setting disabled to false");
            Disabled = false;
        }

        private void Update()
        {
            // With no active target the beam state is left as it is; the handlers that empty the
            // list clear it.
            if (ActiveTarget == null)
                return;

            // While suppressed or disabled, the beam is cleared each frame instead of being cast.
            if (Suppressed || Disabled)
            {
                HitTarget = null;
                return;
            }

            CheckForTargetHit();
        }

        public void StartSuppressing()
        {
            Suppressed = true;
            SuppressedStarted?.Invoke();
        }

        public void StopSuppressing()
        {
            Suppressed = false;
            SuppressedStopped?.Invoke();
        }

        private void OnTriggerEnter(Collider other)
        {
            // Unity still sends trigger messages to disabled components, so this guard ignores
            // them while the sentry is off.
            if (!isActiveAndEnabled)
                return;

            if (other.TryGetComponent(out ISentryTarget target))
            {
                // Inactive targets are not listed but are still subscribed, so they join the list
                // once their status turns active.
                if (target.IsActiveTarget)
                {
                    currentActiveTargets.Add(target);
                }

                target.ActiveTargetStatusChanged += OnActiveTargetStatusChanged;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!isActiveAndEnabled)
                return;

            if (other.TryGetComponent(out ISentryTarget target))
            {
                if (target.IsActiveTarget)
                {
                    // Remove takes out only one occurrence.
                    currentActiveTargets.Remove(target);
                    if (ActiveTarget == null)
                    {
                        HitTarget = null;
                    }
                }

                target.ActiveTargetStatusChanged -= OnActiveTargetStatusChanged;
            }
        }

        private void CheckForTargetHit()
        {
            Ray ray = new()
            {
                origin = beamOrigin.position,
                direction = ActiveTarget.Position - beamOrigin.position
            };

            // Only colliders on targetLayers are returned, so sight and beam blockers must also be
            // in that mask to stop the ray.
            int hitCount = Physics.RaycastNonAlloc(ray, hitCache, sphereCollider.radius, targetLayers);

            // RaycastNonAlloc returns hits in no set order, so sorting the first hitCount entries
            // with distanceComparer decides which collider the loop meets first.
            Array.Sort(hitCache, 0, hitCount, distanceComparer);

            ISentryTarget target = null;

            for (int i = 0; i < hitCount; ++i)
            {
                var hit = hitCache[i];

                // The sentry's own collider is skipped so it cannot block its own beam.
                if (hit.collider == selfCollider)
                    continue;

                // A sight blocker ends the search with no target and leaves HitPosition unchanged.
                if (hit.collider.gameObject.IsLayerInMask(sightBlockingLayers))
                {
                    target = null;
                    break;
                }

                if (hit.collider.TryGetComponent(out ISentryTarget hitTarget))
                {
                    target = hitTarget;

                    Debug.DrawLine(ray.origin, hit.point, Color.magenta);
                    HitPosition = hit.point;
                    break;
                }

                // A beam blocker ends the search with no target but records where the beam stops.
                if (hit.collider.gameObject.IsLayerInMask(beamBlockingLayers))
                {
                    HitPosition = hit.point;
                    break;
                }
            }

            // If no hit qualifies, the target becomes null.
            HitTarget = target;
        }

        private void OnActiveTargetStatusChanged(ISentryTarget target)
        {
            if (target.IsActiveTarget)
            {
                // There is no duplicate check, so a target reported active twice is listed twice.
                currentActiveTargets.Add(target);
            }
            else
            {
                currentActiveTargets.Remove(target);
            }

            if (ActiveTarget == null)
            {
                HitTarget = null;
            }
        }
    }
}
