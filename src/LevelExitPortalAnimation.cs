/*
 * Opens and closes a level exit portal: the Animator's "Open" flag, an optional particle effect,
 * the object that holds the portal's working parts, and Wwise sounds all change together. Start
 * sets the first state through the instant triggers, open when IsAlwaysActivated is set and closed
 * otherwise. With IsAlwaysActivated set, signal changes are ignored so the portal stays open,
 * though SetPortalActive can still be called directly.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelExitPortalAnimation : MonoBehaviour, ISignalResponse
    {
        [SerializeField] private Animator animator;
        [SerializeField] private ParticleSystem vfx;
        [SerializeField] private GameObject portalFunctionality;
        [SerializeField] private bool IsAlwaysActivated = true;

        [SerializeField] AK.Wwise.Event activateSoundEvent;
        [SerializeField] AK.Wwise.Event deactivateSoundEvent;

        public void OnSignalResponseChanged(bool signal)
        {
            if(IsAlwaysActivated)
                return;

            SetPortalActive(signal);
        }
        public void SetPortalActive(bool active)
        {
            if (active)
                Activate();
            else
                Deactivate();
        }
        private void Start()
        {
            if (IsAlwaysActivated)
                ActivateInstant();
            else
                DeactivateInstant();
        }
        private void OnDestroy()
        {
            // The deactivate sound is posted on destroy whatever the portal's state was.
            deactivateSoundEvent.Post(gameObject);
        }
        private void ActivateInstant()
        {
            animator.SetBool("Open", true);
            animator.SetTrigger("OpenInstant");
            portalFunctionality.SetActive(true);

            activateSoundEvent.Post(gameObject);
        }
        private void DeactivateInstant()
        {
            animator.SetBool("Open", false);
            animator.SetTrigger("CloseInstant");
            if(vfx)
                vfx.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            portalFunctionality.SetActive(false);

            deactivateSoundEvent.Post(gameObject);
        }
        private void Activate()
        {
            animator.SetBool("Open", true);
            if (vfx)
                vfx.Play();
            portalFunctionality.SetActive(true);

            activateSoundEvent.Post(gameObject);
        }
        private void Deactivate()
        {
            animator.SetBool("Open", false);
            if (vfx)
                vfx.Stop();
            portalFunctionality.SetActive(false);

            deactivateSoundEvent.Post(gameObject);
        }
    }
}
