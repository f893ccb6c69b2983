/*
 * Adjusts how the character's movement treats colliders it touches and whether it can jump off
 * them. Colliders of a swapping object cannot be ridden. Portable objects that are held, or that
 * move faster than the limit while not listed as movable geometry, cannot be perched on, stepped
 * on or ridden. Standing on a portable object forces it to drop and blocks picking it up for one
 * frame. Awake's subscriptions, including those on the static DynamicLevelObject events, are
 * removed in OnDestroy.
 */
using System.Collections.Generic;
using EasyCharacterMovement;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class CharacterCollisionBehaviourOverride : MonoBehaviour
    {
        [SerializeField] private CharacterMovement characterMovement;
        [SerializeField] private FirstPersonController firstPersonController;
        [SerializeField] private float portableWalkableVelocityLimit;
        
        /// <summary>
        /// Filled by movable geometry enter events; a collider added twice stays listed until it
        /// has exited twice, since Remove drops one entry.
        /// </summary>
        private readonly List<Collider> ignoredColliders = new(4);
        
        private const CollisionBehavior PickedUpBehaviour = CollisionBehavior.CanNotPerchOn | CollisionBehavior.CanNotStepOn | CollisionBehavior.CanNotRideOn;
        
        private void Reset()
        {
            if (characterMovement == null)
            {
                characterMovement = transform.root.GetComponentInChildren<CharacterMovement>();
            }
        }

        private void Awake()
        {
            characterMovement.collisionBehaviorCallback += CollisionBehaviorCallback;
            firstPersonController.jumpBehaviourCallback += JumpBehaviourCallback;
            DynamicLevelObject.MovableGeometryCollisionEnter += OnMovableGeometryCollisionEnter;
            DynamicLevelObject.MovableGeometryCollisionExit += OnMovableGeometryCollisionExit;
        }

        private void OnDestroy()
        {
            characterMovement.collisionBehaviorCallback -= CollisionBehaviorCallback;
            firstPersonController.jumpBehaviourCallback -= JumpBehaviourCallback;
            DynamicLevelObject.MovableGeometryCollisionEnter -= OnMovableGeometryCollisionEnter;
            DynamicLevelObject.MovableGeometryCollisionExit -= OnMovableGeometryCollisionExit;
        }

        private CollisionBehavior CollisionBehaviorCallback(Collider collider)
        {
            var behaviour = CollisionBehavior.Default;

            var swapableBase = collider.transform.GetComponentInChildren<SwapableBase>();
            
            // The swap behaviour is set first; an invalid portable object's flags replace it
            // rather than combine with it.
            if (swapableBase != null && swapableBase.Swapping)
            {
                behaviour = CollisionBehavior.CanNotRideOn;
            }
            
            if (collider.TryGetComponent(out IPortableObject portableObject))
            {
                // Matching the character's ground rigidbody means the character is standing on the
                // object, so it is dropped.
                if (characterMovement.groundRigidbody == portableObject.Rigidbody)
                {
                    portableObject.AddPickUpBlock(this, PickUpBlock.OneFrameBlock);
                    portableObject.ForceDrop();
                }
                
                if(!IsPortableObjectValidGround(portableObject, collider))
                {
                    behaviour = PickedUpBehaviour;
                }
            }
            
            return behaviour;
        }

        private bool JumpBehaviourCallback(Collider collider)
        {
            if (!collider)
            {
                // Having no collider allows the jump.
                return true;
            }
            
            return !collider.TryGetComponent(out IPortableObject portableObject) || IsPortableObjectValidGround(portableObject, collider);
        }

        private bool IsPortableObjectValidGround(IPortableObject portableObject, Collider collider)
        {
            if (portableObject.IsPickedUp)
            {
                return false;
            }
            
            var rbSpeed = portableObject.Rigidbody.velocity.magnitude;

            // Example: with a limit of 1, a portable object moving at 2 units per second is
            // invalid ground unless its collider is listed.
            if (!ignoredColliders.Contains(collider) && rbSpeed > portableWalkableVelocityLimit)
            {
                return false;
            }

            return true;
        }
        
        private void OnMovableGeometryCollisionEnter(Collider coll)
        {
            characterMovement.CapsuleIgnoreCollision(coll, true);
            ignoredColliders.Add(coll);
        }
        
        private void OnMovableGeometryCollisionExit(Collider coll)
        {
            characterMovement.CapsuleIgnoreCollision(coll, false);
            ignoredColliders.Remove(coll);
        }
    }
}
