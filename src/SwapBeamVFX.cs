/*
 * Turns swap input into beam feedback. Initialize subscribes to the input's swap event and keeps
 * the input source that OnDestroy later unsubscribes from. Every input spawns a beam prefab under
 * this object from beamStartPosition and posts the fire sound; the beam is destroyed after 3
 * seconds. A miss aims the beam 100 units along the raycast source's ray and shows it as a Select.
 * A hit aims at the hit point with the input's response and runs the barrier check. The surface
 * hit effect is shown only for a None response on a non-barrier surface.
 */
using TNRD;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SwapBeamVFX : MonoBehaviour
    {
        [SerializeField] private SerializableInterface<IRaycastSource> raycastSource;
        [SerializeField] private GameObject beamPrefab;
        [SerializeField] private GameObject swapBeamHit;
        [SerializeField] private Transform beamStartPosition;
        [SerializeField] private ScriptableTag barrierTag;
        [SerializeField] private AK.Wwise.Event beamFireEvent;
        [SerializeField] private AK.Wwise.Event beamHitEvent;

        private SwapInput swapInput;
        
        public void Initialize(SwapInput swapInput)
        {
            this.swapInput = swapInput;
            swapInput.ObjectSwapInputReceived += OnObjectSwapInputReceived;
        }

        private void OnDestroy()
        {
            swapInput.ObjectSwapInputReceived -= OnObjectSwapInputReceived;
        }

        private void OnObjectSwapInputReceived(ObjectSwapInputArgs args)
        {
            if (!args.Hit.HasValue)
            {
                // With no hit there is no point to aim at, so a point 100 units along the current
                // ray stands in as the beam end.
                var ray = raycastSource.Value.GetRay();
                var position = ray.origin + (ray.direction * 100f);
                DisplayBeam(position, ObjectSelectionResponse.Select);
                return;
            }
            var hit = args.Hit.Value;
            DisplayBeam(hit.point, args.Response);
            // The barrier check runs for every response, so barrier feedback shows even on Select
            // and Deselect hits.
            var barrierHit = HandleBarrierHit(hit);
            switch (args.Response)
            {
                case ObjectSelectionResponse.None:
                    if (!barrierHit)
                    {
                        DisplayHitEffect(hit.point, hit.normal);
                    }
                    break;
                case ObjectSelectionResponse.Select:
                    break;
                case ObjectSelectionResponse.Deselect:
                    break;
                default:
                    // Any value outside the three known responses throws.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private void DisplayBeam(Vector3 targetPosition, ObjectSelectionResponse response)
        {
            var beamVFX = Instantiate(beamPrefab, transform);
            beamVFX.GetComponent<SwapBeam>().ShootBeam(beamStartPosition.position, targetPosition, response);
            beamFireEvent.Post(gameObject);
            Destroy(beamVFX, 3f);
        }
        
        private void DisplayHitEffect(Vector3 position, Vector3 viewNormal)
        {
            // The effect faces along the surface normal, and its sound is posted on the effect's
            // own object.
            var hitEffect = Instantiate(swapBeamHit, position, Quaternion.LookRotation(viewNormal));
            beamHitEvent.Post(hitEffect);
        }

        /// <summary>
        /// Returns true whenever the hit object's tags contain the barrier tag, whether or not it
        /// also has a feedback component to display.
        /// </summary>
        private bool HandleBarrierHit(RaycastHit hit)
        {
            var tags = hit.transform.GetComponent<ScriptableTags>();
            if (tags && tags.Contains(barrierTag))
            {
                var barrierHitFeedback = hit.transform.GetComponent<BarrierHitFeedback>();
                if (barrierHitFeedback)
                {
                    barrierHitFeedback.Display(hit.point);
                }
                return true;
            }
            return false;
        }
    }
}
