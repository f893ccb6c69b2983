/*
 * Barrier that clears selections. The player entering drops every selection. A selected swapable
 * entering or leaving is deselected with a sound and the static DeselectedSwapable event. Portable
 * objects inside are watched, so picking them up or dropping them also deselects them. On level
 * load it registers as a rule for selection and swap requests and unregisters on destroy; while
 * enabled, these rules refuse most requests involving what it touches.
 */
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class UnmarkBarrier : Barrier, IRuleProvider<SelectRequest>, IRuleProvider<PlayerSwapRequest>
    {
        [SerializeField]
        private AK.Wwise.Event unmarkSoundEvent;

        public event Action Deselected;

        public override void OnLevelLoaded(LevelLoadedArgs args)
        {
            base.OnLevelLoaded(args);
            
            playerSwapRules.RuleSet.AddRule(this);
            selectionMediator.SelectionRules.AddRule(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            if (selectionMediator != null)
            {
                selectionMediator.SelectionRules.RemoveRule(this);
            }

            if (playerSwapRules != null)
            {
                playerSwapRules.RuleSet.RemoveRule(this);
            }
        }
        
        protected override void OnReliableTriggerEnter(Collider other)
        {
            base.OnReliableTriggerEnter(other);

            // The player entering clears the whole selection; other colliders are handled only if
            // they are swapables.
            if (IsPlayer(other))
            {
                DeselectAll();
            }
            else if (IsSwapable(other, out ISwapable swapable))
            {
                if (selectionMediator.IsSelected(swapable))
                {
                    DeselectSwapable(swapable);
                }

                // Listening while the object is inside means it is also deselected if it is picked
                // up or dropped there.
                if (other.TryGetComponent(out PortableObject portableObject))
                {
                    AddMoveListener(portableObject);
                }
            }
        }

        protected override void OnReliableTriggerExit(Collider other)
        {
            base.OnReliableTriggerExit(other);

            if (IsSwapable(other, out ISwapable swapable))
            {
                if (selectionMediator.IsSelected(swapable))
                {
                    DeselectSwapable(swapable);
                }

                if (other.TryGetComponent(out PortableObject portableObject))
                {
                    // Leaving removes the handlers added on entry, so moves outside the barrier no
                    // longer deselect the object.
                    RemoveMoveListener(portableObject);
                }
            }
        }

        public bool IsTargetValid(PlayerSwapRequest request)
        {
            // A disabled barrier places no restriction on either kind of request.
            if (!EnabledState)
            {
                return true;
            }
            
            // Swaps are refused while the player touches the barrier or the object to swap is
            // inside it.
            return !playerContact && !swapableContacts.Contains(request.ObjectToSwap);
        }

        public bool IsTargetValid(SelectRequest request)
        {
            if (!EnabledState)
            {
                return true;
            }
            
            Vector3 position = request.SelectionToAdd.GetObjectPosition();
            Vector3 hitPoint = request.SelectSource.point;
            
            // An object inside can still be selected when CheckVolumeRule accepts its position and
            // the hit point, but player contact blocks every selection.
            bool volumeRule = CheckVolumeRule(position, hitPoint); 
            bool isContained = swapableContacts.Contains(request.SelectionToAdd);

            return !playerContact && (!isContained || volumeRule);
        }

        private void DeselectSwapable(ISwapable swapable)
        {
            unmarkSoundEvent.Post(gameObject);
            selectionMediator.ForceDeselect(swapable);
            
            DeselectedSwapable?.Invoke();
        }
        
        private void DeselectAll()
        {
            // Sound and events fire only when something was selected, but the forced deselect
            // always runs.
            if (selectionMediator.SelectionCount > 0)
            {
                unmarkSoundEvent.Post(gameObject);
                DeselectedSwapable?.Invoke();
                Deselected?.Invoke();
            }
            selectionMediator.ForceDeselectAll();
        }

        private void OnPortableObjectMoved(PortableObject portableObject)
        {
            if (portableObject.TryGetComponent(out ISwapable swapable))
            {
                if (selectionMediator.IsSelected(swapable))
                {
                    DeselectSwapable(swapable);
                }
            }
        }

        private void AddMoveListener(PortableObject portableObject)
        {
            portableObject.Dropped += OnPortableObjectMoved;
            portableObject.DropForced += OnPortableObjectMoved;
            portableObject.PickedUp += OnPortableObjectMoved;
        }

        private void RemoveMoveListener(PortableObject portableObject)
        {
            portableObject.Dropped -= OnPortableObjectMoved;
            portableObject.DropForced -= OnPortableObjectMoved;
            portableObject.PickedUp -= OnPortableObjectMoved;
        }

        /// <summary>
        /// Static, so a single subscriber hears deselections from every barrier.
        /// </summary>
        public static event Action DeselectedSwapable;
    }
}
