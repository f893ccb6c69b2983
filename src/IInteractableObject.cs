/*
 * Interactable objects report whether they are available and show or hide an indicator;
 * interaction handlers add an OnInteract callback.
 */
namespace Prinetix.Swaperoo
{
    public interface IInteractableObject
    {
        bool CanBeInteractedWith { get; }
        void UpdateInteractableIndicator(bool indicatorIsVisible);
    }

    public interface IPlayerInteractionHandler : IInteractableObject
    {
        void OnInteract();
    }
}
