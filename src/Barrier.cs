/*
 * Base for a trigger-volume barrier. It records which swapable objects are inside it and whether
 * the player is, and it tells which side of its plane a point lies on. Level loading subscribes it
 * to the trigger events, stores the selection mediator and player swap rules for subclasses, and
 * applies the initial enabled state. Enabling plays a sound and turns the collider on. Disabling
 * clears every recorded contact, turns the collider off and stops the sound.
 */
using System.Collections.Generic;
using AK.Wwise;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class Barrier : MonoBehaviour, ILevelLoadHandler
    {
        public bool EnabledState { get; private set; }
        /// <summary>
        /// Set on player enter and cleared on player exit or on disable.
        /// </summary>
        protected bool playerContact { get; private set; }

        [SerializeField] bool initialEnabledState = true;
        [SerializeField] ScriptableTag playerTag;
        [SerializeField] protected BoxCollider collider;
        [SerializeField] ReliableTrigger reliableTrigger;
        [SerializeField] Event soundPlayEvent;
        [SerializeField] Event soundStopEvent;
        /// <summary>
        /// A set, so repeated enter events for one swapable record it only once.
        /// </summary>
        protected readonly HashSet<ISwapable> swapableContacts = new();
        protected SelectionMediator selectionMediator;
        protected PlayerSwapRules playerSwapRules;


        /// <summary>
        /// Trigger subscriptions are made here, so no contacts are recorded before the level has
        /// loaded.
        /// </summary>
        public virtual void OnLevelLoaded(LevelLoadedArgs args)
        {
            playerSwapRules = args.PlayerSwapRules;
            selectionMediator = args.SelectionMediator;

            reliableTrigger.TriggerEnter += OnReliableTriggerEnter;
            reliableTrigger.TriggerExit += OnReliableTriggerExit;

            if (initialEnabledState)
            {
                EnableBarrier();
            }
            else
            {
                DisableBarrier();
            }
        }

        protected virtual void OnDestroy()
        {
            // Uses Unity's null check, so a trigger component that was already destroyed during
            // teardown is skipped.
            if (reliableTrigger != null)
            {
                reliableTrigger.TriggerEnter -= OnReliableTriggerEnter;
                reliableTrigger.TriggerExit -= OnReliableTriggerExit;
            }

            soundStopEvent.Post(gameObject);
        }

        public void EnableBarrier()
        {
            EnabledState = true;
            OnEnableBarrier();
        }

        public void DisableBarrier()
        {
            EnabledState = false;
            // Contacts from before the disable do not carry over into the next enabled period.
            swapableContacts.Clear();
            playerContact = false;
            OnDisableBarrier();
        }

        protected virtual void OnEnableBarrier()
        {
            soundPlayEvent.Post(gameObject);
            collider.enabled = true;
        }

        protected virtual void OnDisableBarrier()
        {
            collider.enabled = false;
            soundStopEvent.Post(gameObject);
        }

        protected virtual void OnReliableTriggerEnter(Collider other)
        {
            if (IsSwapable(other, out ISwapable swapable))
            {
                swapableContacts.Add(swapable);
            }

            if (IsPlayer(other))
            {
                playerContact = true;
            }
        }

        protected virtual void OnReliableTriggerExit(Collider other)
        {
            if (IsSwapable(other, out ISwapable swapable))
            {
                swapableContacts.Remove(swapable);
            }

            if (IsPlayer(other))
            {
                playerContact = false;
            }
        }

        protected bool IsSwapable(Collider other, out ISwapable swapable)
        {
            // Searches children, so the swapable may sit below the collider in the hierarchy. A
            // destroyed collider, whose exit ReliableTrigger still raises, has none.
            swapable = other ? other.GetComponentInChildren<ISwapable>() : null;
            return swapable != null;
        }

        /// <summary>
        /// True when both points lie on the same side of the barrier plane. Example: barrier at the
        /// origin facing +x; point (0,0,1) gives a side of -1 and (0,0,-1) gives +1, so the rule
        /// returns false for that pair.
        /// </summary>
        protected bool CheckVolumeRule(Vector3 swapablePosition, Vector3 requestSourcePosition)
        {
            float requestSide = GetBarrierSide(requestSourcePosition);
            float swapableSide = GetBarrierSide(swapablePosition);
            return requestSide == swapableSide;
        }

        protected float GetBarrierSide(Vector3 objectPosition)
        {
            Vector3 barrierPosition = collider.transform.position;
            Vector3 barrierDirection = GetBarrierDirection();

            Vector3 directionToObject = (objectPosition - barrierPosition).normalized;
            // The sign of the cross product's y picks the side. Mathf.Sign returns 1 for zero, so
            // a point exactly on the plane counts as the positive side.
            return Mathf.Sign(Vector3.Cross(barrierDirection, directionToObject).y);
        }

        /// <summary>
        /// Takes the box's longer horizontal axis: the local x direction when size.x exceeds
        /// size.z, otherwise forward, which is also used on a tie.
        /// </summary>
        private Vector3 GetBarrierDirection()
        {
            if (collider.size.x > collider.size.z)
            {
                return collider.transform.right;
            }
            else
            {
                return collider.transform.forward;
            }
        }

        protected bool IsPlayer(Collider other)
        {
            // The implicit bool check also rejects a destroyed collider.
            return other && other.IsTaggedAs(playerTag);
        }
    }
}
