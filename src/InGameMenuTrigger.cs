using Prinetix.MangoMenus;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Opens the in-game menu panel on request, e.g. when the Steam overlay comes up.
    /// </summary>
    public class InGameMenuTrigger : MonoBehaviour
    {
        [SerializeField] private Identifier inGameMenuID;

        public void RequestOpenInGameMenu()
        {
            PanelManager.RequestOpen(inGameMenuID);
        }
    }
}
