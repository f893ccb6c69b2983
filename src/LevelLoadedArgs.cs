/*
 * Level index and player references passed to level setup and then to every level-load handler;
 * the level manager fills in only the index itself.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelLoadedArgs
    {
        public int LevelIndex;
        public GameObject PlayerObject;
        public FirstPersonController PlayerController;
        public FirstPersonCamera PlayerCamera;
        public SelectionMediator SelectionMediator;
        public PlayerSwapRules PlayerSwapRules;
    }
}
