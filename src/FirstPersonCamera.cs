/*
 * Turns look input into a first-person camera orientation and keeps the camera on a target
 * transform. Initialize stores the target, takes its yaw, hands itself to the aim assist and
 * applies four runtime options, applying each again whenever it changes. LateUpdate scales look
 * input by sensitivity, lets the aim assist adjust it, applies the axis inversions and writes
 * Pitch and Yaw to the transform. The same position and forward direction serve as the
 * IRaycastSource ray, and the object asks for a locked cursor while it is enabled.
 */
using Cinemachine;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class FirstPersonCamera : MonoBehaviour, IRaycastSource
    {
        [SerializeField] private AimAssist aimAssist;
        [SerializeField] private CinemachineVirtualCamera virtualCamera;
        [SerializeField] private float minPitch = -90f;
        [SerializeField] private float maxPitch = 90f;

        private Transform target;
        private Vector2 lookInput;
        private float sensitivity = 1f;
        private bool invertXAxis;
        private bool invertYAxis;

        private const string FieldOfViewOptionId = "FieldOfView";
        private const string SensitivityOptionId = "CameraSensitivity";
        private const string InvertXAxisOptionId = "InvertCameraXAxis";
        private const string InvertYAxisOptionId = "InvertCameraYAxis";

        public float Pitch { get; private set; }
        public float Yaw { get; private set; }

        public void Initialize(Transform target)
        {
            this.target = target;
            // Only yaw is taken from the target; Pitch keeps its current value, which is zero on a
            // fresh instance.
            Yaw = target.rotation.eulerAngles.y;
            aimAssist.Initialize(this);

            RuntimeOptions.AddOptionChangedListener(FieldOfViewOptionId, OnFieldOfViewOptionChanged);
            // Each handler runs once right after it is registered, so the current option value
            // applies without waiting for a change.
            OnFieldOfViewOptionChanged();

            RuntimeOptions.AddOptionChangedListener(SensitivityOptionId, OnSensitivityChanged);
            OnSensitivityChanged();

            RuntimeOptions.AddOptionChangedListener(InvertXAxisOptionId, OnInvertXAxisChanged);
            OnInvertXAxisChanged();

            RuntimeOptions.AddOptionChangedListener(InvertYAxisOptionId, OnInvertYAxisChanged);
            OnInvertYAxisChanged();
        }

        private void OnDestroy()
        {
            RuntimeOptions.RemoveOptionChangedListener(FieldOfViewOptionId, OnFieldOfViewOptionChanged);
            RuntimeOptions.RemoveOptionChangedListener(SensitivityOptionId, OnSensitivityChanged);
            RuntimeOptions.RemoveOptionChangedListener(InvertXAxisOptionId, OnInvertXAxisChanged);
            RuntimeOptions.RemoveOptionChangedListener(InvertYAxisOptionId, OnInvertYAxisChanged);
        }

        /// <summary>
        /// eulerAngles reports 0 to 360, so a pitch of 350 stays 350 here and becomes -10 through
        /// ClampAngle on the next LateUpdate.
        /// </summary>
        public void SetRotation(Quaternion rotation)
        {
            Vector3 euler = rotation.eulerAngles;
            Pitch = euler.x;
            Yaw = euler.y;
        }

        private void OnEnable() => CursorController.AddCursorModeRequest(this, CursorLockMode.Locked);
        private void OnDisable() => CursorController.RemoveCursorModeRequest(this);

        private void LateUpdate()
        {
            lookInput = PlayerInput.Look;

            Vector2 lookVelocity = lookInput * sensitivity;
            lookVelocity = aimAssist.AdjustLookVelocity(lookVelocity);

            float pitchDelta = lookVelocity.y;
            if (invertYAxis)
            {
                pitchDelta *= -1;
            }
            // Positive vertical input lowers Pitch, and a negative Euler x tilts the view up.
            // Example: input (2, 1) at sensitivity 0.5 gives (1, 0.5) before aim assist, so Pitch
            // drops by 0.5 and Yaw grows by 1.
            Pitch -= pitchDelta;
            Pitch = ClampAngle(Pitch, minPitch, maxPitch);

            float yawDelta = lookVelocity.x;
            if (invertXAxis)
            {
                yawDelta *= -1;
            }
            Yaw += yawDelta;
            Yaw = ClampAngle(Yaw);

            // Position is copied each LateUpdate instead of parenting, which runs after the
            // frame's physics steps and updates, so the camera uses the target's latest position.
            transform.position = target.position;
            transform.rotation = Quaternion.Euler(Pitch, Yaw, 0);
        }

        public Ray GetRay() => new(transform.position, transform.forward);

        /// <summary>
        /// Wraps by at most one turn, so angles from -540 to 540 come back within -180 to 180, then
        /// clamps to the range. With the defaults it only wraps, turning a yaw of 190 into -170.
        /// </summary>
        private static float ClampAngle(float angle, float min = -180f, float max = 180f)
        {
            if (angle < -180f)
            {
                angle += 360f;
            }
            else if (angle > 180f)
            {
                angle -= 360f;
            }

            return Mathf.Clamp(angle, min, max);
        }

        #region RuntimeOptions
        private void OnFieldOfViewOptionChanged()
        {
            // Get field of view from runtime options and apply it to virtual camera
            if (RuntimeOptions.TryGetOption(FieldOfViewOptionId, out Option<int> fieldOfView))
                virtualCamera.m_Lens.FieldOfView = fieldOfView.Value;

            // If the option is missing, the lens keeps its current field of view, and the log
            // reports that value.
            Debug.Log($"[{nameof(FirstPersonCamera)}] Field of View set to {virtualCamera.m_Lens.FieldOfView}");
        }

        private void OnSensitivityChanged()
        {
            // Get camera sensitivity from runtime options and apply it to sensitivity
            if (RuntimeOptions.TryGetOption(SensitivityOptionId, out Option<float> sens))
                sensitivity = sens.Value;

            Debug.Log($"[{nameof(FirstPersonCamera)}] Sensitivity set to {sensitivity}");
        }

        private void OnInvertXAxisChanged()
        {
            if (RuntimeOptions.TryGetOption(InvertXAxisOptionId, out Option<bool> invert))
                invertXAxis = invert.Value;

            Debug.Log($"[{nameof(FirstPersonCamera)}] Invert X axis: {invertXAxis}");
        }

        private void OnInvertYAxisChanged()
        {
            if (RuntimeOptions.TryGetOption(InvertYAxisOptionId, out Option<bool> invert))
                invertYAxis = invert.Value;

            Debug.Log($"[{nameof(FirstPersonCamera)}] Invert Y axis: {invertYAxis}");
        }
        #endregion
    }
}
