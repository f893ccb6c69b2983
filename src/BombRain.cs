/*
 * Rains boss-fight bombs over a mesh area in waves. StartWaves sets runLoop and starts a single
 * loop coroutine. Each wave runs spawnsPerWave spawns of a random bomb count, each bomb a
 * weighted-random prefab placed near the player or inside the spawn mesh, with its fuse started at
 * once. StopWaves only clears runLoop, so the loop ends at its next check. OnLevelLoaded must
 * supply the player before spawning near them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class BombRain : MonoBehaviour, ILevelLoadHandler, ISignalResponse
    {
        /// <summary>
        /// CumulativeWeight is the running total of weights up to and including this entry, filled
        /// in by OnValidate.
        /// </summary>
        [System.Serializable]
        public class WeightedPrefab
        {
            public BossfightBomb Prefab;
            public float Weight;
            [HideInInspector] public float CumulativeWeight;
        }

        [SerializeField]
        private float detonationDelay = 2f;
        [SerializeField]
        private int minBombsPerSpawn = 1;
        [SerializeField]
        private int maxBombsPerSpawn = 3;
        [SerializeField]
        private List<WeightedPrefab> bombPrefabs;
        [SerializeField]
        private MeshCollider spawnArea;
        [SerializeField]
        private int spawnsPerWave = 10;
        [SerializeField]
        private float spawnCooldown = 1f;
        [SerializeField]
        private float spawnCooldownVariance = 0.5f;
        [SerializeField]
        private float waveCooldown = 5f;
        [SerializeField]
        private float waveCooldownVariance = 1f;
        [SerializeField]
        private float chanceToSpawnOnPlayer = 0.1f;
        [SerializeField]
        private float spawnOnPlayerPositionVariance = 1f;
        [SerializeField]
        private float spawnOnPlayerPositionFrontOffset = 3f;

        /// <summary>
        /// Sum of all weights, serialized so the value computed in the editor is available at
        /// runtime; the random draw in GetRandomBombPrefab is scaled by it.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private float cumulativeWeight;
        
        private Coroutine waveLoopRoutine;
        private Transform playerTransform;
        private bool runLoop;

        private void OnValidate()
        {
            // Keeps the counts usable for Random.Range: the minimum is at least 0, and the maximum
            // is at least the minimum.
            minBombsPerSpawn = Mathf.Max(minBombsPerSpawn, 0);
            maxBombsPerSpawn = Mathf.Max(minBombsPerSpawn, maxBombsPerSpawn);

            cumulativeWeight = 0;
            foreach (WeightedPrefab weightedPrefab in bombPrefabs)
            {
                cumulativeWeight += weightedPrefab.Weight;
                weightedPrefab.CumulativeWeight = cumulativeWeight;
            }
        }

        public void OnLevelLoaded(LevelLoadedArgs args)
        {
            playerTransform = args.PlayerObject.transform;
        }

        public void StartWaves()
        {
            runLoop = true;

            // Only one loop runs at a time. If StartWaves is called after StopWaves but before the
            // loop has exited, the existing loop simply continues.
            if (waveLoopRoutine == null)
            {
                waveLoopRoutine = StartCoroutine(WaveLoopRoutine());
            }
        }

        public void StopWaves()
        {
            runLoop = false;
        }

        private IEnumerator WaveLoopRoutine()
        {
            while (runLoop)
            {
                yield return WaveRoutine();
                yield return WaitForSecondsWithVariance(waveCooldown, waveCooldownVariance);
            }
            // Cleared when the loop ends, so a later StartWaves can start a new coroutine.
            waveLoopRoutine = null;
        }

        private IEnumerator WaveRoutine()
        {
            for (int i = 0; i < spawnsPerWave; i++)
            {
                // Checked before each spawn, so stopping cancels the rest of the wave; the outer
                // loop still waits out one wave cooldown before it exits.
                if (!runLoop)
                {
                    yield break;
                }
            
                // The int overload of Random.Range excludes its maximum, hence the +1: min 1 and
                // max 3 give 1, 2 or 3 bombs.
                int bombCount = Random.Range(minBombsPerSpawn, maxBombsPerSpawn + 1);
                for (int j = 0; j < bombCount; j++)
                {
                    BossfightBomb bomb = Instantiate(GetRandomBombPrefab(), GetRandomSpawnPosition(), Quaternion.identity);
                    bomb.StartDetonationTimer(detonationDelay);
                }
        
                yield return WaitForSecondsWithVariance(spawnCooldown, spawnCooldownVariance);
            }
        }

        private BossfightBomb GetRandomBombPrefab()
        {
            // Roulette selection: with weights 1 and 3, a draw of 0.5 × 4 = 2 passes running
            // totals 1 and then 4, so the second prefab is chosen.
            float weight = Random.value * cumulativeWeight;
            float currentWeight = 0;
            foreach (WeightedPrefab weightedPrefab in bombPrefabs)
            {
                currentWeight += weightedPrefab.Weight;
                if (currentWeight >= weight)
                {
                    return weightedPrefab.Prefab;
                }
            }

            // Reached when no running total reaches the draw, for example when the list is empty.
            Debug.LogError("[BombRain] Error while randomly selecting bomb prefab. Is the list empty?", this);
            return null;
        }

        private Vector3 GetRandomSpawnPosition()
        {
            if (TrySpawnOnPlayer(out Vector3 playerSpawnPoint))
            {
                return playerSpawnPoint;
            }

            // A ray cast inward from 100 units out in a random horizontal direction finds the mesh
            // edge on that side. A random point between center and edge is chosen, so spawns
            // cluster toward the center. If the ray misses, this object's position is used.
            const float spawnRayDistance = 100f;
            Vector3 randomDirection = RandomOnUnitCircleXZ();
            Vector3 startPoint = spawnArea.transform.position + randomDirection * spawnRayDistance;
            Ray ray = new Ray(startPoint, randomDirection * -1);
            if (spawnArea.Raycast(ray, out RaycastHit hit, spawnRayDistance))
            {
                float randomBlend = Random.value;
                return Vector3.Lerp(spawnArea.transform.position, hit.point, randomBlend);
            }
            else
            {
                return transform.position;
            }
        }

        private bool TrySpawnOnPlayer(out Vector3 spawnPosition)
        {
            const float spawnRayDistance = 100f;
            // With a chance of 0.1, about one spawn in ten tries this path; it falls back when the
            // player is not above the spawn mesh.
            if (Random.value < chanceToSpawnOnPlayer)
            {
                Ray ray = new Ray(playerTransform.position + (Vector3.down * 10f), Vector3.up);
                if (spawnArea.Raycast(ray, out RaycastHit hit, spawnRayDistance))
                {
                    spawnPosition = hit.point;
                    spawnPosition.y = spawnArea.transform.position.y;
                    // The point is moved to the spawn area's height, scattered by up to
                    // spawnOnPlayerPositionVariance in a random horizontal direction and pushed
                    // spawnOnPlayerPositionFrontOffset along the player's facing.
                    Vector3 offset = RandomOnUnitCircleXZ() * Random.Range(0, spawnOnPlayerPositionVariance);
                    spawnPosition += offset + playerTransform.forward * spawnOnPlayerPositionFrontOffset;
                    return true;
                }
            }

            spawnPosition = Vector3.zero;
            return false;
        }

        private static WaitForSeconds WaitForSecondsWithVariance(float seconds, float variance)
        {
            // Float Random.Range includes both ends: 5 seconds with a variance of 1 waits between
            // 4 and 6 seconds.
            float randomVariance = Random.Range(-variance, variance);
            return new WaitForSeconds(seconds + randomVariance);
        }
    
        private static Vector3 RandomOnUnitCircleXZ()
        {
            float radians = Random.value * Mathf.PI * 2;
            return new Vector3(Mathf.Cos(radians), 0, Mathf.Sin(radians));
        }
   
        public void OnSignalResponseChanged(bool signal)
        {
            if (signal)
            {
                StartWaves();
            }
            else
            {
                StopWaves();
            }
        }
    }
}
