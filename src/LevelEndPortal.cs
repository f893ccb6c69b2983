/*
 * Trigger at the end of a level: when a collider tagged as the player enters, it plays a sound,
 * grants achievements, raises PlayerEntered and then loads either its configured request or the
 * level after the one it was told about. The level index comes from OnLevelLoaded, so it stays 0
 * until that call arrives.
 */
using System;
using AK.Wwise;
using UnityEngine;
using UnityEngine.Serialization;
using Event = AK.Wwise.Event;

namespace Prinetix.Swaperoo
{
	public class LevelEndPortal : MonoBehaviour, ILevelLoadHandler
	{
		public event Action PlayerEntered;

		[SerializeField] private ScriptableTag playerTag;
		[SerializeField] private Event enterSoundEvent;
		[SerializeField][Tooltip("If set, this request will be loaded instead of the next level.")]
		private LoadRequestAsset loadRequest;
		[SerializeField] private AchievementAsset portableAchievement;
		[SerializeField] [FormerlySerializedAs("achievement")] private AchievementAsset enterAchievement;
		
		private int levelIndex;

		private void OnTriggerEnter(Collider other)
		{
			if (other.IsTaggedAs(playerTag))
			{
				AmbientSoundManager.PlayOneShot(enterSoundEvent, transform.position);
				CheckForPortableAchievement(other);
				if (enterAchievement) enterAchievement.Trigger();
				PlayerEntered?.Invoke();
				
				// PlayerEntered listeners run before the load starts.
				if (loadRequest != null)
					loadRequest.Load();
				else
					LevelManager.LoadNextLevel(levelIndex);
			}
		}

		public void OnLevelLoaded(LevelLoadedArgs args)
		{
			levelIndex = args.LevelIndex;
		}
		
		private void CheckForPortableAchievement(Collider other)
		{
			// The portable achievement fires only when the entering collider has a
			// PortableObjectPicker that reports it is carrying something.
			if (other.TryGetComponent(out PortableObjectPicker picker) && picker.IsCarrying)
			{
				if (portableAchievement) portableAchievement.Trigger();
			}
		}
	}
}
