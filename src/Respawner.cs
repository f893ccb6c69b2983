/*
 * Spawns copies of a template object at its own position with a set rotation, on level load and
 * whenever a signal turns on. At level load the template itself is deactivated, so only clones
 * appear. Before each new clone, the previous one is deselected if it is swapable and told it is
 * being respawned. Every respawn listener under the respawner and under the new clone gets a
 * coroutine, then the clone is activated and Spawned is raised.
 */
using System;
using System.Collections.Generic;
using TNRD;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class Respawner : MonoBehaviour, ISignalResponse, ILevelLoadHandler
    {
        /// <summary>
        /// A public delegate field rather than an event, so any caller can also invoke or replace
        /// it.
        /// </summary>
        public Action<GameObject> Spawned;

        [SerializeField] private SerializableInterface<IRespawnable> respawnableTemplate;
        [SerializeField] private Vector3 spawnRotation;
        [Tooltip("Rigidbody the Respawner may be on top of. Used to copy the initial velocity after respawn.")]
        public Rigidbody ParentRigidbody;
        
        [SerializeField] private bool respawnOnLoad = true;
        
        private SelectionMediator selectionMediator;
        
        private IRespawnable respawnableInstance;
        
        /// <summary>
        /// Only a true signal respawns; a false one does nothing.
        /// </summary>
        public void OnSignalResponseChanged(bool signal)
        {
            if (signal)
            {
                RespawnObject();
            }
        }

        public void OnLevelLoaded(LevelLoadedArgs args)
        {
            // Stored for RespawnObject, which uses it to deselect a swapable previous instance.
            selectionMediator = args.SelectionMediator;
            
            if (!TryGetTemplate(out var template)) return;
            template.gameObject.SetActive(false);
            
            if (respawnOnLoad)
            {
                RespawnObject();
            }
        }

        private void RespawnObject()
        {
            if (!TryGetTemplate(out var template)) return;
            
            // The cast to UnityEngine.Object makes this check use Unity's null comparison, which
            // also treats a destroyed instance as null.
            if (respawnableInstance as UnityEngine.Object != null)
            {
                if (respawnableInstance is ISwapable swapable)
                    selectionMediator.ForceDeselect(swapable);

                // Listeners on the old instance hear Respawned before its OnRespawn runs.
                respawnableInstance.Respawned?.Invoke(respawnableInstance);
                respawnableInstance.OnRespawn();
            }

            Quaternion rotation = Quaternion.Euler(spawnRotation);
            // Instantiating a component clones its whole GameObject and returns the matching
            // component on the clone.
            var instance = Instantiate(template, transform.position, rotation);
            
            // When the template is inactive, the clone is inactive too, so listener coroutines
            // start before the clone is enabled.
            InformRespawnListeners(instance.gameObject);
            instance.gameObject.SetActive(true);
            respawnableInstance = instance.GetComponent<IRespawnable>();
            
            Spawned?.Invoke(instance.gameObject);
        }

        private bool TryGetTemplate(out MonoBehaviour template)
        {
            // Rejects both a null value and an implementation that is not a MonoBehaviour.
            if (respawnableTemplate.Value is not MonoBehaviour mono)
            {
                Debug.LogError("[Respawner] Respawnable template must be a MonoBehaviour!", this);
                template = null;
                return false;
            }

            template = mono;
            return true;
        }
        
        private void InformRespawnListeners(GameObject newInstance)
        {
            var listeners = new List<IRespawnListener>();
            // Passing true includes inactive objects, which matters because the clone is usually
            // still inactive here.
            var fromOriginal = GetComponentsInChildren<IRespawnListener>(true);
            var fromNew = newInstance.GetComponentsInChildren<IRespawnListener>(true);
            listeners.AddRange(fromOriginal);
            listeners.AddRange(fromNew);
            
            foreach (IRespawnListener listener in listeners)
            {
                // Each coroutine is hosted by the respawner, so it runs as long as the respawner
                // does, not the clone.
                StartCoroutine(listener.OnSpawnFromRespawner(this));
            }
        }
    }
}
