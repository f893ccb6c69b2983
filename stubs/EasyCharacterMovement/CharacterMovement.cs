// Stand-in for Easy Character Movement (EasyCharacterMovement): a plain kinematic capsule mover on the physics
// stand-in, so the game's first-person controller runs without the plug-in. Moves by velocity, is pushed out of
// walls sideways, finds the ground with a ray from the capsule's centre and stands on it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyCharacterMovement
{
    /// <summary>How the character may treat a collider; the callback's answer for the ground collider is honoured
    /// (there is no perching: the ground is what lies under the capsule's centre).</summary>
    [Flags]
    public enum CollisionBehavior
    {
        Default = 0,
        Walkable = 1 << 0,
        NotWalkable = 1 << 1,
        CanPerchOn = 1 << 2,
        CanNotPerchOn = 1 << 3,
        CanStepOn = 1 << 4,
        CanNotStepOn = 1 << 5,
        CanRideOn = 1 << 6,
        CanNotRideOn = 1 << 7,
    }

    public delegate CollisionBehavior CollisionBehaviorCallback(Collider collider);

    public struct FindGroundResult
    {
        public bool hitGround;
        public bool isWalkable;
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;

        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    /// <summary>
    /// The transform's position is the capsule's bottom. Sideways, the capsule above the step offset is pushed
    /// out of solid colliders (lower obstacles are stepped onto, or block where the callback refuses the step);
    /// vertically it passes through everything except the walkable ground it lands on. Ceilings do not block.
    /// </summary>
    public class CharacterMovement : MonoBehaviour
    {
        [SerializeField] private float _radius = 0.5f;
        [SerializeField] private float _height = 2f;
        [SerializeField] private float _slopeLimit = 45f;
        [SerializeField] private float _stepOffset = 0.45f;
        [SerializeField] private float _groundSnapDistance = 0.1f;

        /// <summary>Called for the ground collider (and for colliders stepped onto) to ask how it may be used.</summary>
        public CollisionBehaviorCallback collisionBehaviorCallback;

        private readonly HashSet<Collider> ignoredColliders = new();
        private readonly RaycastHit[] hits = new RaycastHit[16];
        private CapsuleCollider capsule;
        private float groundConstraintPause;
        private Transform rideTransform;
        private Vector3 rideLastPosition;

        public Vector3 velocity { get; set; }

        public bool isGrounded { get; private set; }

        public bool wasGrounded { get; private set; }

        public FindGroundResult currentGround { get; private set; }

        /// <summary>The ground's rigidbody while grounded, else null.</summary>
        public Rigidbody groundRigidbody => isGrounded ? currentGround.rigidbody : null;

        private void Awake()
        {
            UpdateCapsule();
        }

        public void SetPosition(Vector3 position, bool updateGround = false)
        {
            rideTransform = null;
            if (updateGround)
            {
                UpdateGround(ref position, position);
            }

            transform.position = position;
        }

        public void SetRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        /// <summary>The character neither grounds nor snaps to the ground for this many seconds (e.g. to jump off).</summary>
        public void PauseGroundConstraint(float seconds = 0.1f)
        {
            groundConstraintPause = seconds;
        }

        /// <summary>Makes the character move through (ignore = true) or collide with (false) a collider.</summary>
        public void CapsuleIgnoreCollision(Collider otherCollider, bool ignore = true)
        {
            if (ignore)
            {
                ignoredColliders.Add(otherCollider);
            }
            else
            {
                ignoredColliders.Remove(otherCollider);
            }
        }

        /// <summary>Moves by <see cref="velocity"/> over deltaTime; 0 (or less) means the current Time.deltaTime.</summary>
        public void Move(float deltaTime)
        {
            float dt = deltaTime > 0f ? deltaTime : Time.deltaTime;
            Vector3 position = transform.position;
            if (isGrounded && rideTransform != null)
            {
                position += rideTransform.position - rideLastPosition;
            }

            Vector3 from = position;
            position += velocity * dt;
            PushOutSideways(ref position);
            groundConstraintPause -= dt;
            UpdateGround(ref position, from);
            transform.position = position;
        }

        private void PushOutSideways(ref Vector3 position)
        {
            float low = _radius + _stepOffset;
            float high = Mathf.Max(low, _height - _radius);
            for (int i = 0; i < 3; i++)
            {
                Vector3 centre = position + Vector3.up * Mathf.Lerp(low, high, i * 0.5f);
                foreach (Collider other in Physics.OverlapSphere(centre, _radius, ~0, QueryTriggerInteraction.Ignore))
                {
                    if (Ignores(other))
                    {
                        continue;
                    }

                    Vector3 away = centre - other.ClosestPoint(centre);
                    away.y = 0f;
                    float distance = away.magnitude;
                    if (distance < 1e-5f || distance >= _radius)
                    {
                        continue;
                    }

                    Vector3 normal = away / distance;
                    position += normal * (_radius - distance);
                    centre += normal * (_radius - distance);
                    float into = Vector3.Dot(velocity, normal);
                    if (into < 0f)
                    {
                        velocity -= normal * into;
                    }
                }
            }
        }

        /// <summary>Grounds the character at position; a refused step-up sends it back to from, as a wall would.</summary>
        private void UpdateGround(ref Vector3 position, Vector3 from)
        {
            wasGrounded = isGrounded;
            float reach = _height * 0.5f + (wasGrounded ? _groundSnapDistance : 0.01f);
            FindGroundResult ground = FindGround(position, reach);
            // The callback runs while the character still stands on its previous ground.
            CollisionBehavior behavior = BehaviorOf(ground);
            if (wasGrounded && ground.hitGround && ground.collider != currentGround.collider
                && ground.point.y > position.y + 0.02f && (behavior & CollisionBehavior.CanNotStepOn) != 0)
            {
                position.x = from.x;
                position.z = from.z;
                ground = FindGround(position, reach);
                behavior = BehaviorOf(ground);
            }

            bool paused = groundConstraintPause > 0f;
            isGrounded = false;
            rideTransform = null;

            if (ground.hitGround)
            {
                ground.isWalkable = (behavior & CollisionBehavior.Walkable) != 0
                    || (behavior & CollisionBehavior.NotWalkable) == 0
                    && ground.normal.y >= Mathf.Cos(_slopeLimit * Mathf.Deg2Rad);

                if (ground.isWalkable && !paused)
                {
                    isGrounded = true;
                    position.y = ground.point.y;

                    float into = Vector3.Dot(velocity, ground.normal);
                    if (into < 0f)
                    {
                        velocity -= ground.normal * into;
                    }

                    if ((behavior & CollisionBehavior.CanNotRideOn) == 0)
                    {
                        rideTransform = ground.collider.transform;
                        rideLastPosition = rideTransform.position;
                    }
                }
            }

            currentGround = ground;
        }

        private CollisionBehavior BehaviorOf(FindGroundResult ground)
            => ground.hitGround ? collisionBehaviorCallback?.Invoke(ground.collider) ?? CollisionBehavior.Default : CollisionBehavior.Default;

        /// <summary>Nearest solid collider straight below the capsule's centre within the distance.</summary>
        private FindGroundResult FindGround(Vector3 position, float distance)
        {
            var result = new FindGroundResult();
            var ray = new Ray(position + Vector3.up * (_height * 0.5f), Vector3.down);
            int count = Physics.RaycastNonAlloc(ray, hits, distance, ~0, QueryTriggerInteraction.Ignore);
            for (int i = 0; i < count; i++)
            {
                RaycastHit hit = hits[i];
                if (Ignores(hit.collider) || result.hitGround && hit.distance >= result.distance)
                {
                    continue;
                }

                result.hitGround = true;
                result.collider = hit.collider;
                result.point = hit.point;
                result.normal = hit.normal;
                result.distance = hit.distance;
            }

            return result;
        }

        private bool Ignores(Collider other)
            => other == null || other.isTrigger || other.gameObject == gameObject || ignoredColliders.Contains(other);

        private void UpdateCapsule()
        {
            if (capsule == null && !TryGetComponent(out capsule))
            {
                capsule = gameObject.AddComponent<CapsuleCollider>();
            }

            capsule.radius = _radius;
            capsule.height = _height;
            capsule.center = new Vector3(0f, _height * 0.5f, 0f);
        }
    }
}
