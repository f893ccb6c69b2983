/*
 * Gives the eye renderers their own copy of a reference material, and also acts as a bomb target.
 * Because it runs in edit mode too, the copy is made on enable and on every inspector change, then
 * destroyed on disable with the renderers switched back to the reference. A detonation spawns the
 * explosion effect at the eye, raises Destroyed and destroys the object.
 */
using System;
using UnityEngine;

namespace Prinetix.Swaperoo {
	[ExecuteAlways]
	public class ToblasEye : MonoBehaviour, IBombTarget {
		public event Action Destroyed;

		private static readonly int ForwardVectorID = Shader.PropertyToID("_ForwardVector");
		private static readonly int CutBackHalfID = Shader.PropertyToID("_CutBackHalf");
		private static readonly int HitID = Animator.StringToHash("Hit");

		[SerializeField]
		private bool cutBackHalf;
		[SerializeField]
		private Material referenceMaterial;

		private Material instantiatedMaterial;

		[SerializeField]
		private MeshRenderer[] eyeRenderer;
		[SerializeField]
		private GameObject bombExplosionEffect;

		[SerializeField]
		private Animator eyeAnimator;

		void OnEnable() {
			CreateMaterial();
		}
		
		void OnValidate() {
			CreateMaterial();
		}

		void OnDisable() {
			DestroyMaterial();
		}

		public void PlayHitAnimation() {
			if (eyeAnimator) {
				eyeAnimator.SetTrigger(HitID);
			}
		}

		void CreateMaterial() {
			if (referenceMaterial == null) {
				return;
			}

			// Setting sharedMaterial puts every renderer on this one copy, so renderers do not
			// each get their own instance.
			instantiatedMaterial = new Material(referenceMaterial);
			
			foreach (MeshRenderer r in eyeRenderer) {
				r.sharedMaterial = instantiatedMaterial;
			}

			UpdateMaterialProperties();
		}

		void DestroyMaterial() {
			if (referenceMaterial == null) {
				return;
			}
			
			DestroyImmediate(instantiatedMaterial);
			
			foreach (MeshRenderer r in eyeRenderer) {
				r.sharedMaterial = referenceMaterial;
			}
		}

		void UpdateMaterialProperties() {
			if (instantiatedMaterial == null) {
				return;
			}
			
			// The forward vector is written only when the copy is created, not every frame.
			instantiatedMaterial.SetVector(ForwardVectorID, transform.forward);
			instantiatedMaterial.SetFloat(CutBackHalfID, cutBackHalf ? 1 : 0);
		}

		public bool DetonateOnCollision => true;
		public float CollisionDetonationDelay => 0;
		
		public void OnBombDetonated(Bomb bomb) {
			Instantiate(bombExplosionEffect, transform.position, transform.rotation);
			Destroyed?.Invoke();
			Destroy(gameObject);
		}
	}
}
