/*
 * Turns player input into swap requests. After Initialize has supplied the ray source, rules and
 * mediators, each Update asks three input processors in turn whether their input is present. For
 * each processor that has input, it raycasts every hit along the selection ray, sorts the hits
 * nearest first, and lets that processor try to build a request. The first request built goes to
 * the swap mediator and ends the frame. Update does nothing before Initialize. Enabled and
 * Disabled mirror the Unity callbacks, and object-swap input is passed on through
 * ObjectSwapInputReceived.
 */
using System;
using TNRD;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SwapInput : MonoBehaviour
    {
        [SerializeField]
        private LayerMask raycastLayerMask = ~0; // Everything

        [SerializeField]
        private SerializableInterface<ISwapable> player;

        [SerializeField]
        private AchievementAsset eyeHitAchievement;

        public event Action<ObjectSwapInputArgs> ObjectSwapInputReceived;
        public event Action Enabled;
        public event Action Disabled;

        private SwapMediator swapMediator;
        private IRaycastSource raycastSource;
        private RaycastHitDistanceComparer distanceComparer;
        private ISwapInputProcessor[] inputProcessors;

        // Up to X raycast hits are evaluated.
        // Only the nearest entity hit is crucial for gameplay, anything before that is just additional readily available information.
        // Therefore the array size does not have to be tuned to complexity.
        private readonly RaycastHit[] hitBuffer = new RaycastHit[128];

        private bool initialized;

        public virtual void Initialize(
            IRaycastSource selectionSource,
            SelectionMediator objectSelectionMediator,
            RuleChain<PlayerSwapRequest> playerSwapRules,
            SwapMediator swapMediator)
        {
            this.swapMediator = swapMediator;

            raycastSource = selectionSource;
            distanceComparer = new RaycastHitDistanceComparer();

            // Order sets priority: a player swap is tried before an object swap, and the
            // achievement processor comes last.
            inputProcessors = new ISwapInputProcessor[]
            {
                new PlayerSwapInput(player.Value, playerSwapRules),
                new ObjectSwapInput(objectSelectionMediator, OnObjectSwapInput),
                new AchievementSwapInput(eyeHitAchievement)
            };

            initialized = true;
        }

        protected void OnEnable()
        {
            Enabled?.Invoke();
        }

        protected void OnDisable()
        {
            Disabled?.Invoke();
        }

        protected void Update()
        {
            if (!initialized)
            {
                return;
            }

            foreach (ISwapInputProcessor inputProcessor in inputProcessors)
            {
                if (!inputProcessor.InputPresent()) continue;

                // The raycast is repeated for each processor that has input, refilling the shared
                // buffer each time.
                RaycastFromSelectionSource(hitBuffer, out int hitCount);

                if (inputProcessor.TryBuildSwapRequest(hitBuffer, hitCount, out SwapRequest foundRequest))
                {
                    swapMediator.RequestSwap(foundRequest);
                    // Returning here skips the remaining processors for this frame.
                    return;
                }
            }
        }

        private void OnObjectSwapInput(ObjectSwapInputArgs args)
        {
            ObjectSwapInputReceived?.Invoke(args);
        }

        private void RaycastFromSelectionSource(RaycastHit[] hitBuffer, out int hitCount)
        {
            Ray ray = raycastSource.GetRay();

            // The distance is unlimited, but at most 128 hits are stored, and they come back in no
            // guaranteed order, hence the sort below.
            hitCount = Physics.RaycastNonAlloc(ray, hitBuffer, float.MaxValue, raycastLayerMask);

            // Zero or one hit needs no sorting.
            if (hitCount > 1)
            {
                // Sorting replaces all results of the prior raycast.
                Array.Sort(hitBuffer, 0, hitCount, distanceComparer);
            }
        }
    }
}
