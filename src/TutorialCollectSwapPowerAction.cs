/*
 * Tutorial action that counts as done once the collect button raises Triggered while subscribed;
 * the flag is never reset, so it stays set after listening stops.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class TutorialCollectSwapPowerAction : TutorialAction
    {
        [SerializeField] private SwapPowerCollectButton collectButton;

        private bool buttonTriggered;

        public override bool WasPerformed()
        {
            return buttonTriggered;
        }

        private void OnEnable()
        {
            // Each time this component is enabled it disables the collect button component;
            // nothing here enables it again.
            collectButton.enabled = false;
        }

        public override void StartListenForAction()
        {
            collectButton.Triggered += OnButtonTriggered;
        }

        public override void StopListenForAction()
        {
            collectButton.Triggered -= OnButtonTriggered;
        }

        private void OnButtonTriggered()
        {
            buttonTriggered = true;
        }
    }
}
