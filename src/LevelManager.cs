/*
 * Singleton that ties the level database, the save file and level loading together. Loading by
 * index clears the session, builds a LevelLoadRequest and locks the cursor until that request
 * reports completion; advancing to the next level saves the higher index first. Whenever a
 * LevelLoadRequest reports a loaded scene, it looks up the level index by scene key, creates a
 * session if none exists, runs level setup and passes the same args to every ILevelLoadHandler in
 * that scene. Progress is the saved CurrentLevelIndex, read and written through SaveFile.Current.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prinetix.Swaperoo
{
    public class LevelManager : MonoSingleton<LevelManager>
    {
        public static int LevelCount => instance.levelDatabase.LevelCount;
        public static int AreaCount => instance.levelDatabase.AreaCount;

        public static int CurrentLevelIndex
        {
            get => SaveFile.Current.CurrentLevelIndex;
            set => SaveFile.Current.CurrentLevelIndex = value;
        }
        /// <summary>
        /// Kept across reloads that do not reset it, so a checkpoint stored in it outlives the
        /// reloaded scene.
        /// </summary>
        public static LevelSession Session { get; private set; }

        [SerializeField] private LevelDatabaseAsset levelDatabase;
        [SerializeField] private LevelSetup levelSetup;

        protected override void Awake()
        {
            base.Awake();
            // The event is static, so the matching removal in OnDestroy stops calls into a
            // destroyed manager.
            LevelLoadRequest.SceneLoaded += OnSceneLoaded;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            LevelLoadRequest.SceneLoaded -= OnSceneLoaded;
        }

        private void Update()
        {
            // The reload input restarts the current level and keeps its checkpoint.
            if (PlayerInput.ReloadLevel)
                ReloadCurrentLevel(false);
        }

        public static int GetLevelIndex(object key)
        {
            return instance.levelDatabase.IndexOfLevel(key);
        }

        public static LevelData GetLevelData(int index)
        {
            return instance.levelDatabase.GetLevelData(index);
        }

        public static AreaData GetAreaData(int index)
        {
            return instance.levelDatabase.GetAreaData(index);
        }

        /// <summary>
        /// An area is unlocked once its first level index is at or below the saved index. Example:
        /// with areas of 3 and 4 levels and a saved index of 3, areas 0 and 1 are unlocked but area
        /// 2 (first index 7) is not.
        /// </summary>
        public static bool IsAreaUnlocked(int index)
        {
            return instance.levelDatabase.GetFirstLevelIndexInArea(index) <= CurrentLevelIndex;
        }

        public static void LoadCurrentSavedLevel()
        {
            LoadLevel(CurrentLevelIndex);
        }

        public static void LoadLevel(int index)
        {
            if (ValidateIndex(index))
            {
                // A locked level still loads; only a warning is logged.
                if (index > CurrentLevelIndex)
                    Debug.LogWarning("[Level Manager] Loading a level that hasn't been unlocked yet.");
                
                LoadLevelImpl(index);
            }
        }

        public static void LoadNextLevel(int currentLevelIndex)
        {
            int newLevel = currentLevelIndex + 1;
            if (ValidateIndex(newLevel))
            {
                // The monologue flag is cleared before the save below writes it, so the next level
                // starts with it unset.
                SaveFile.Current.MonologueFinished = false;
                SaveLevelIndex(newLevel);
                LoadLevelImpl(newLevel);
            }
        }

        public static void ReloadCurrentLevel(bool resetSession)
        {
            // The pattern match fails for null as well as for any other request type.
            if (SceneLoader.CurrentLoadRequest is not LevelLoadRequest currentRequest)
            {
                Debug.LogError("[LevelManager] Currently loaded request is not a level request. Reloading is not supported.");
                return;
            }
            
            if (resetSession)
                Session = null;
            
            // The reload reuses the current scene key without a loading room, so the level
            // activates as soon as it loads.
            var request = new LevelLoadRequest(currentRequest.ActiveSceneKey, loadLoadingRoom: false);
            // The cursor request is keyed by this instance, and the completion callback removes it
            // by the same key.
            CursorController.AddCursorModeRequest(instance, CursorLockMode.Locked, 1);
            request.LoadingCompleted += () => CursorController.RemoveCursorModeRequest(instance);
            SceneLoader.LoadScene(request);
        }
        
        private void OnSceneLoaded(Scene scene, LevelLoadRequest request)
        {
            // SceneLoaded also fires for a loading room, whose handlers then get the index of the
            // level being loaded.
            var index = GetLevelIndex(request.ActiveSceneKey);
            // A null key comes from a request with no level; its index stays -1 without a warning.
            if (index < 0 && request.ActiveSceneKey != null)
            {
                Debug.LogWarning("[LevelManager] Loaded scene is not in the level database: " + scene.name);
            }
            
            // A session kept through a reload is reused here, which preserves its checkpoint.
            if (Session == null)
            {
                Session = new LevelSession();
            }
            
            var levelLoadedArgs = new LevelLoadedArgs
            {
                LevelIndex = index,
            };
            levelSetup.Setup(levelLoadedArgs);

            var listeners = SceneQuery.FindAll<ILevelLoadHandler>(scene);
            foreach (var listener in listeners)
            {
                listener.OnLevelLoaded(levelLoadedArgs);
            }
            
            // The light probe tetrahedralization is rebuilt asynchronously because scenes were
            // added.
            LightProbes.TetrahedralizeAsync();
        }

        private static void LoadLevelImpl(int index)
        {
            // A fresh load drops the session so no checkpoint carries over.
            Session = null;
            var request = new LevelLoadRequest(GetLevelData(index));
            CursorController.AddCursorModeRequest(instance, CursorLockMode.Locked, 1);
            request.LoadingCompleted += () => CursorController.RemoveCursorModeRequest(instance);
            SceneLoader.LoadScene(request);
        }
        
        private static bool ValidateIndex(int index)
        {
            if (index < 0 || index >= instance.levelDatabase.LevelCount)
            {
                Debug.LogError($"[LevelManager] Level index out of range: {index}. No level will be loaded.");
                return false;
            }

            return true;
        }

        private static void SaveLevelIndex(int nextLevelIndex)
        {
            // The saved index only grows, so replaying an earlier level does not lower progress;
            // the file is saved either way.
            if (CurrentLevelIndex < nextLevelIndex)
            {
                CurrentLevelIndex = nextLevelIndex;
            }
            SaveFile.Current.Save();
        }
    }
}
