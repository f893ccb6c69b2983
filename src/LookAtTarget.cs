/*
 * Marks a world point by its transform position and carries a public priority.
 */
using UnityEngine;

namespace Prinetix.Swaperoo {
	public class LookAtTarget : MonoBehaviour {
		public Vector3 Position => transform.position;
		public int Priority;
	}
}
