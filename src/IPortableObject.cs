/*
 * Portable object contract extending interactability: pick-up state, a Rigidbody, pick-up and drop
 * notifications, a forced drop with a DropForced event, and pick-up blocks keyed by the calling
 * MonoBehaviour.
 */
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public interface IPortableObject : IInteractableObject
    {
        event Action<PortableObject> DropForced;
        
        bool IsPickedUp { get; }
        Rigidbody Rigidbody { get; }

        void ForceDrop();
        void OnPickedUp();
        void OnDropped();
        void AddPickUpBlock(MonoBehaviour caller, PickUpBlock block);
        void RemovePickUpBlock(MonoBehaviour caller);
    }
}
