/*
 * Keeps the player's progress and options in a serializable Data object, stored as JSON in a file
 * under the persistent data path. LoadOrCreate builds an instance, reads the file or, if it is
 * missing or unreadable, writes a fresh default one, and publishes the result as Current for other
 * code to use. Options are two parallel lists of names and values matched by index, and reading an
 * unknown option stores its default. Progress setters change memory only and need Save to persist,
 * while option changes save at once.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Event = AK.Wwise.Event;

namespace Prinetix.Swaperoo
{
    public class SaveFile : ScriptableObject
    {
        public static SaveFile Current { get; set; }

        public int CurrentLevelIndex
        {
            get => data.CurrentLevelIndex;
            set => data.CurrentLevelIndex = value;
        }

        public bool GameFinished
        {
            get => data.GameFinished;
            set => data.GameFinished = value;
        }

        public bool MonologueFinished
        {
            get => data.MonologueFinished;
            set => data.MonologueFinished = value;
        }

        public bool UnmarkBarrierVoiceOverPlayed
        {
            get => data.UnmarkBarrierVoiceOverPlayed;
            set => data.UnmarkBarrierVoiceOverPlayed = value;
        }
        
        [SerializeField] private Data data;
        
        private static string DefaultPath => Path.Combine(Application.persistentDataPath, "profile.adg");
        private string savePath;
        private string SavePath
        {
            // Falls back to the default path while no custom path has been set.
            get => savePath ?? DefaultPath;
            set => savePath = value;
        }
        
        public static void LoadOrCreate()
        {
            var saveFile = CreateInstance<SaveFile>();
            // A missing or corrupt file is replaced by defaults written straight back to disk.
            if (!saveFile.Load())
            {
                saveFile.data = new Data();
                saveFile.Save();
            }

            // Current is assigned last, once data has been loaded or defaulted.
            Current = saveFile;
        }

        public void Save()
        {
            Debug.Log($"[SaveFile] Saving to file: {SavePath}");
            string saveJson = JsonUtility.ToJson(data);
            // WriteAllText replaces the whole file; IO errors are not caught here and reach the
            // caller.
            File.WriteAllText(SavePath, saveJson);
        }

        public bool Load()
        {
            if (!File.Exists(SavePath))
            {
                Debug.LogWarning($"[SaveFile] File does not exist: {SavePath}");
                return false;
            }
            
            Debug.Log($"[SaveFile] Loading save file: {SavePath}");
            var saveJson = File.ReadAllText(SavePath);
            // FromJson yields null for a null or empty string and throws on other malformed text;
            // both count as a corrupt file.
            try
            {
                data = JsonUtility.FromJson<Data>(saveJson);
            }
            catch (System.ArgumentException)
            {
                data = null;
            }
            if (data == null)
            {
                Debug.LogError($"[SaveFile] Invalid or corrupted save file: {SavePath}");
                return false;
            }

            return true;
        }

        public void Delete()
        {
            // With no file, nothing is deleted and Current is left as it is.
            if (!File.Exists(SavePath)) return;
            Debug.Log($"[SaveFile] Deleting save file: {SavePath}");
            File.Delete(SavePath);
            if (Current != null)
            {
                // Destroys whatever instance is Current, even if it is not this one; Current then
                // stays null until LoadOrCreate runs again.
                DestroyImmediate(Current);
                Current = null;
            }
        }

        /// <summary>
        /// Example: the first GetOption("volume", 5) adds volume=5, saves and returns 5; later
        /// calls return the stored value and ignore the default.
        /// </summary>
        public int GetOption(string identifier, int defaultValue)
        {
            var index = data.OptionNames.IndexOf(identifier);
            if (index == -1)
            {
                CreateNewOption(identifier, defaultValue);
                Save();
                return defaultValue;
            }

            return data.OptionValues[index];
        }

        public void SetOption(string identifier, int value)
        {
            var index = data.OptionNames.IndexOf(identifier);
            if (index == -1)
            {
                CreateNewOption(identifier, value);
            }
            else
            {
                // Names and values share indexes, so both lists must always grow together, as
                // CreateNewOption does.
                data.OptionValues[index] = value;
            }
            Save();
        }

        private void CreateNewOption(string identifier, int value)
        {
            data.OptionNames.Add(identifier);
            data.OptionValues.Add(value);
        }

        /// <summary>
        /// The fields are public so JsonUtility serializes them; the list initializers give a new
        /// Data empty option lists.
        /// </summary>
        [System.Serializable]
        private class Data
        {
            public int CurrentLevelIndex;
            public bool GameFinished;
            public bool MonologueFinished;
            public bool UnmarkBarrierVoiceOverPlayed;
            public List<string> OptionNames = new();
            public List<int> OptionValues = new();
        }
    }
}
