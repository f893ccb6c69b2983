using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Controls the locking state and visibility of the system cursor.
    /// </summary>
    public class CursorController : MonoSingleton<CursorController>
    {
        /// <summary>
        /// Shared prefix so all cursor log lines can be filtered together.
        /// </summary>
        private static string logPrefix = "[Cursor Control] ";

        /// <summary>
        /// One request per caller; the key is the requesting script, so a caller must remove its
        /// request before adding another.
        /// </summary>
        private readonly Dictionary<MonoBehaviour, CursorRequest> lockRequests = new();

        protected override void OnDestroy()
        {
            base.OnDestroy();
            lockRequests.Clear();

            //when this anchor object is destroyed, return to default behaviour
            Cursor.lockState = CursorLockMode.None;
        }

        /// <summary>
        /// Adds a cursor mode request to the cursor controller. The current state of the cursor is determined by finding the request with the highest priority.
        /// </summary>
        /// <param name="caller">The script that makes the request.</param>
        /// <param name="mode">The desired cursor lock mode.</param>
        /// <param name="priority">The relevance of the request.</param>
        public static void AddCursorModeRequest(MonoBehaviour caller, CursorLockMode mode, int priority = 1)
        {
            // Requests made before the singleton exists or after it is destroyed are silently
            // dropped.
            if (instance == null)
                return;

            if (instance.lockRequests.ContainsKey(caller))
            {
                Debug.LogWarning($"{logPrefix}One class adding multiple locks is forbidden. Remove the first lock before adding a new one.", caller);
                return;
            }

            instance.lockRequests.Add(caller, new CursorRequest(mode, priority));
            instance.UpdateCursorState();
        }

        public static void RemoveCursorModeRequest(MonoBehaviour caller)
        {
            if (instance == null)
                return;
            
            // Try to remove the caller's request and if found update the cursor state.
            if (instance.lockRequests.Remove(caller))
                instance.UpdateCursorState();
        }

        /// <summary>
        /// Recomputes the cursor from all requests. With no requests the cursor is unlocked.
        /// </summary>
        private void UpdateCursorState()
        {
            CursorLockMode requestedMode;
            if (lockRequests.Count == 0) // No active requests, use default mode
            {
                requestedMode = CursorLockMode.None;
            }
            else if (lockRequests.Count == 1) // One request, use its mode
            {
                requestedMode = lockRequests.First().Value.Mode;
            }
            else // Use mode with highest priority
            {
                // Ties at the top priority are broken by how many requests share a mode. Example:
                // priorities {2 Locked, 2 None, 2 None, 1 Locked} give None. With an equal count
                // the first group in dictionary order wins.
                int maxPrio = lockRequests.Values.Max(r => r.Priority);

                requestedMode = lockRequests.Values // cursor requests
                    .Where(r => r.Priority == maxPrio) // use only the most important
                    .GroupBy(r => r.Mode) // group all equal locks by mode
                    .OrderByDescending(g => g.Count()) // get the locks mode with highest priority and count in case of equal priority
                    .First().Key; // get the lock mode of the first item 
            }

            Debug.Log($"{logPrefix}Cursor mode changed to: {requestedMode}");
            Cursor.lockState = requestedMode;
            // The cursor is hidden only while locked; Confined and None keep it visible.
            Cursor.visible = !requestedMode.Equals(CursorLockMode.Locked);
        }

        private struct CursorRequest
        {
            public readonly int Priority;
            public readonly CursorLockMode Mode;
            public CursorRequest(CursorLockMode mode, int priority)
            {
                Priority = priority;
                Mode = mode;
            }
        }
    }
}
