/*
 * Plays an object's rise out of a respawner and its shrink on despawn. RespawnWithAnimation builds
 * one DOTween sequence and yields until it completes. The sequence first raises AnimationStarted
 * and sets Animating. It then parents the rigidbody to the respawner as a kinematic body and
 * raises it from fully below its resting height during physics steps. Next it restores the parent
 * and physics and fades the shader's progress from 1 to 0, then raises AnimationEnded.
 * DespawnWithAnimation disables colliders, freezes the body, stops that sequence and returns a
 * 0.25 second scale-to-zero tween. Both methods share the sequence field.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class RespawnObjectAnimation : MonoBehaviour
    {
        [SerializeField] private Rigidbody swapableRigidbody;
        [SerializeField] private MeshRenderer meshRenderer;
        [SerializeField] private float duration = 1.0f;
        [SerializeField] private float fadeOutTime = 0.5f;

        private static readonly int RespawnerPositionID = Shader.PropertyToID("_RespawnerPosition");
        private static readonly int RespawnerProgressID = Shader.PropertyToID("_RespawnerProgress");
        private Material material;
        /// <summary>
        /// The running respawn or despawn sequence; each call replaces it.
        /// </summary>
        private Sequence sequence;
        /// <summary>
        /// The parent the rigidbody had before being moved under a respawner, put back by
        /// ReleaseRigidbody.
        /// </summary>
        private Transform savedParentTransform;
        
        public event Action AnimationStarted;
        public event Action AnimationEnded;
        
        public bool Animating { get; private set; }

        public IEnumerator RespawnWithAnimation(Respawner respawner)
        {
            // Tweens later joined to the sequence start alongside this opening callback, so the
            // start event fires as the rise begins.
            sequence = DOTween.Sequence();
            sequence.AppendCallback(() =>
            {
                Animating = true;
                AnimationStarted?.Invoke();
            });
            // Parenting to the respawner comes first, so the local positions read below are
            // measured against the respawner.
            ControlRigidbody(respawner);
            // SetupMaterial also creates the cached material that the fade tween below is built
            // on, so it must run before that tween.
            SetupMaterial(respawner.transform.position);

            // The end pose lifts the object by the bounds minimum so its lowest point sits at the
            // original height. The start pose lowers it by the bounds maximum so it begins fully
            // below. Both are the world bounds' heights over the pivot, so scale and rotation count.
            Vector3 respawnPosition = transform.localPosition;
            // Example: pivot at world y 2 with bounds from 1.5 to 2.5 gives an end pose 0.5 higher
            // and a start pose 0.5 lower than the current local height.
            respawnPosition.y -= meshRenderer.bounds.min.y - transform.position.y;
            Vector3 respawnStartPosition = transform.localPosition;
            respawnStartPosition.y -= meshRenderer.bounds.max.y - transform.position.y;
            SetLocalRigidBodyPosition(respawnStartPosition);
            // Position is tweened in parent space and converted with the parent's current
            // transform on every step, so the rise follows the respawner if it moves. Fixed update
            // keeps the rise in step with physics.
            var objectRespawnTween = DOTween.To(
                    LocalRigidBodyPosition,
                    SetLocalRigidBodyPosition,
                    respawnPosition,
                    duration)
                .From(respawnStartPosition)
                .SetEase(Ease.InQuad)
                .SetUpdate(UpdateType.Fixed);
            var fadeOut = material
                .DOFloat(0.0f, RespawnerProgressID, fadeOutTime)
                .From(1f);

            sequence.Join(objectRespawnTween);
            // The rigidbody is released before the fade, so physics resumes while the shader
            // effect is still fading out.
            sequence.AppendCallback(() => ReleaseRigidbody(respawner));
            sequence.Append(fadeOut);
            sequence.AppendCallback(() =>
            {
                Animating = false;
                AnimationEnded?.Invoke();
            });

            // Callers run this as a coroutine; it resumes once every appended step, including the
            // end callback, has run.
            yield return sequence.WaitForCompletion();
        }

        /// <summary>
        /// Writes both the transform and the rigidbody position, so the kinematic body and its
        /// transform agree at once instead of after the next physics step.
        /// </summary>
        private void SetLocalRigidBodyPosition(Vector3 localPosition)
        {
            Vector3 globalPosition = swapableRigidbody.transform.parent == null
                ? localPosition
                : swapableRigidbody.transform.parent.TransformPoint(localPosition);
            swapableRigidbody.transform.position = globalPosition;
            swapableRigidbody.position = globalPosition;
        }

        private Vector3 LocalRigidBodyPosition()
        {
            return swapableRigidbody.transform.parent == null
                ? swapableRigidbody.position
                : swapableRigidbody.transform.parent.InverseTransformPoint(swapableRigidbody.position);
        }

        /// <summary>
        /// Callers get the sequence back to wait on or chain; collider disabling and freezing
        /// happen immediately, not when the tween starts.
        /// </summary>
        public Tween DespawnWithAnimation()
        {
            var colliders = GetComponents<Collider>();
            foreach (var col in colliders)
            {
                col.enabled = false;
            }
            // Passing null only makes the body kinematic; its parent is left as it is.
            ControlRigidbody(null);
            sequence.Stop();
            sequence = DOTween.Sequence();
            var scale = transform.DOScale(Vector3.zero, 0.25f);
            sequence.Join(scale);
            return sequence;
        }

        /// <summary>
        /// With a respawner the current parent is saved before reparenting; either way the body
        /// becomes kinematic so tweens can move it.
        /// </summary>
        private void ControlRigidbody(Respawner respawner)
        {
            if (respawner)
            {
                savedParentTransform = swapableRigidbody.transform.parent;
                swapableRigidbody.transform.SetParent(respawner.transform);
            }
            swapableRigidbody.isKinematic = true;
        }

        /// <summary>
        /// Angular velocity is always cleared. Linear velocity is copied from the respawner's
        /// parent rigidbody when there is one, so the object keeps moving with it; otherwise it is
        /// zeroed.
        /// </summary>
        private void ReleaseRigidbody(Respawner respawner)
        {
            swapableRigidbody.transform.SetParent(savedParentTransform);
            swapableRigidbody.isKinematic = false;
            swapableRigidbody.angularVelocity = Vector3.zero;
            if (respawner.ParentRigidbody == null)
            {
                swapableRigidbody.velocity = Vector3.zero;
            }
            else
            {
                Debug.Log(respawner.ParentRigidbody.velocity);
                swapableRigidbody.velocity = respawner.ParentRigidbody.velocity;
            }
        }

        private void SetupMaterial(Vector3 respawnerPosition)
        {
            if (material == null)
            {
                // Renderer.material hands back this renderer's own material instance, and it is
                // cached so later respawns reuse it.
                material = meshRenderer.material;
            }
            material.SetVector(RespawnerPositionID, respawnerPosition);
            // Progress starts at 1 so the effect is fully on during the rise until the fade drives
            // it to 0.
            material.SetFloat(RespawnerProgressID, 1f);
        }

        private void OnDestroy()
        {
            sequence.Stop(true);
            // The material instance is this copy's own, so it goes with it.
            Destroy(material);
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; it fills only
        /// unset references from this GameObject.
        /// </summary>
        private void Reset()
        {
            if (meshRenderer == null)
            {
                meshRenderer = GetComponent<MeshRenderer>();
            }
            if (swapableRigidbody == null)
            {
                swapableRigidbody = GetComponent<Rigidbody>();
            }
        }
    }
}
