/*
 * Holds the current option for each option ID in static dictionaries shared across the game, and
 * calls that ID's listeners right after every SetOption. Listeners may register before any option
 * with their ID exists. Until one is set, TryGetOption logs and returns false, and the listener
 * runs once the option is first set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public static class RuntimeOptions
    {
        private static Dictionary<string, IOption> currentOptions = new();
        private static Dictionary<string, List<Action>> optionChangedListeners = new();

        public static void AddOptionChangedListener(string optionID, Action onOptionChanged)
        {
            if (!optionChangedListeners.TryGetValue(optionID, out var listeners))
            {
                listeners = new List<Action>();
                optionChangedListeners.Add(optionID, listeners);
            }
            
            // The same action added twice is stored twice and runs twice per change; each remove
            // takes out one copy.
            listeners.Add(onOptionChanged);
        }

        public static void RemoveOptionChangedListener(string optionID, Action onOptionChanged)
        {
            if(optionChangedListeners.TryGetValue(optionID, out var listeners))
            {
                listeners.Remove(onOptionChanged);
            }
        }
        
        public static void SetOption<T>(T value) where T : class, IOption
        {
            var optionID = value.OptionID;
            
            if (currentOptions.ContainsKey(optionID))
            {
                // A later SetOption with the same ID replaces the stored option, and its listeners
                // run again even if the value is unchanged.
                currentOptions[optionID] = value;
            }
            else
            {
                currentOptions.Add(optionID, value);
            }
            
            if (optionChangedListeners.TryGetValue(optionID, out var listeners))
            {
                foreach (var listener in listeners)
                {
                    listener();
                }
            }
        }

        public static bool TryGetOption<T>(string optionID, out T option) where T : class, IOption
        {
            if (currentOptions.TryGetValue(optionID, out var storedOption))
            {
                // If the stored option is not a T, the cast gives null but the method still
                // returns true.
                option = storedOption as T;
                return true;
            }
            else
            {
                Debug.Log($"[Runtime Options] No option with ID '{optionID}' found.\n" +
                    $"This can happen when an option is accessed before it's initialized.\n" +
                    $"This is no problem because the changed listener will get notified when it becomes available.");
                option = null;
                return false;
            }
        }
    }
}
