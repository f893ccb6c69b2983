// Stand-in for Unity's render-pipeline components (UnityEngine.Rendering, UnityEngine.Rendering.Universal):
// post-processing volumes, decals and camera stacks are records so the game's code can run without the engine.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class DecalProjector : MonoBehaviour
    {
        [SerializeField] private Material m_Material;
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
    }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public List<Camera> cameraStack { get; } = new List<Camera>();
    }

    public static class CameraExtensions
    {
        /// <summary>The camera's URP data, added on first request.</summary>
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera) =>
            camera.TryGetComponent(out UniversalAdditionalCameraData data) ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
    }
}
