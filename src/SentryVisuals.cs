/*
 * Shows a sentry's state through head rotation, a stretched laser, a hit effect, an animator,
 * sparks and sound events. It subscribes to the sentry's target and suppression events while
 * enabled. Update then either idles the head and hides the beam, or aims the head and beam at the
 * current target. The beam sound flag makes start and stop sounds post once per transition.
 */
using UnityEngine;
using UnityEngine.VFX;

namespace Prinetix.Swaperoo
{
	public class SentryVisuals : MonoBehaviour
	{
		[SerializeField] private Sentry sentry;
		[SerializeField] private Transform laserPivot;
		[SerializeField] private Transform HitVFX;
		[SerializeField] private Transform SentryHead;

		[SerializeField] private MeshRenderer[] glowingRenderer;
		[SerializeField] private MeshRenderer[] laserRenderer;
		private Material[] laserMaterial;

		[SerializeField] private Animator animator;
		[SerializeField] private ParticleSystem suppressionSparks;

		[SerializeField] private AK.Wwise.Event beamStartEvent;
		[SerializeField] private AK.Wwise.Event beamStopEvent;
		[SerializeField] private AK.Wwise.Event stunStartEvent;
		[SerializeField] private AK.Wwise.Event stunStopEvent;
		[SerializeField] private AK.Wwise.Event alertEvent;

		[SerializeField] private float IdleHeadRotationSpeedInAnglePerSecond = 60;

		private static readonly int LaserLengthID = Shader.PropertyToID("_LaserLength");

		private Material glowMaterial;

		/// <summary>
		/// This is set only through the TargetChanged event. A null value puts Update into the idle
		/// branch.
		/// </summary>
		private ISentryTarget currentTarget;

		/// <summary>
		/// This keeps the start and stop events paired, because Update calls both methods every
		/// frame.
		/// </summary>
		private bool beamSoundActive;

		private void OnEnable()
		{
			sentry.TargetChanged += OnTargetChanged;
			sentry.SuppressedStarted += OnSuppressedStarted;
			sentry.SuppressedStopped += OnSuppressedStopped;

			// Reading .material gives the first renderer an instance. Assigning that one instance
			// to every renderer makes them share it. At least one glowing renderer is required.
			glowMaterial = glowingRenderer[0].material;

			foreach (var meshRenderer in glowingRenderer)
			{
				meshRenderer.material = glowMaterial;
			}

			laserMaterial = new Material[laserRenderer.Length];

			for (int i = 0; i < laserMaterial.Length; i++)
			{
				// Each laser renderer gets its own material instance, which is stored so the laser
				// length can be set every frame.
				laserMaterial[i] = laserRenderer[i].material;
			}
		}

		private void OnSuppressedStarted()
		{
			// These parameter names must match the animator controller exactly as spelled.
			animator.SetBool("Surpressed", true);
			animator.SetTrigger("StartSurpressed");

			// Resetting time restarts the sparks from the beginning, even if they were already
			// playing.
			suppressionSparks.time = 0;
			suppressionSparks.Play();
			stunStartEvent.Post(gameObject);
		}

		private void OnSuppressedStopped()
		{
			animator.SetBool("Surpressed", false);
			suppressionSparks.Stop();
			stunStopEvent.Post(gameObject);
		}

		private void OnDisable()
		{
			sentry.TargetChanged -= OnTargetChanged;
			sentry.SuppressedStarted -= OnSuppressedStarted;
			sentry.SuppressedStopped -= OnSuppressedStopped;
			StopBeamSound();
			// The stun stop event is posted on every disable, whether or not a stun was running.
			stunStopEvent.Post(gameObject);
		}

		private void Update()
		{
			if (currentTarget == null || sentry.Suppressed || sentry.Disabled)
			{
				// The head keeps spinning when there is no target or the sentry is disabled, but
				// it holds still while suppressed. At 60 degrees per second and a 0.02 s frame, it
				// turns 1.2 degrees.
				if (!sentry.Suppressed)
				{
					SentryHead.forward = Quaternion.Euler(0f, IdleHeadRotationSpeedInAnglePerSecond * Time.deltaTime, 0f) * SentryHead.forward;
				}
				laserPivot.gameObject.SetActive(false);
				HitVFX.gameObject.SetActive(false);
				StopBeamSound();
				return;
			}

			StartBeamSound();

			var toTarget = currentTarget.Position - SentryHead.position;
			// Dropping the vertical part keeps the head turning only around the up axis.
			var lookDirection = Vector3.ProjectOnPlane(toTarget, Vector3.up);
			
			// The Slerp factor is 30 × deltaTime, so at 60 fps the head closes half the gap each
			// frame. Frames of about 0.033 s or longer snap it fully, since Vector3.Slerp clamps
			// the factor at 1.
			SentryHead.forward = Vector3.Slerp(SentryHead.forward, lookDirection, 30 * Time.deltaTime);

			var localScale = Vector3.one;
			// The beam is scaled along z to reach the sentry's hit position, while it is aimed at
			// the target. For example, a hit 5 units away gives a z scale of 5.
			var length = (sentry.HitPosition - laserPivot.position).magnitude;
			localScale.z = length;

			laserPivot.localScale = localScale;
			laserPivot.forward = toTarget;
			laserPivot.gameObject.SetActive(true);

			HitVFX.position = sentry.HitPosition;
			HitVFX.forward = toTarget;
			HitVFX.gameObject.SetActive(true);
			
			UpdateLaserMaterials(length);
		}

		/// <summary>
		/// Sends the same length to every laser material instance, so shaders that use _LaserLength
		/// stay in step with the mesh scale.
		/// </summary>
		private void UpdateLaserMaterials(float laserLength)
		{
			for (int i = 0; i < laserMaterial.Length; i++)
			{
				laserMaterial[i].SetFloat(LaserLengthID, laserLength);
			}
		}

		private void OnTargetChanged(ISentryTarget target)
		{
			currentTarget = target;
		}

		private void StartBeamSound()
		{
			if (!beamSoundActive)
			{
				beamStartEvent.Post(gameObject);
				alertEvent.Post(gameObject);
				beamSoundActive = true;
			}
		}

		private void StopBeamSound()
		{
			if (beamSoundActive)
			{
				beamStopEvent.Post(gameObject);
				beamSoundActive = false;
			}
		}
	}
}
