/*
 * Shows or hides two indicator objects to match whether the linked swapable is reswapable and
 * player-swapable; it also runs in the editor and refreshes only on enable.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
	[ExecuteAlways]
	public class SwapableVisualIndicators : MonoBehaviour
	{
		[SerializeField]
		private Swapable swapable;

		[SerializeField]
		private GameObject reswapableIndicator;

		[SerializeField]
		private GameObject playerSwapIndicator;

		private void OnEnable()
		{
			UpdateIndicators();
		}

		private void UpdateIndicators()
		{
			reswapableIndicator.SetActive(swapable.Reswapable);
			playerSwapIndicator.SetActive(swapable.PlayerSwapable);
		}
	}
}
