/*
 * Draws a wrapper around a swapable inside a barrier and tells its shader which side of the
 * barrier plane the swapable is on. Initialize must run before Update, since Update reads the
 * transforms it stores. Initialize passes the barrier's position and normal to the material,
 * starts the alpha fade-in, and uses the swapable's own wrap mesh when it has one. Update
 * recomputes the side each frame and restarts the fade when it flips. OnDestroy kills the fade and
 * frees the material copy that reading meshRenderer.material creates.
 */
using DG.Tweening;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class BarrierWrapper : MonoBehaviour
    {
        [SerializeField] private float fadeInDuration = .1f;
        [SerializeField] private float fadeInDelay = .1f;
        [SerializeField] private MeshFilter filter;
        [SerializeField] private MeshRenderer meshRenderer;
        
        private Swapable swapable;
        private Material material => meshRenderer.material;
        private Tween fadeInTween;
        private Transform barrierTransform;
        
        private int lastSide;

        public Swapable Swapable => swapable;

        public void Initialize(Swapable swapable, Transform barrierTransform)
        {
            this.swapable = swapable;
            this.barrierTransform = barrierTransform;
            
            material.SetVector("_BarrierPosition", barrierTransform.position);
            material.SetVector("_BarrierNormal", barrierTransform.forward);
            
            FadeWrapper();

            var wrapMesh = swapable.BarrierWrapMesh;

            if (wrapMesh != null)
            {
                filter.mesh = wrapMesh;
            }
        }

        public void Update()
        {
            var side = SignedDistancePlanePoint(swapable.transform.position, barrierTransform.position, barrierTransform.forward) < 0f ? 1: 0;
            
            material.SetFloat("_SwapableOnOtherSide", side);
            
            if(side != lastSide)
            {
                FadeWrapper();
                lastSide = side;
            }
        }

        private void FadeWrapper()
        {
            fadeInTween.Stop();
            
            fadeInTween = material.DOFloat(1f, "_Alpha", fadeInDuration)
                                              .From(0f)
                                              .SetEase(Ease.Linear)
                                              .SetDelay(fadeInDelay);
        }

        private void OnDestroy()
        {
            fadeInTween.Stop();
            Destroy(material);
        }

        private float SignedDistancePlanePoint(Vector3 point, Vector3 planePoint, Vector3 planeNormal)
        {
            // Example: normal (0,0,1), plane point at the origin and point (0,0,-2) give -2, which
            // Update maps to side 1.
            return Vector3.Dot(planeNormal, point - planePoint);
        }
    }
}
