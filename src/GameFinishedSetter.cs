/*
 * Marks the current save file as finished and writes it when the player enters the linked level
 * end portal, while this component is enabled.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class GameFinishedSetter : MonoBehaviour
    {
        [SerializeField] private LevelEndPortal portal;
        
        private void OnEnable()
        {
            portal.PlayerEntered += OnPortalPlayerEntered;
        }

        private void OnDisable()
        {
            portal.PlayerEntered -= OnPortalPlayerEntered;
        }

        private void OnPortalPlayerEntered()
        {
            SaveFile.Current.GameFinished = true;
            SaveFile.Current.Save();
        }
    }
}
