// Stand-in for Unity's render-pipeline components (UnityEngine.Rendering, UnityEngine.Rendering.Universal):
// post-processing volumes, decals and camera stacks are records so the game's code can run without the engine.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public bool isGlobal = true;
        public float priority;
        public float weight = 1f;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class DecalProjector : MonoBehaviour
    {
        [SerializeField] private Material m_Material;
        [SerializeField] private Vector3 m_Size = new Vector3(1f, 1f, 1f);
        [SerializeField] private Vector3 m_Offset = new Vector3(0f, 0f, 0.5f);
        [SerializeField] private float m_FadeFactor = 1f;
        private bool owned;

        /// <summary>
        /// This decal's own material: the assigned one is copied on first read, so properties set on it
        /// reach this decal only (what the game's decal code relies on).
        /// </summary>
        public Material material
        {
            get
            {
                if (!owned && m_Material != null)
                {
                    m_Material = new Material(m_Material);
                    owned = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                owned = false;
            }
        }

        public Vector3 size { get => m_Size; set => m_Size = value; }
        public Vector3 pivot { get => m_Offset; set => m_Offset = value; }
        public float fadeFactor { get => m_FadeFactor; set => m_FadeFactor = Mathf.Clamp01(value); }
    }

    public enum CameraRenderType { Base = 0, Overlay = 1 }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public CameraRenderType renderType { get; set; }
        public List<Camera> cameraStack { get; } = new List<Camera>();
    }

    public static class CameraExtensions
    {
        /// <summary>The camera's URP data, added on first request.</summary>
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera) =>
            camera.TryGetComponent(out UniversalAdditionalCameraData data) ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
    }
}
