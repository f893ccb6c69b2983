/*
 * Repeatedly spawns a boss-fight bomb here, holds it for throwDelay, then launches it toward the
 * player at a fixed speed and upward angle and starts its fuse. StartThrowing and StopThrowing,
 * also driven by the signal callback, toggle runLoop. One loop coroutine runs at a time and clears
 * its handle when it ends. Stopping destroys the bomb still being held, while bombs already thrown
 * are left to detonate. OnLevelLoaded must supply the player first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinetix.Swaperoo
{
    public class BombThrower : MonoBehaviour , ISignalResponse, ILevelLoadHandler
    {
        [SerializeField]
        private float throwDelay = 2f;
        [FormerlySerializedAs("detonationDelay")]
        [SerializeField]
        private float bombDetonationTime = 3f;
        [SerializeField]
        private float spawnCooldown = 1f;
        [SerializeField]
        private float launchVelocity = 10f;
        [SerializeField]
        private float launchAngle = 20f;
        [SerializeField]
        private BossfightBomb bombPrefab;
        [SerializeField]
        private AK.Wwise.Event throwSoundEvent;

        private Coroutine throwLoopRoutine;
        private Transform playerTransform;
        private bool runLoop;
        private BossfightBomb throwingBomb;

        public void OnLevelLoaded(LevelLoadedArgs args)
        {
            playerTransform = args.PlayerObject.transform;
        }
            
        public void StartThrowing()
        {
            throwingBomb = null;
            runLoop = true;
            if (throwLoopRoutine == null)
            {
                throwLoopRoutine = StartCoroutine(ThrowLoopRoutine());
            }
        }

        public void StopThrowing()
        {
            runLoop = false;
            // Only the held, not yet launched bomb is destroyed; after its wait the loop sees it
            // as null and skips the launch.
            if (throwingBomb)
            {
                Destroy(throwingBomb.gameObject);
            }
        }
        
        public void OnSignalResponseChanged(bool signal)
        {
            if (signal)
            {
                StartThrowing();
            }
            else
            {
                StopThrowing();
            }
        }

        private IEnumerator ThrowLoopRoutine()
        {
            while (runLoop)
            {
                var bomb = Instantiate(bombPrefab, transform.position, Quaternion.identity);
                throwingBomb = bomb;

                yield return new WaitForSeconds(throwDelay);
                
                // The launch is applied after a fixed update, in step with the physics loop.
                yield return new WaitForFixedUpdate();

                if (bomb != null)
                {
                    // VelocityChange adds launchVelocity to the bomb's speed regardless of its
                    // mass.
                    bomb.Rigidbody.AddForce(CalculateLaunchVector(), ForceMode.VelocityChange);
                    throwSoundEvent.Post(gameObject);
                    bomb.StartDetonationTimer(bombDetonationTime);
                    throwingBomb = null;
                }
                
                yield return new WaitForSeconds(spawnCooldown);
            }
            throwLoopRoutine = null;
        }

        private Vector3 CalculateLaunchVector()
        {
            // The flat direction to the player is rotated about the axis perpendicular to it and
            // to up, which tilts it upward by launchAngle; 20 degrees lifts the throw 20 degrees
            // above the ground plane.
            Vector3 playerDirection = Vector3.ProjectOnPlane(playerTransform.position - transform.position, Vector3.up);
            Vector3 rotationAxis = Vector3.Cross(playerDirection, Vector3.up);

            var rotation = Quaternion.AngleAxis(launchAngle, rotationAxis);
            Vector3 direction = rotation * playerDirection.normalized;
            
            return direction * launchVelocity;
        }
    }
}
