// Stand-in for Unity's renderers and mesh filters (UnityEngine): records of materials, meshes and line points
// so the game's code can run without the engine. Nothing is drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = Array.Empty<Material>();
        // Which slots hold this renderer's own material (made by .material or assigned through it).
        private bool[] owned = Array.Empty<bool>();
        private Bounds? localBoundsOverride;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set => SetSlot(0, value, false);
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set
            {
                m_Materials = value == null ? Array.Empty<Material>() : (Material[])value.Clone();
                owned = new bool[m_Materials.Length];
            }
        }

        /// <summary>This renderer's own material: the shared one is copied on first access.</summary>
        public Material material
        {
            get => m_Materials.Length > 0 ? Instance(0) : null;
            set => SetSlot(0, value, true);
        }

        /// <summary>Copies of every shared material that is not yet this renderer's own.</summary>
        public Material[] materials
        {
            get
            {
                var result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
                return result;
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < owned.Length; i++) owned[i] = true;
            }
        }

        private void SetSlot(int index, Material value, bool own)
        {
            if (m_Materials.Length <= index) Array.Resize(ref m_Materials, index + 1);
            if (owned.Length != m_Materials.Length) Array.Resize(ref owned, m_Materials.Length);
            m_Materials[index] = value;
            owned[index] = own;
        }

        private Material Instance(int index)
        {
            if (owned.Length != m_Materials.Length) Array.Resize(ref owned, m_Materials.Length);
            if (!owned[index] && m_Materials[index] != null)
            {
                m_Materials[index] = new Material(m_Materials[index]) { name = m_Materials[index].name + " (Instance)" };
                owned[index] = true;
            }
            return m_Materials[index];
        }

        /// <summary>The mesh this renderer shows, for its bounds.</summary>
        internal virtual Mesh BoundsMesh => null;

        public Bounds localBounds
        {
            get => localBoundsOverride ?? (BoundsMesh != null ? BoundsMesh.bounds : default);
            set => localBoundsOverride = value;
        }

        /// <summary>World-space box around the transformed corners of the local bounds.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Vector3 min = local.min, max = local.max;
                var world = new Bounds(transform.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x,
                        (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh => TryGetComponent(out MeshFilter filter) ? filter.sharedMesh : null;
    }

    /// <summary>
    /// No mesh is linked here, so bounds come only from localBounds and otherwise form an empty box
    /// at the transform's origin, unlike Unity, whose skinned renderer starts from its mesh's
    /// bounds.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private bool owned;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set
            {
                m_Mesh = value;
                owned = false;
            }
        }

        /// <summary>This filter's own mesh: the shared one is copied on first access.</summary>
        public Mesh mesh
        {
            get
            {
                if (!owned && m_Mesh != null)
                {
                    var copy = new Mesh { name = m_Mesh.name + " Instance" };
                    Copy(m_Mesh, copy);
                    m_Mesh = copy;
                    owned = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                owned = value != null;
            }
        }

        private static void Copy(Mesh from, Mesh to)
        {
            to.vertices = from.vertices;
            to.normals = from.normals;
            to.tangents = from.tangents;
            to.colors = from.colors;
            // Only UV channel 0 is copied, so channels 1 to 7 of the shared mesh are missing from
            // the instance, unlike Unity's copy, which keeps every channel.
            to.uv = from.uv;
            to.indexFormat = from.indexFormat;
            to.triangles = from.triangles;
            var subMeshes = new SubMeshDescriptor[from.subMeshCount];
            for (int i = 0; i < subMeshes.Length; i++) subMeshes[i] = from.GetSubMesh(i);
            to.SetSubMeshes(subMeshes, MeshUpdateFlags.DontRecalculateBounds);
            to.bounds = from.bounds;
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = Array.Empty<Vector3>();

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if ((uint)index >= (uint)m_Positions.Length) throw new IndexOutOfRangeException($"Position index {index} is out of bounds.");
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if ((uint)index >= (uint)m_Positions.Length) throw new IndexOutOfRangeException($"Position index {index} is out of bounds.");
            return m_Positions[index];
        }
    }
}
