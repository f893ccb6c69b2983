/*
 * Copies the portable object's sentry heat (0–1) into a shader float on this renderer's material
 * each time the heat event fires, which is once per frame of the object's Update. The subscription
 * and the per-renderer material copy are both released in OnDestroy.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PortableObjectHeatVisuals : MonoBehaviour
    {
        private static readonly int SentryHitStrengthID = Shader.PropertyToID("_SentryHitStrength");

        [SerializeField] private MeshRenderer meshRenderer;
        [SerializeField] private PortableObject portableObject;

        private Material material;

        private void Start()
        {
            // Renderer.material creates a per-renderer copy, which is why this component destroys
            // it later.
            material = meshRenderer.material;

            portableObject.SentryHitHeatUpdated += OnHeatUpdated;
        }

        private void OnHeatUpdated(float strength)
        {
            material.SetFloat(SentryHitStrengthID, strength);
        }

        private void OnDestroy()
        {
            portableObject.SentryHitHeatUpdated -= OnHeatUpdated;
            Destroy(material);
        }

        private void Reset()
        {
            meshRenderer = GetComponent<MeshRenderer>();
            portableObject = GetComponent<PortableObject>();
        }
    }
}
