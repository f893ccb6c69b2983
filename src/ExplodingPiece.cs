/*
 * Fragment of a destructible object that stays still until a blast. OnDetonate makes its Rigidbody
 * dynamic, enables its collider and pushes it away from a point near the blast. Dissolve then
 * fades the emission and dissolve shader values and destroys the piece. Reset fills the body and
 * collider references in the editor and leaves the collider disabled.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace Prinetix.Swaperoo
{
    public class ExplodingPiece : MonoBehaviour
    {
        [SerializeField]
        private float minStrength = 10f;
        [SerializeField]
        private float maxStrength = 20f;
        [SerializeField]
        private Rigidbody body;
        [SerializeField]
        private Collider col;
        [SerializeField]
        private bool AnimateEmission = true;
        
        private Sequence sequence;
        private Material _material;

        private Material material
        {
            get
            {
                // Reading meshRenderer.material gives this renderer its own material instance, so
                // tweens below change only this piece.
                var meshRenderer = GetComponent<MeshRenderer>();
                if (meshRenderer)
                {
                    return meshRenderer.material;
                }

                return null;
            }
            set
            {
                _material = value;
            }
        }
        
        private void Awake()
        {
            var meshRenderer = GetComponent<MeshRenderer>();
            if (meshRenderer)
            {
                material = meshRenderer.material;
            }
        }

        public void OnDetonate(Vector3 forcePosition, float forceEffectRadius)
        {
            body.isKinematic = false;
            col.enabled = true;
            
            // A random strength is scaled by 1000, and AddExplosionForce lets it fall off to
            // nothing at twice the bomb radius.
            float strength = UnityEngine.Random.Range(minStrength, maxStrength);
            Vector3 blastPoint = forcePosition;
            // The blast point is raised three quarters of the way toward the parent's height: a
            // bomb at y 0 and a parent at y 4 give y 3.
            blastPoint.y = Mathf.Lerp(forcePosition.y, transform.parent.position.y, 0.75f);
            
            body.AddExplosionForce(strength * 1000, blastPoint, forceEffectRadius * 2);
            
            Dissolve();
        }

        private void Dissolve()
        {
            // Without a renderer there is nothing to fade, so the piece is just removed after five
            // seconds.
            if (material == null)
            {
                Destroy(gameObject, 5f);
                return;
            }
            
            // Timeline: a 2-second emission fade if enabled, then a 1-second pause, then a
            // 3-second linear dissolve, then destroy. That totals 6 seconds with emission and 4
            // without.
            sequence = DOTween.Sequence();

            if (AnimateEmission)
            {
                Tween emission = material.DOColor(Color.black, "_EmissionColor", 2f);
                sequence.Append(emission);
            }

            Tween dissolve = material.DOFloat(1f, "_DissolveProgress", 3f).SetEase(Ease.Linear);
            sequence.AppendInterval(1f).Append(dissolve);
            
            sequence.OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }
        
        private void Reset()
        {
            body = GetComponent<Rigidbody>();
            col = GetComponent<MeshCollider>();
            if (col)
            {
                col.enabled = false;
            }
        }
    }
}
