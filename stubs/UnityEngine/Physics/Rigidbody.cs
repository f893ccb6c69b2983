// Stand-in for Unity's physics (UnityEngine): a rigid body that integrates gravity, drag and velocity each fixed step (no contact response).

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;
        public bool automaticInertiaTensor = true;
        public float sleepThreshold = 0.005f;
        public CollisionDetectionMode collisionDetectionMode;

        /// <summary>The body's pose is its transform's world pose.</summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        internal override void OnComponentAdded() => Physics.Init();

        public void MovePosition(Vector3 position) => this.position = position;

        public void MoveRotation(Quaternion rotation) => this.rotation = rotation;

        /// <summary>Changes the velocity at once; Force and Acceleration count as acting for one fixed step.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            float perMass = mode == ForceMode.Force || mode == ForceMode.Impulse ? 1f / mass : 1f;
            float overTime = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
            velocity += force * (perMass * overTime);
        }

        /// <summary>Pushes away from the explosion, falling off linearly to nothing at the radius (full force when the radius is 0).</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 away = position - (explosionPosition - Vector3.up * upwardsModifier);
            float distance = away.magnitude;
            if (explosionRadius > 0 && distance > explosionRadius)
                return;
            float strength = explosionRadius > 0 ? explosionForce * (1 - distance / explosionRadius) : explosionForce;
            AddForce((distance > 0 ? away / distance : Vector3.up) * strength, mode);
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
                return;
            if (useGravity)
                velocity += Physics.gravity * dt;
            velocity *= Mathf.Clamp01(1 - drag * dt);
            angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
            if (angularVelocity.magnitude > maxAngularVelocity)
                angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            transform.position += velocity * dt;
            if (!freezeRotation && angularVelocity.sqrMagnitude > 0)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity.normalized) * transform.rotation;
        }
    }
}
