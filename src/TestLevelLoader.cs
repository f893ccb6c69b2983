/*
 * Public methods that start a load from the assigned scene request asset, from the assigned level
 * request asset, or from the level saved by LevelManager.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class TestLevelLoader : MonoBehaviour
    {
        [SerializeField] private SingleSceneLoadRequestAsset sceneRequest;
        [SerializeField] private LevelLoadRequestAsset levelRequest;

        public void LoadScene()
        {
            sceneRequest.Load();
        }

        public void LoadLevel()
        {
            levelRequest.Load();
        }

        public void LoadCurrentLevel()
        {
            LevelManager.LoadCurrentSavedLevel();
        }
    }
}
