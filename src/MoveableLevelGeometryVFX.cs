/*
 * Shows that a piece of level geometry is moving. When the signal response animation starts, the
 * renderer's "_Moving" shader value fades to 1, particles play and a start sound posts; when it
 * stops, all three reverse. The component also copies its parent's mesh into its own MeshFilter as
 * a single-submesh mesh. It redoes this whenever a CuboidMeshGenerator on or above it reports
 * MeshUpdated, and once in Reset. ExecuteAlways makes OnEnable and OnDisable run in edit mode too,
 * so the copy follows mesh edits in the editor.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using DG.Tweening;

namespace Prinetix.Swaperoo
{
    [ExecuteAlways]
    public class MoveableLevelGeometryVFX : MonoBehaviour, ISignalResponseAnimationListener
    {
        [SerializeField] private MeshFilter filter;
        [SerializeField] private MeshRenderer meshRenderer;
        [SerializeField] private ParticleSystem particles;
        
        [SerializeField] private float fadeDuration = 0.25f;

        [SerializeField] AK.Wwise.Event startSoundEvent;
        [SerializeField] AK.Wwise.Event stopSoundEvent;

        private Tween tween;

        private CuboidMeshGenerator meshGenerator;   

        public void OnStartAnimation()
        {
            tween.Stop();
            // The value fades over fadeDuration (0.25 s by default), after any running fade is
            // stopped.
            tween = meshRenderer.material.DOFloat(1, "_Moving", fadeDuration);
            particles.Play();

            startSoundEvent.Post(gameObject);
        }
        public void OnStopAnimation()
        {
            tween.Stop();
            tween = meshRenderer.material.DOFloat(0, "_Moving", fadeDuration);

            particles.Stop();
            stopSoundEvent.Post(gameObject);
        }

        private void OnEnable()
        {
            // GetComponentInParent also checks this object itself. SetMesh, however, always reads
            // the direct parent's MeshFilter, not this generator's.
            meshGenerator = GetComponentInParent<CuboidMeshGenerator>();
            if (meshGenerator)
                meshGenerator.MeshUpdated += SetMesh;
        }
        private void OnDisable()
        {
            tween.Stop(true);
            particles.Stop();
            // The stop sound is posted on every disable, whether or not the animation was running.
            stopSoundEvent.Post(gameObject);

            if (meshGenerator)
                meshGenerator.MeshUpdated -= SetMesh;
        }
        private void Reset()
        {
            filter = GetComponent<MeshFilter>();
            meshRenderer = GetComponent<MeshRenderer>();
            particles = GetComponentInChildren<ParticleSystem>();
            SetMesh();
        }
        private void SetMesh()
        {
            MeshFilter parentFilter = null;
            if (transform.parent != null)
                parentFilter = transform.parent.GetComponent<MeshFilter>();

            // Without a parent MeshFilter nothing is generated and the current mesh stays.
            if (parentFilter == null)
                return;

            var origMesh = parentFilter.sharedMesh;

            // Vertices are assigned before triangles, as Unity requires, because triangle indices
            // are checked against the vertex count. Each array is read as a copy, so the new mesh
            // is independent of the parent's.
            var generatedMesh = new Mesh()
            {
                vertices = origMesh.vertices,
                triangles = origMesh.triangles,
                normals = origMesh.normals,
                tangents = origMesh.tangents,
                bounds = origMesh.bounds,
                uv = origMesh.uv,
            };

            // triangles holds the indices of every original submesh joined together. For example,
            // submeshes of 12 and 24 indices give 36, and this one submesh covers all 36 so the
            // whole mesh draws with one material.
            generatedMesh.SetSubMeshes(new SubMeshDescriptor[]
            {
            new SubMeshDescriptor(0, generatedMesh.triangles.Length)
            });

            filter.sharedMesh = generatedMesh;
        }
    }
}
