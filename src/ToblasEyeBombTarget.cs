/*
 * Tells bombs to detonate on collision after the serialized delay, and does nothing itself when
 * one detonates.
 */
using UnityEngine;

namespace Prinetix.Swaperoo {
	public class ToblasEyeBombTarget : MonoBehaviour, IBombTarget {
		[SerializeField]
		private float collisionDetonationDelay;

		public bool DetonateOnCollision => true;
		public float CollisionDetonationDelay => collisionDetonationDelay;

		public void OnBombDetonated(Bomb bomb) {
		}
	}
}
