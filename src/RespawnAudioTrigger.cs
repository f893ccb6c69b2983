/*
 * Posts a Wwise event on this GameObject whenever the referenced respawnable raises Respawned,
 * subscribing while enabled and unsubscribing when disabled.
 */
using AK.Wwise;
using TNRD;
using UnityEngine;
using Event = AK.Wwise.Event;

namespace Prinetix.Swaperoo
{
	public class RespawnAudioTrigger : MonoBehaviour
	{
		[SerializeField] private SerializableInterface<IRespawnable> respawnable;
		[SerializeField] private Event audioEvent;
		
		private void OnEnable()
		{
			respawnable.Value.Respawned+=OnRespawned;
		}

		private void OnDisable()
		{
			respawnable.Value.Respawned-=OnRespawned;
		}

		private void OnRespawned(IRespawnable obj)
		{
			audioEvent.Post(gameObject);
		}
	}
}
