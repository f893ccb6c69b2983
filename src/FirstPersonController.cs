/*
 * Moves a first-person character through the CharacterMovement component once per physics step.
 * Update samples move and jump input each frame. A coroutine that resumes after each fixed update
 * turns that input into a body rotation taken from the camera's yaw, a smoothed horizontal
 * velocity, and a vertical velocity with gravity, jumping and coyote time. Nothing runs until
 * Initialize supplies the camera, and jumpBehaviourCallback has to be set before a jump request
 * reaches the ground check.
 */
using EasyCharacterMovement;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    [RequireComponent(typeof(CharacterMovement))]
    public class FirstPersonController : MonoBehaviour
    {
        public bool UpdateCharacterMovement { get; set; } = true;

        [SerializeField] private float movementSpeed = 5f;
        [SerializeField] private float groundAcceleration = 10f;
        [SerializeField] private float airAcceleration = 1f;
        [SerializeField] private float gravity = -9.81f;
        [SerializeField] private float jumpHeight = 1f;
        [SerializeField] private float coyoteTime = 0.1f;

        [SerializeField] private Collider[] ignoredColliders;
        [SerializeField] private Transform cameraTarget;

        private CharacterMovement controller;
        private FirstPersonCamera firstPersonCamera;
        private Coroutine lateFixedUpdateRoutine;
        private bool initialized;

        private Vector3 moveInput;
        private bool jumpRequested;
        private float coyoteTimer;

        public JumpBehaviourCallback jumpBehaviourCallback { get; set; }

        public Transform CameraTarget => cameraTarget;

        private void Awake()
        {
            controller = GetComponent<CharacterMovement>();
        }

        private void OnEnable()
        {
            // Stopping any running routine first keeps a single routine alive across repeated
            // enables.
            if (lateFixedUpdateRoutine != null)
                StopCoroutine(lateFixedUpdateRoutine);

            lateFixedUpdateRoutine = StartCoroutine(LateFixedUpdateRoutine());

            // The capsule ignores these colliders only while the component is enabled; OnDisable
            // turns collision with them back on.
            foreach(var collider in ignoredColliders)
            {
                controller.CapsuleIgnoreCollision(collider, true);
            }
        }
        
        private void OnDisable()
        {
            if (lateFixedUpdateRoutine != null)
            {
                StopCoroutine(lateFixedUpdateRoutine);
                lateFixedUpdateRoutine = null;
            }

            foreach(var collider in ignoredColliders)
            {
                controller.CapsuleIgnoreCollision(collider, false);
            }   
        }

        public void Initialize(FirstPersonCamera firstPersonCamera)
        {
            this.firstPersonCamera = firstPersonCamera;
            coyoteTimer = coyoteTime;
            initialized = true;
        }

        /// <summary>
        /// The camera rotation is set first because UpdateRotation reads the body's yaw from the
        /// camera.
        /// </summary>
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            controller.SetPosition(position, false);
            firstPersonCamera.SetRotation(rotation);
            UpdateRotation();
        }

        private void Update()
        {
            if (!initialized)
                return;

            moveInput = new Vector3(PlayerInput.Move.x, 0, PlayerInput.Move.y);

            // The request is latched rather than overwritten, so a press on a frame with no
            // physics step still reaches the next step, which clears it.
            if (PlayerInput.Jump)
                jumpRequested = true;
        }

        private System.Collections.IEnumerator LateFixedUpdateRoutine()
        {
            // One WaitForFixedUpdate instance is reused; each yield resumes after the physics step
            // of a fixed update.
            WaitForFixedUpdate waitForFixedUpdate = new();

            while (true)
            {
                yield return waitForFixedUpdate;
                OnLateFixedUpdate();
            }
        }

        private void OnLateFixedUpdate()
        {
            if (!initialized)
                return;

            if (UpdateCharacterMovement)
            {
                UpdateRotation();
                UpdateVelocity();
            }
        }

        private void UpdateRotation()
        {
            controller.SetRotation(Quaternion.Euler(0, firstPersonCamera.Yaw, 0));
        }

        private void UpdateVelocity()
        {
            Vector3 velocity = controller.velocity;
            float deltaTime = Time.deltaTime;

            UpdateHorizontalVelocity(ref velocity, deltaTime);
            UpdateVerticalVelocity(ref velocity, deltaTime);

            controller.velocity = velocity;
            controller.Move(0);
        }

        private void UpdateHorizontalVelocity(ref Vector3 currentVelocity, float deltaTime)
        {
            Vector3 horizontalVelocity = new Vector3(currentVelocity.x, 0, currentVelocity.z);
            Vector3 targetVelocity = transform.rotation * moveInput * movementSpeed;

            float acceleration = controller.isGrounded ? groundAcceleration : airAcceleration;
            // Lerp closes a share of the gap to the target each step. With a 0.02 s step, the
            // ground rate 10 closes 20 percent and the air rate 1 closes 2 percent, so steering in
            // the air is slower; Lerp caps the share at 1.
            Vector3 newHorizontalVelocity = Vector3.Lerp(horizontalVelocity, targetVelocity, deltaTime * acceleration);

            currentVelocity = new Vector3(newHorizontalVelocity.x, currentVelocity.y, newHorizontalVelocity.z);
        }

        private void UpdateVerticalVelocity(ref Vector3 currentVelocity, float deltaTime)
        {
            float verticalVelocity = currentVelocity.y;

            // Gravity is added only in the air, so a grounded character keeps whatever vertical
            // velocity it already had.
            if (controller.isGrounded)
            {
                coyoteTimer = coyoteTime;
            }
            else
            {
                verticalVelocity += gravity * deltaTime;
                coyoteTimer -= deltaTime;
            }

            if (jumpRequested && IsGroundValidForJump())
            {
                controller.PauseGroundConstraint(0.1f);
                // This launch speed reaches jumpHeight under gravity: with -9.81 and 1 it is
                // sqrt(19.62), about 4.43 upward.
                verticalVelocity = Mathf.Sqrt(-2f * gravity * jumpHeight);
                // The jump uses up the coyote time, so it gives no second jump in the air.
                coyoteTimer = 0;
            }

            // Cleared on every step whether or not a jump happened, so a press that could not jump
            // is not saved for later.
            jumpRequested = false;

            currentVelocity.y = verticalVelocity;
        }

        private bool IsGroundValidForJump()
        {
            FindGroundResult currentGroundResult = controller.currentGround;
            bool validState = controller.isGrounded || coyoteTimer > 0;
            // The current ground collider goes to the callback, which has the final say on whether
            // this surface allows a jump.
            return validState && jumpBehaviourCallback.Invoke(currentGroundResult.collider);
        }

        public delegate bool JumpBehaviourCallback(Collider collider);
    }
}
