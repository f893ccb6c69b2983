/*
 * Asset form of a load request that, when asked to load, hands the scene loader a new level
 * request built from its assigned level data.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelLoadRequestAsset : LoadRequestAsset
    {
        [SerializeField] private LevelData levelData;
        
        public override void Load()
        {
            SceneLoader.LoadScene(new LevelLoadRequest(levelData));
        }
    }
}
