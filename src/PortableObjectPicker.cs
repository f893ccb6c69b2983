/*
 * Lets the player carry one physics object at a time. Pressing pick-up with empty hands raycasts
 * from the first-person camera and picks up a hit IPortableObject that allows it, unless it is the
 * body the character stands on; pressing again drops it. While the object is carried, FixedUpdate
 * steers its Rigidbody by velocity toward a point ahead of the head and by angular velocity toward
 * its axis-snapped pickup orientation turned by the view yaw. It drops the object if it stays too
 * far from that point. A forced drop from the object arrives through DropForced and uses the same
 * drop path. Initialize must provide the camera first.
 */
using EasyCharacterMovement;
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PortableObjectPicker : MonoBehaviour
    {
        [SerializeField]
        private CharacterMovement characterMovement;

        [SerializeField]
        private float pickUpDistance = 3f;

        [SerializeField]
        private float holdDistance = 2.5f;

        [SerializeField]
        private float positionSmoothTime = 0.02f;

        [SerializeField]
        private Transform head;

        [SerializeField]
        private LayerMaskAsset interactionLayers;

        [SerializeField]
        private float minPitch = -70;

        [SerializeField]
        private float maxPitch = 50;

        [SerializeField]
        private float breakDistanceThreshold = 1.5f;

        [SerializeField]
        private float breakTime = 0.3f;

        private FirstPersonCamera firstPersonCamera;

        /// <summary>
        /// The currently picked up object
        /// </summary>
        private IPortableObject currentObject;

        // Object forward and up vectors are snapped to the nearest axis to reduce rotation on physics collisions.
        // The move code always compensates against the forward/up vectors
        private Vector3 currentObjectForward;
        private Vector3 currentObjectUp;

        private bool isOverBreakThreshold;
        private float breakTimer;

        public event Action ObjectPickedUp;
        public event Action ObjectDropped;

        public bool IsCarrying => currentObject != null;

        private void Reset()
        {
            if (characterMovement == null)
            {
                characterMovement = GetComponent<CharacterMovement>();
            }
        }

        private void Update()
        {
            if (!PlayerInput.PickUp)
            {
                return;
            }

            if (currentObject == null)
            {
                // Pick up new object
                if (!Physics.Raycast(firstPersonCamera.GetRay(), out RaycastHit hitInfo, pickUpDistance,
                    interactionLayers.Mask, QueryTriggerInteraction.Ignore))
                {
                    return;
                }

                if (hitInfo.collider.TryGetComponent(out IPortableObject nextPortableObject)
                    && characterMovement.groundRigidbody != nextPortableObject.Rigidbody)
                {
                    PickUpObject(nextPortableObject);
                }
            }
            else if (currentObject != null)
            {
                // Drop current object
                DropCurrentObject();
            }
        }

        private void FixedUpdate()
        {
            if (currentObject != null)
            {
                MoveCurrentObject();
            }
        }

        public void Initialize(FirstPersonCamera firstPersonCamera)
        {
            this.firstPersonCamera = firstPersonCamera;
        }

        private void PickUpObject(IPortableObject portableObject)
        {
            // Blocked or already carried objects are ignored, and currentObject stays null.
            if (!portableObject.CanBeInteractedWith)
            {
                return;
            }

            currentObject = portableObject;

            Transform characterTransform = characterMovement.transform;
            // Orientations are stored relative to the character and snapped to axes. For example,
            // an object facing 30° right of the character's forward has local direction (0.5, 0,
            // 0.87), which is stored as (0, 0, 1).
            currentObjectForward = SnapToNearestAxis(characterTransform.InverseTransformDirection(currentObject.Rigidbody.transform.forward));
            currentObjectUp = SnapToNearestAxis(characterTransform.InverseTransformDirection(currentObject.Rigidbody.transform.up));

            // This subscription lets the object's ForceDrop, raised on overheat, on disable or
            // when a swap is prepared, end the carry through DropCurrentObject.
            portableObject.DropForced += DropCurrentObject;
            portableObject.OnPickedUp();

            ObjectPickedUp?.Invoke();
        }

        /// <summary>
        /// The unused parameter lets this method subscribe to DropForced directly; the null check
        /// makes a second call do nothing.
        /// </summary>
        private void DropCurrentObject(PortableObject _ = null)
        {
            if (currentObject == null)
            {
                return;
            }

            // Unsubscribing first means a later ForceDrop on this object no longer reaches this
            // picker.
            currentObject.DropForced -= DropCurrentObject;
            currentObject.OnDropped();
            currentObject = null;
            currentObjectForward = Vector3.forward;

            ObjectDropped?.Invoke();
        }

        private void MoveCurrentObject()
        {
            Rigidbody pickedUpRb = currentObject.Rigidbody;

            // A positive Euler pitch tilts forward downward, so with the defaults the hold point
            // stays between 70° above and 50° below the horizontal.
            float pitch = Mathf.Clamp(firstPersonCamera.Pitch, minPitch, maxPitch);
            float yaw = firstPersonCamera.Yaw;

            Quaternion look = Quaternion.Euler(pitch, yaw, 0);

            // The target is holdDistance (2.5 by default) from the head along the clamped view
            // direction.
            Vector3 newPos = head.position + (look * Vector3.forward) * holdDistance;

            // Move towards target position with a smooth "mass" feel
            Vector3 currentVelocity = pickedUpRb.velocity;
            // The position SmoothDamp returns is discarded and only its computed velocity is
            // applied, so the physics step moves the body and collisions can still stop it.
            Vector3.SmoothDamp(pickedUpRb.position, newPos, ref currentVelocity, positionSmoothTime);
            pickedUpRb.velocity = currentVelocity;

            // Rotate by the players view around the Y axis only
            Quaternion onlyHorizontalRotation = Quaternion.Euler(0, yaw, 0);
            Vector3 forward = onlyHorizontalRotation * currentObjectForward;
            Vector3 up = onlyHorizontalRotation * currentObjectUp;

            // Skip rotation if no rotation is needed
            var rotation = Quaternion.LookRotation(forward, up) * Quaternion.Inverse(pickedUpRb.rotation);
            rotation.ToAngleAxis(out float angle, out Vector3 axis);

            var targetAngular = Vector3.zero;
            // An infinite axis component marks a rotation with no usable axis; the body then gets
            // zero angular velocity.
            if (!float.IsInfinity(axis.x))
            {
                // Converts to the shorter turn in the opposite direction; for example, 270° about
                // +Y becomes 90° about -Y.
                if (angle > 180)
                {
                    angle = 360 - angle;
                    axis *= -1;
                }

                // Chosen to cover the whole angle in one fixed step, since Time.deltaTime inside
                // FixedUpdate is the fixed step. For example, 90° with a 0.02 s step gives
                // (π/2)/0.02 ≈ 78.5 rad/s, which the infinite maximum angular velocity set at
                // pick-up allows.
                targetAngular = (Mathf.Deg2Rad * angle) / Time.deltaTime * axis.normalized;
            }

            pickedUpRb.angularVelocity = targetAngular;

            // If the player moved to far away, the element should be dropped
            // Single frame spikes in distance can occur and do not indicate an actual softlock
            CheckBreakThreshold(newPos);
        }

        private void CheckBreakThreshold(Vector3 targetPosition)
        {
            // Measures how far the body is from its target point, not from the player.
            float distanceBetweenElementAndPlayer = Vector3.Distance(currentObject.Rigidbody.position, targetPosition);
            if (distanceBetweenElementAndPlayer > breakDistanceThreshold)
            {

                // The timer starts at breakTime on the first step over the threshold and drops by
                // one step each time. With 0.3 s and 0.02 s steps, the object is dropped on about
                // the sixteenth consecutive step beyond 1.5 units; any step back within range
                // resets the countdown.
                if (!isOverBreakThreshold)
                {
                    isOverBreakThreshold = true;
                    breakTimer = breakTime;
                }

                if (breakTimer <= 0)
                {
                    isOverBreakThreshold = false;
                    DropCurrentObject();
                }

                breakTimer -= Time.deltaTime;
            }
            else
            {
                isOverBreakThreshold = false;
            }
        }

        /// <summary>
        /// Returns the signed unit axis of the largest component, and ties fall through to Z. For
        /// example, (0.7, 0.7, 0) gives (0, 0, 1), because Mathf.Sign(0) is 1.
        /// </summary>
        private static Vector3 SnapToNearestAxis(Vector3 direction)
        {
            float absX = Mathf.Abs(direction.x);
            float absY = Mathf.Abs(direction.y);
            float absZ = Mathf.Abs(direction.z);

            if (absX > absY && absX > absZ)
                return new Vector3(Mathf.Sign(direction.x), 0f, 0f);
            else if (absY > absX && absY > absZ)
                return new Vector3(0f, Mathf.Sign(direction.y), 0f);
            else
                return new Vector3(0f, 0f, Mathf.Sign(direction.z));
        }
    }
}
