/*
 * On each level load, finds the SwapInput under the player object and disables it;
 * EnableSwapInputDelayed turns it back on after a delay through a coroutine. That coroutine is
 * stopped if this component is destroyed first. EnableSwapInputDelayed relies on OnLevelLoaded
 * having already stored the SwapInput reference.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SwapInputDisabler : MonoBehaviour, ILevelLoadHandler
    {
        private SwapInput swapInput;
        private Coroutine waitRoutine;

        private const string logPrefix = "[Swap Input Disabler] ";

        private void OnDestroy()
        {
            if (waitRoutine != null)
            {
                StopCoroutine(waitRoutine);
            }
        }

        public void OnLevelLoaded(LevelLoadedArgs args)
        {
            swapInput = args.PlayerObject.GetComponentInChildren<SwapInput>();
            swapInput.enabled = false;

            Debug.Log(logPrefix + "Disabled swap input.", this);
        }

        public void EnableSwapInputDelayed(float delayInSeconds)
        {
            Debug.Log(logPrefix + $"Enable swap input delayed by {delayInSeconds} seconds.", this);
            waitRoutine = StartCoroutine(DelayedInput(delayInSeconds));
        }

        private IEnumerator DelayedInput(float delayInSeconds)
        {
            // WaitForSeconds uses scaled time, so a lowered Time.timeScale lengthens the delay.
            yield return new WaitForSeconds(delayInSeconds);

            swapInput.enabled = true;

            Debug.Log(logPrefix + "Enabled swap input.", this);
        }
    }
}
