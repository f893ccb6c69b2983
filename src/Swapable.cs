/*
 * Implements a swappable object that moves through a rigidbody and plays material, particle and
 * sound effects around each swap. Preparation captures the rigidbody's motion, brings it to rest,
 * then fades its materials out by tweening a shader progress value to 1. Finalization restores or
 * zeroes the motion and fades the materials back in with the swap offset set, while cancellation
 * fades back without moving. All material tweens run through one shared sequence that each effect
 * replaces, and the object flags itself as respawning while it is removed or respawned.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Prinetix.Swaperoo
{

    public class Swapable : SwapableBase, IRespawnable, IRespawnListener
    {
        public override bool Reswapable => reswapable;
        public override bool PlayerSwapable => playerSwapable;
        public override bool Respawning => respawning;

        [SerializeField] protected ObjectSwapSettings VFXSettings;

        public Mesh BarrierWrapMesh;

        [SerializeField] private MeshRenderer[] visualMeshRenderers;
        private List<Material> _materialInstances;
        /// <summary>
        /// Built on first use from each renderer's materials array, which in Unity yields
        /// per-renderer material instances, so shader changes here affect only this object. An
        /// unset renderer array gives an empty list.
        /// </summary>
        protected List<Material> materialInstances => _materialInstances ?? (_materialInstances = GetMaterialInstances(visualMeshRenderers));

        private bool respawning;

        [SerializeField] private AK.Wwise.Event swapAppearEvent;
        [SerializeField] private AK.Wwise.Event swapDisappearEvent;
        [SerializeField] private bool reswapable;
        [SerializeField] private bool playerSwapable;
        [SerializeField] private bool resetRigidbodyAfterSwap;

        /// <summary>
        /// Every position read and write goes through this rigidbody, not through this object's own
        /// transform.
        /// </summary>
        [SerializeField] private Rigidbody swapPositionTarget;
        [SerializeField, Tooltip("The collider used to determine the swap offset.")] private Collider swapOffsetCollider;

        [SerializeField] private ObjectSwapSettings BossSpawnSettings;

        protected Rigidbody SwapPositionTarget => swapPositionTarget;


        #region Lifecycle

        private void OnDestroy()
        {
            sequence.Stop();
        }

        #region External Rigidbody Stats
        
        /// <summary>
        /// Snapshot of a rigidbody's velocities and drag values; with atRest the velocities are
        /// stored as zero while drag is kept.
        /// </summary>
        private struct RigidbodyStats
        {
            private readonly Vector3 velocity;
            private readonly Vector3 angularVelocity;
            private readonly float drag;
            private readonly float angularDrag;

            public RigidbodyStats(Rigidbody target, bool atRest = false)
            {
                velocity = atRest ? Vector3.zero : target.velocity;
                angularVelocity = atRest ? Vector3.zero : target.angularVelocity;
                drag = target.drag;
                angularDrag = target.angularDrag;
            }

            public void ApplyStats(Rigidbody target)
            {
                // Velocities are only written to non-kinematic bodies; drag values are applied
                // either way.
                if (!target.isKinematic)
                {
                    target.velocity = velocity;
                    target.angularVelocity = angularVelocity;
                }
                target.drag = drag;
                target.angularDrag = angularDrag;
            }
        }
        /// <summary>
        /// Motion captured at PrepareSwap, restored at finalize unless resetRigidbodyAfterSwap is
        /// set.
        /// </summary>
        private RigidbodyStats beforeSwapState;
        /// <summary>
        /// Zero velocities with the body's own drag, taken when a swap is prepared. Applying it
        /// brings the body to rest.
        /// </summary>
        private RigidbodyStats restState;

        #endregion
        #endregion


        #region ISwapable

        public override Vector3 GetObjectPosition() => swapPositionTarget.position;

        public override Vector3 GetSwapOffset()
        {
            if (swapOffsetCollider != null)
            {
                var origin = GetObjectPosition();
                // Casts from 100 units below the position straight up, for up to 100 units,
                // against this collider alone, and returns the vector from the position to the
                // surface hit. Example: position (0, 5, 0) and a collider bottom at y = 4 give a
                // hit 99 units along and an offset of (0, -1, 0). A collider not reached within
                // that span gives zero.
                var point = origin + Vector3.down * 100;
                var ray = new Ray(point, Vector3.up);
                if (swapOffsetCollider.Raycast(ray, out RaycastHit hit, 100))
                {
                    return hit.point - origin;
                }
            }
            return Vector3.zero;
        }

        protected override void SetObjectPosition(Vector3 targetPosition)
        {
            swapPositionTarget.position = targetPosition;
            // Moves the transform as well, so the object appears at the target immediately rather
            // than after the next physics step.
            swapPositionTarget.transform.position = targetPosition;
        }

        public override IEnumerator PrepareSwap()
        {
            yield return base.PrepareSwap();
            // Captured after the base marks the swap as running and before the rest state stops
            // the body.
            beforeSwapState = new RigidbodyStats(SwapPositionTarget);
            restState = new RigidbodyStats(SwapPositionTarget, atRest: true);
            restState.ApplyStats(SwapPositionTarget);

            if (VFXSettings != null)
            {
                // Awaited, so preparation does not finish until the select delay and the fade-out
                // tween have completed.
                yield return PlayPrepareVFX(VFXSettings, materialInstances);
            }
        }

        public override IEnumerator FinalizeSwap(Vector3 targetPositionAdaptation)
        {
            yield return base.FinalizeSwap(targetPositionAdaptation);
            if (resetRigidbodyAfterSwap)
            {
                restState.ApplyStats(SwapPositionTarget);
            }
            else
            {
                beforeSwapState.ApplyStats(SwapPositionTarget);
            }
            if (VFXSettings != null)
            {
                // Not awaited: finalization returns while the fade-in is still running.
                PlayFinalizeVFX(VFXSettings, materialInstances, targetPositionAdaptation);
            }
        }

        public override void CancelSwap()
        {
            base.CancelSwap();
            if (VFXSettings != null)
            {
                CancelVFX(VFXSettings, materialInstances);
            }
        }

        #endregion

        #region Visual Effects

        private IEnumerator PlayPrepareVFX(ObjectSwapSettings VFXSettings, List<Material> materialInstances)
        {
            // The sound and particles start only after the select delay.
            yield return new WaitForSeconds(VFXSettings.SelectDelay);

            swapDisappearEvent.Post(gameObject);
            InstantiateVFX(VFXSettings.PrepareVFX);

            sequence.Stop();
            sequence = DOTween.Sequence();
            foreach (var material in materialInstances)
            {
                // The offset is cleared while fading out; finalize sets it to the adaptation
                // passed in before fading in.
                SetMaterialSwapOffset(material, Vector4.zero);
                SetSwapColor(material, VFXSettings);
                // All materials fade together because each tween is joined into the same sequence.
                sequence.Join(TweenMaterialProgress(material, 1, VFXSettings.Duration).SetEase(VFXSettings.CurvePrepareSwap));
            }
            yield return sequence.WaitForCompletion();
        }

        private void PlayFinalizeVFX(ObjectSwapSettings VFXSettings, List<Material> materials, Vector3 swapOffset)
        {
            swapAppearEvent.Post(gameObject);
            InstantiateVFX(VFXSettings.FinalizeVFX);

            sequence.Stop();
            sequence = DOTween.Sequence();
            foreach (Material material in materials)
            {
                SetMaterialSwapOffset(material, swapOffset);
                SetSwapColor(material, VFXSettings);
                sequence.Join(TweenMaterialProgress(material, 0, VFXSettings.Duration).SetEase(VFXSettings.CurveFinalizeSwap));
            }
        }

        private void CancelVFX(ObjectSwapSettings VFXSettings, List<Material> materials)
        {
            sequence.Stop();
            sequence = DOTween.Sequence();
            foreach (var material in materials)
            {
                // Fades back to 0 linearly over the cancel duration, with no sound, particles or
                // offset change.
                sequence.Join(TweenMaterialProgress(material, 0, VFXSettings.CancelDuration).SetEase(Ease.Linear));
            }
        }

        private void InstantiateVFX(ParticleSystem[] effects)
        {
            var parent = SwapPositionTarget.transform;
            foreach (var effect in effects)
            {
                // Parented to the rigidbody's transform, so the effects follow the object.
                Instantiate(effect, parent.position, Quaternion.identity, parent);
            }
        }

        protected void PlayBossSpawnAnimation()
        {
            // Objects without boss spawn settings skip this animation.
            if (BossSpawnSettings == null)
            {
                return;
            }
            sequence.Stop();
            sequence = DOTween.Sequence();
            foreach (var material in materialInstances)
            {
                SetSwapColor(material, BossSpawnSettings);
                // Starts each material fully faded at 1 and fades it in to 0 while the object
                // scales to 1.
                sequence.Join(material.DOFloat(0, "_SwapProgress", BossSpawnSettings.Duration).From(1).SetEase(BossSpawnSettings.CurveFinalizeSwap));
            }
            sequence.Join(transform.DOScale(1, BossSpawnSettings.Duration)).SetEase(BossSpawnSettings.CurveFinalizeSwap);
        }
        #endregion

        #region DOTween Helper

        private List<Material> GetMaterialInstances(MeshRenderer[] renderers)
        {
            var materials = new List<Material>();
            if (renderers != null)
            {
                foreach (var renderer in renderers)
                {
                    // Each renderer contributes every one of its material slots.
                    foreach (var material in renderer.materials)
                    {
                        materials.Add(material);
                    }
                }
            }
            return materials;
        }

        protected static void SetSwapColor(Material material, ObjectSwapSettings swapSettings)
        {
            material.SetColor("_SwapColor", swapSettings.SwapColor);
        }

        private static void SetMaterialSwapOffset(Material material, Vector3 offset)
        {
            material.SetVector("_SwapOffset", offset);
        }

        protected static Tween TweenMaterialProgress(Material material, float endValue, float duration)
        {
            return material.DOFloat(endValue, "_SwapProgress", duration);
        }
        #endregion
        #region IRespawnable

        /// <summary>
        /// Shared by all effect methods; each one stops the previous sequence and replaces it, and
        /// OnDestroy stops it.
        /// </summary>
        protected Sequence sequence;

        public System.Action<IRespawnable> Respawned { get; set; }

        public void OnRespawn()
        {
            // Left set, because the object is deactivated and destroyed afterwards.
            respawning = true;
            var respawnObjectAnimation = GetComponentInChildren<RespawnObjectAnimation>();

            if (respawnObjectAnimation)
            {
                // With a despawn animation, removal waits for it to complete; otherwise the object
                // is removed at once.
                respawnObjectAnimation.DespawnWithAnimation()
                    .OnComplete(() => {
                        gameObject.SetActive(false);
                        Destroy(gameObject, 1); // Delayed destruction to not disrupt objects using FSM withing animation callbacks.
                    });
            }
            else
            {
                gameObject.SetActive(false);
                Destroy(gameObject, 1); // Delayed destruction to not disrupt objects using FSM withing animation callbacks.
            }
        }

        #endregion
        #region IRespawnListener

        public IEnumerator OnSpawnFromRespawner(Respawner respawner)
        {
            respawning = true;
            // Respawning stays true while any respawn animation in the children plays and is
            // cleared afterwards.
            var respawnObjectAnimation = GetComponentInChildren<RespawnObjectAnimation>();

            if (respawnObjectAnimation)
            {
                yield return respawnObjectAnimation.RespawnWithAnimation(respawner);
            }
            respawning = false;
        }

        #endregion
    }
}
