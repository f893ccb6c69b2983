/*
 * On Start, points this particle system's shape module at the nearest MeshRenderer on this object
 * or a parent and switches the shape type to it. Playback starts only when playOnStart is set.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ShapeMeshRendererSetter : MonoBehaviour
    {
        public bool playOnStart = true;

        private void Start()
        {
            var particle = GetComponent<ParticleSystem>();
            var shape = particle.shape;
            shape.meshRenderer = GetComponentInParent<MeshRenderer>();
            shape.shapeType = ParticleSystemShapeType.MeshRenderer;
            shape.enabled = true;
            if (playOnStart)
            {
                particle.Play();
            }
        }
    }
}
