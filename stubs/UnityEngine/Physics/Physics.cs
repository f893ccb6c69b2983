// Stand-in for Unity's physics (UnityEngine): plain shapes and queries so the game's code can run without the engine.
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform => collider != null ? collider.transform : null;
        public int colliderInstanceID => collider != null ? collider.GetInstanceID() : 0;
    }

    /// <summary>What a receiver learns about the collider it touched.</summary>
    public class Collision
    {
        internal Collision(Collider self, Collider other)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
            Rigidbody own = self.attachedRigidbody;
            relativeVelocity = (rigidbody != null ? rigidbody.velocity : Vector3.zero) - (own != null ? own.velocity : Vector3.zero);
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public Vector3 relativeVelocity { get; }
    }

    public struct QueryParameters
    {
        public int layerMask;
        public QueryTriggerInteraction hitTriggers;

        public static QueryParameters Default => new QueryParameters { layerMask = Physics.DefaultRaycastLayers };
    }

    public struct RaycastCommand
    {
        public Vector3 from;
        public Vector3 direction;
        public float distance;
        public QueryParameters queryParameters;

        public RaycastCommand(Vector3 from, Vector3 direction, QueryParameters queryParameters, float distance = float.MaxValue)
        {
            this.from = from;
            this.direction = direction;
            this.queryParameters = queryParameters;
            this.distance = distance;
        }

        /// <summary>Runs every query at once and writes the nearest hit (or a default hit) per command.</summary>
        public static JobHandle ScheduleBatch(NativeArray<RaycastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob, JobHandle dependsOn = default)
        {
            // Unlike Unity, which schedules a job and fills results only once the handle
            // completes, this stub runs every query on the calling thread before returning,
            // ignores minCommandsPerJob and returns a default handle.
            dependsOn.Complete();
            Physics.Batch(commands.Length, i => (commands[i].from, commands[i].direction, 0f, commands[i].distance, commands[i].queryParameters), results);
            return default;
        }
    }

    public struct SpherecastCommand
    {
        public Vector3 origin;
        public float radius;
        public Vector3 direction;
        public float distance;
        public QueryParameters queryParameters;

        public SpherecastCommand(Vector3 origin, float radius, Vector3 direction, QueryParameters queryParameters, float distance = float.MaxValue)
        {
            this.origin = origin;
            this.radius = radius;
            this.direction = direction;
            this.queryParameters = queryParameters;
            this.distance = distance;
        }

        /// <summary>Runs every query at once and writes the nearest hit (or a default hit) per command.</summary>
        public static JobHandle ScheduleBatch(NativeArray<SpherecastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob, JobHandle dependsOn = default)
        {
            // As with RaycastCommand, the sphere casts finish before this returns, and
            // minCommandsPerJob is ignored.
            dependsOn.Complete();
            Physics.Batch(commands.Length, i => (commands[i].origin, commands[i].direction, commands[i].radius, commands[i].distance, commands[i].queryParameters), results);
            return default;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;

        /// <summary>Colliders touching after the last step, each pair once, with whether it is a trigger pair.</summary>
        private static Dictionary<(Collider, Collider), bool> touching = new();

        static Physics()
        {
            EngineLoop.PhysicsStep += Step;
            EngineLoop.Resetting += () =>
            {
                touching.Clear();
                gravity = new Vector3(0, -9.81f, 0);
                queriesHitTriggers = true;
            };
        }

        /// <summary>Touching the class runs the static constructor, which joins the loop.</summary>
        internal static void Init() { }

        internal static bool Live(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        private static List<(Collider c, Shape s)> Candidates(int layerMask, QueryTriggerInteraction query)
        {
            bool triggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var list = new List<(Collider, Shape)>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!Live(c) || (c.isTrigger && !triggers) || ((1 << c.gameObject.layer) & layerMask) == 0)
                    continue;
                Shape s = c.GetShape();
                if (s.ok)
                    list.Add((c, s));
            }
            return list;
        }

        /// <summary>Every hit along the ray, unsorted; radius > 0 makes it a sphere cast.</summary>
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query,
            List<(Collider c, Shape s)> candidates = null)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
                return hits;
            foreach (var (c, s) in candidates ?? Candidates(layerMask, query))
            {
                if (s.Ray(origin, d, radius, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + d * t - n * radius, normal = n, distance = t, collider = c });
            }
            return hits;
        }

        private static bool Nearest(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query, out RaycastHit hitInfo,
            List<(Collider c, Shape s)> candidates = null)
        {
            hitInfo = default;
            foreach (RaycastHit hit in Cast(origin, direction, radius, maxDistance, layerMask, query, candidates))
            {
                if (hitInfo.collider == null || hit.distance < hitInfo.distance)
                    hitInfo = hit;
            }
            return hitInfo.collider != null;
        }

        /// <summary>Runs a batch of casts (origin, direction, radius, distance, parameters), nearest hit or default per command.</summary>
        internal static void Batch(int count, Func<int, (Vector3, Vector3, float, float, QueryParameters)> command, NativeArray<RaycastHit> results)
        {
            List<(Collider c, Shape s)> candidates = null;
            QueryParameters last = default;
            for (int i = 0; i < count; i++)
            {
                var (origin, direction, radius, distance, query) = command(i);
                if (candidates == null || query.layerMask != last.layerMask || query.hitTriggers != last.hitTriggers)
                    candidates = Candidates(query.layerMask, query.hitTriggers);
                last = query;
                results[i] = Nearest(origin, direction, radius, distance, 0, 0, out RaycastHit hit, candidates) ? hit : default;
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Nearest(ray.origin, ray.direction, 0, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        /// <summary>Writes up to results.Length hits in no particular order and returns how many.</summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(Cast(ray.origin, ray.direction, 0, maxDistance, layerMask, queryTriggerInteraction), results);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Overlap(position, radius, layerMask, queryTriggerInteraction).ToArray();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(Overlap(position, radius, layerMask, queryTriggerInteraction), results);

        private static List<Collider> Overlap(Vector3 position, float radius, int layerMask, QueryTriggerInteraction query)
        {
            var found = new List<Collider>();
            foreach (var (c, s) in Candidates(layerMask, query))
            {
                if ((s.Closest(position) - position).magnitude <= radius)
                    found.Add(c);
            }
            return found;
        }

        private static int Fill<T>(List<T> found, T[] results)
        {
            int count = System.Math.Min(found.Count, results.Length);
            found.CopyTo(0, results, 0, count);
            return count;
        }

        /// <summary>
        /// One fixed step: bodies move, then overlaps that started or ended since the last step send
        /// OnTrigger/OnCollision Enter/Exit. Pairs whose collider was disabled, deactivated or destroyed
        /// are forgotten without an exit, as in Unity.
        /// </summary>
        private static void Step()
        {
            // Bodies only move by their own velocity here; unlike Unity, no contacts are resolved,
            // so touching bodies pass through each other and touching only produces messages.
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                body.Integrate(Time.fixedDeltaTime);

            var live = Candidates(AllLayers, QueryTriggerInteraction.Collide);
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    var (a, sa) = live[i];
                    var (b, sb) = live[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Trigger pairs are kept even when neither collider has a Rigidbody, whereas
                    // Unity sends trigger messages only when at least one side has one.
                    if ((ra != null && ra == rb) || (!trigger && ra == null && rb == null) || !sa.BoundsOverlap(sb) || !sa.Overlaps(sb))
                        continue;
                    now[a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a)] = trigger;
                }
            }

            // Only Enter and Exit messages are built; unlike Unity, no OnTriggerStay or
            // OnCollisionStay is sent while a pair keeps touching.
            var events = new List<(string, Collider, Collider)>();
            foreach (var ((a, b), trigger) in touching)
            {
                if ((!now.TryGetValue((a, b), out bool t) || t != trigger) && Live(a) && Live(b))
                    events.Add((trigger ? "OnTriggerExit" : "OnCollisionExit", a, b));
            }
            foreach (var ((a, b), trigger) in now)
            {
                if (!touching.TryGetValue((a, b), out bool t) || t != trigger)
                    events.Add((trigger ? "OnTriggerEnter" : "OnCollisionEnter", a, b));
            }
            touching = now;

            foreach (var (message, a, b) in events)
            {
                Send(message, a, b);
                Send(message, b, a);
            }
        }

        /// <summary>To the collider's object, and to its Rigidbody's object when that is a parent.</summary>
        private static void Send(string message, Collider self, Collider other)
        {
            if (self == null || other == null)
                return;
            object argument = message.StartsWith("OnTrigger") ? other : new Collision(self, other);
            self.gameObject.SendEngineMessage(message, argument);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
                body.gameObject.SendEngineMessage(message, argument);
        }
    }
}
