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

        /// <summary>The material as assigned, shared with every projector that was given it.</summary>
        public Material material
        {
            get => m_Material;
            set => m_Material = value;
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
