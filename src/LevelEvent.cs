using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Base for one step of a level sequence. Child LevelEvent objects play in order after Execute
    /// starts.
    /// </summary>
    public abstract class LevelEvent : MonoBehaviour
    {
        /// <summary>
        /// Stores the id of this event serialized into a byte array.
        /// </summary>
        [SerializeField, HideInInspector] private byte[] serializedId;

        /// <summary>
        /// The checkpoint configuration.
        /// </summary>
        [SerializeField] CheckpointConfiguration checkpointConfiguration;

        /// <summary>
        /// Delay between calling this level event and its execution in seconds.
        /// </summary>
        [SerializeField, Min(0)]
        private float startDelay;

        /// <summary>
        /// The parsed GUID of this event.
        /// </summary>
        public System.Guid Id
        {
            // Reading Id before serializedId has been assigned throws, because the Guid
            // constructor needs exactly 16 bytes.
            get => new(serializedId);
            set => serializedId = value.ToByteArray();
        }

        /// <summary>
        /// The checkpoint this event has been configured with.
        /// </summary>
        public CheckpointConfiguration Checkpoint => checkpointConfiguration;

        /// <summary>
        /// List of child level events.
        /// </summary>
        private List<LevelEvent> subEvents;

        /// <summary>
        /// False if at least one child event is running.
        /// </summary>
        private bool subEventsExecuted;

        /// <summary>
        /// Sets up all requirements to execute the event and invokes 'OnInitialize' for custom event scripting.
        /// </summary>
        public void Initialize(LevelLoadedArgs args)
        {
            // Children are initialized before this event's own OnInitialize.
            InitializeReferences(args);
            OnInitialize(args);
        }

        /// <summary>
        /// Executes all custom event scripting from the 'Execute' method.
        /// </summary>
        public IEnumerator Play()
        {
            Log("Started: " + name);
            yield return new WaitForSeconds(startDelay);

            // The checkpoint is stored after the start delay, so skipping during the delay leaves
            // the previous checkpoint in place.
            if (Checkpoint.IsCheckpoint)   
            {
                Log("Setting checkpoint: " + name + " (Id: " + Id + ")");
                LevelManager.Session.CheckpointId = Id;
            }

            // Children run in parallel with this event's Execute; Play finishes only when both are
            // done.
            StartCoroutine(ExecuteSubEvents());
            yield return Execute();

            while (!subEventsExecuted)
            {
                yield return null;
            }

            Log("Finished: " + name);
        }

        /// <summary>
        /// Override this method to add behaviour which is executed when the event gets skipped.
        /// </summary>
        public virtual void OnSequenceSkip()
        {
        }

        /// <summary>
        /// Override this method to add custom initializiation behaviour.
        /// </summary>
        protected virtual void OnInitialize(LevelLoadedArgs args)
        {
        }

        /// <summary>
        /// Override this method to add custom event behaviour.
        /// </summary>
        protected virtual IEnumerator Execute()
        {
            yield return null;
        }

        protected void Log(string message)
        {
            Debug.Log("[LevelEvent] " + message, this);
        }

        /// <summary>
        /// Searches for further level events and initializes them.
        /// </summary>
        private void InitializeReferences(LevelLoadedArgs args)
        {
            // Only direct children are collected; deeper events are initialized by their own
            // parent.
            subEvents = new List<LevelEvent>(transform.childCount);

            for (int i = 0; i < transform.childCount; ++i)
            {
                if (transform.GetChild(i).TryGetComponent(out LevelEvent childEvent))
                {
                    subEvents.Add(childEvent);
                    childEvent.Initialize(args);
                }
            }
        }

        /// <summary>
        /// Children run one after another, and inactive or disabled children are skipped.
        /// </summary>
        private IEnumerator ExecuteSubEvents()
        {
            subEventsExecuted = false;

            foreach (var childEvent in subEvents)
            {
                if (!childEvent.isActiveAndEnabled)
                {
                    continue;
                }

                yield return childEvent.Play();
            }

            subEventsExecuted = true;
        }

        [System.Serializable]
        public struct CheckpointConfiguration
        {
            public bool IsCheckpoint;
            public bool OverridePlayerSpawn;
            public Transform PlayerSpawnOverride;
        }
    }
}
