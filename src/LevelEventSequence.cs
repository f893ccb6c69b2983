/*
 * Runs the LevelEvent components on this object's direct children one after another as a coroutine
 * when a level loads. If the session holds a checkpoint id that matches one of them, the player is
 * moved to that event's spawn override and playback starts at that event. SkipSequence stops the
 * running playback, tells every event it was skipped and calls OnSequenceEnd. Subclasses hook into
 * OnSequenceStart and OnSequenceEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Executes a list of level events.
    /// </summary>
    public class LevelEventSequence : MonoBehaviour, ILevelLoadHandler
    {
        /// <summary>
        /// List of level events of the active sequence.
        /// </summary>
        private List<LevelEvent> levelEvents;

        /// <summary>
        /// The currently played event.
        /// </summary>
        private LevelEvent current;

        public void OnLevelLoaded(LevelLoadedArgs args)
        {
            // Initialization runs before the enabled check, so child events are initialized even
            // when this sequence will not play.
            InitializeReferences(args);


            if (!isActiveAndEnabled)
                return;

            if (TryGetCheckpoint(out LevelEvent checkpoint, out int checkpointIndex))
            {
                Log("Loading from checkpoint: " + checkpoint.name + " (Id: " + checkpoint.Id + ")");
                SpawnPlayerAtCheckpoint(args.PlayerController, checkpoint);
            }

            // checkpointIndex is 0 when no checkpoint matched, so playback then starts from the
            // first event.
            StartCoroutine(PlaySequence(checkpointIndex));
        }

        /// <summary>
        /// Skips the currently running level sequence.
        /// </summary>
        public void SkipSequence()
        {
            // Returns when no event is playing, for example after the sequence has ended, so
            // OnSequenceEnd is not raised a second time.
            if (current == null) return;
            Log("Skipping sequence.");

            // Stops PlaySequence, which would otherwise go on to the next event and call
            // OnSequenceEnd itself.
            StopAllCoroutines();
            current = null;

            // The events' own coroutines, which play their child events, stop with the sequence.
            foreach (var levelEvent in GetComponentsInChildren<LevelEvent>())
            {
                // Events run their child events in coroutines started on themselves, so stopping
                // this object's coroutines alone would leave those running.
                levelEvent.StopAllCoroutines();
            }

            foreach (var levelEvent in levelEvents)
            {
                // OnSequenceSkip reaches every direct child event, including ones already
                // finished, not yet reached, or inactive.
                levelEvent.OnSequenceSkip();
            }

            OnSequenceEnd();
        }

        /// <summary>
        /// Executes the level sequence.
        /// </summary>
        /// <param name="fromIndex">The index of the first event to invoke.</param>
        protected IEnumerator PlaySequence(int fromIndex)
        {
            OnSequenceStart();

            // An out-of-range index such as -1 or Count falls back to the first event rather than
            // skipping the whole sequence.
            if (fromIndex < 0 || fromIndex >= levelEvents.Count)
            {
                fromIndex = 0;
            }

            for (int i = fromIndex; i < levelEvents.Count; ++i)
            {
                // Inactive or disabled events are passed over, and their Play is never run.
                if (!levelEvents[i].isActiveAndEnabled)
                {
                    continue;
                }

                current = levelEvents[i];
                // Waits for the event's whole Play coroutine, including its start delay and its
                // child events, before moving on.
                yield return current.Play();
            }

            current = null;
            OnSequenceEnd();
        }

        protected virtual void OnSequenceStart()
        {
        }

        protected virtual void OnSequenceEnd()
        {
        }

        protected void Log(string message)
        {
            Debug.Log("[LevelEventSequence] " + message, this);
        }

        /// <summary>
        /// Searches for level events and initializes them.
        /// </summary>
        /// <param name="args"></param>
        private void InitializeReferences(LevelLoadedArgs args)
        {
            // Only direct children are searched here; deeper events are collected and initialized
            // by their parent LevelEvent.
            levelEvents = new List<LevelEvent>(transform.childCount);

            for (int i = 0; i < transform.childCount; ++i)
            {
                var childTransform = transform.GetChild(i);

                if (childTransform.TryGetComponent(out LevelEvent levelEvent))
                {
                    levelEvents.Add(levelEvent);
                    levelEvent.Initialize(args);
                }
            }
        }

        /// <summary>
        /// Returns false with index 0 when the session has no checkpoint id or no event here
        /// carries that id. Otherwise it returns the matching event and its index.
        /// </summary>
        private bool TryGetCheckpoint(out LevelEvent checkpoint, out int checkpointIndex)
        {
            checkpoint = null;
            checkpointIndex = 0;

            var checkpointId = LevelManager.Session.CheckpointId;

            if (checkpointId == null)
            {
                return false;
            }

            // FindIndex returns the first match, so when ids are duplicated the earliest event
            // wins.
            checkpointIndex = levelEvents.FindIndex(x => x.Id.Equals(checkpointId.Value));

            if (checkpointIndex == -1)
            {
                checkpointIndex = 0;
                return false;
            }

            checkpoint = levelEvents[checkpointIndex];

            return true;
        }

        private void SpawnPlayerAtCheckpoint(FirstPersonController player, LevelEvent checkpoint)
        {
            // Without the override flag the player is not moved.
            if (!checkpoint.Checkpoint.OverridePlayerSpawn)
            {
                return;
            }

            var spawnLocation = checkpoint.Checkpoint.PlayerSpawnOverride;
            player.SetPositionAndRotation(spawnLocation.position, spawnLocation.rotation);
        }
    }
}
