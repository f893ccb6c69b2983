/*
 * Builds a flat quad in the local XY plane at z = 0, facing -Z, with each edge's distance from the
 * origin set separately, and sizes a BoxCollider to it. UpdateMesh has CreateMeshData fill the
 * vertex, normal, UV and triangle lists, writes them into one reused Mesh on the MeshFilter, then
 * resizes the collider. DeleteMesh detaches and destroys that mesh. UVs come either from a scaled
 * unit square or from the plane's own size.
 */
using System;
using System.Collections.Generic;
using Unity;
using UnityEngine;
using UnityEngine.Rendering;

namespace Prinetix.Swaperoo
{
    [ExecuteInEditMode]
    public class PlaneMeshGenerator : MonoBehaviour
    {
        /// <summary>
        /// Edge distances from the origin: Right is +X, Left -X, Top +Y and Bottom -Y; Validate
        /// clamps each to zero or more.
        /// </summary>
        [Serializable] public struct PlaneOffsets
        {
            public float Right;
            public float Left;
            public float Top;
            public float Bottom;

            public void Validate()
            {
                Right = Mathf.Max(0, Right);
                Left = Mathf.Max(0, Left);
                Top = Mathf.Max(0, Top);
                Bottom = Mathf.Max(0, Bottom);
            }
        }
        
        [SerializeField] private MeshFilter meshFilter;
        /// <summary>
        /// The default is a 2 × 2 quad centred on the origin.
        /// </summary>
        [SerializeField] private PlaneOffsets offsets = new PlaneOffsets()
        {
            Right = 1,
            Left = 1,
            Top = 1,
            Bottom = 1
        };
        
        /// <summary>
        /// When true, UVs come from uvOffset and uvScale instead of the plane's size.
        /// </summary>
        [SerializeField] private bool useCustomUvs;
        [SerializeField] private Vector2 uvOffset;
        [SerializeField] private Vector2 uvScale = Vector2.one;
        /// <summary>
        /// Collider thickness along Z, split evenly on both sides of the plane because the collider
        /// centre's z is 0.
        /// </summary>
        [SerializeField] private float colliderDepth = 0.1f;

        private Mesh mesh;
        private List<Vector3> vertices;
        private List<Vector3> normals;
        private List<Vector2> uvs;
        private List<int> triangles;

        public Vector3 MeshCenter => new Vector3((offsets.Right - offsets.Left) / 2f, (offsets.Top - offsets.Bottom) / 2f, 0);
        
        public Vector3 MeshSize => new Vector3(offsets.Right + offsets.Left, offsets.Top + offsets.Bottom, colliderDepth);
        
        /// <summary>
        /// The setter neither clamps nor rebuilds; UpdateMesh must run afterwards.
        /// </summary>
        public PlaneOffsets Offsets
        {
            get => offsets;
            set => offsets = value;
        }

        private void Reset()
        {
            if (meshFilter == null)
            {
                meshFilter = GetComponentInChildren<MeshFilter>();
            }
        }

        private void OnValidate()
        {
            offsets.Validate();
        }

        public void UpdateMesh()
        {
            CreateMeshData();

            // One mesh per generator, rebuilt in place.
            if (!mesh)
                mesh = new Mesh { name = $"{name}_Plane" };

            // Clearing first drops old triangle data before the new vertices are set.
            mesh.Clear();
            mesh.SetVertices(vertices);
            mesh.SetNormals(normals);
            mesh.SetUVs(0, uvs);
            mesh.SetTriangles(triangles, 0);
            meshFilter.sharedMesh = mesh;

            UpdateCollider();
        }

        public void DeleteMesh()
        {
            meshFilter.mesh = null;

            // Once destroyed, the mesh tests false, so UpdateMesh will create a new one.
            if(mesh)
                DestroyImmediate(mesh);
        }

        private void CreateMeshData()
        {
            CreateVertices();
            CreateNormals();
            CreateUVs();
            CreateTriangles();
        }

        /// <summary>
        /// The order is bottom-left, top-left, top-right, bottom-right; the UV and triangle lists
        /// index these positions.
        /// </summary>
        private void CreateVertices()
        {
            PlaneOffsets o = offsets;
            
            vertices = new List<Vector3>()
            {
                new Vector3(-o.Left, -o.Bottom, 0),
                new Vector3(-o.Left, o.Top, 0),
                new Vector3(o.Right, o.Top, 0),
                new Vector3(o.Right, -o.Bottom, 0),
            };
        }

        private void CreateNormals()
        {
            // The triangles wind clockwise seen from -Z, so the front face and its normals point
            // to -Z.
            normals = new List<Vector3>()
            {
                Vector3.back,
                Vector3.back,
                Vector3.back,
                Vector3.back
            };
        }
        
        private void CreateUVs()
        {
            if (useCustomUvs)
                CreateUVsCustom();
            else
                CreateUVsAutomatic();
        }

        /// <summary>
        /// Unit square scaled component-wise, then shifted: uvScale (2,3) with zero offset gives
        /// (0,0), (0,3), (2,3), (2,0).
        /// </summary>
        private void CreateUVsCustom()
        {
            uvs = new List<Vector2>()
            {
                Vector2.zero + uvOffset,
                Vector2.up * uvScale + uvOffset,
                Vector2.one * uvScale + uvOffset,
                Vector2.right * uvScale + uvOffset
            };
        }
        
        /// <summary>
        /// One UV unit per local unit: offsets of 1 each give x = y = 2, so the UVs run from (0,0)
        /// to (2,2).
        /// </summary>
        private void CreateUVsAutomatic()
        {
            float x = offsets.Left + offsets.Right;
            float y = offsets.Top + offsets.Bottom;
            
            uvs = new List<Vector2>()
            {
                Vector2.zero,
                Vector2.up      * new Vector2(0, y),
                Vector2.one     * new Vector2(x, y),
                Vector2.right   * new Vector2(x, 0)
            };
        }
        
        /// <summary>
        /// Two triangles sharing the 0–2 diagonal.
        /// </summary>
        private void CreateTriangles()
        {
            triangles = new List<int>()
            {
                0, 1, 2,
                0, 2, 3
            };
        }

        private void UpdateCollider()
        {
            // The collider is changed only when a BoxCollider sits on the MeshFilter's GameObject.
            if (meshFilter.TryGetComponent(out BoxCollider col))
            {
                col.center = MeshCenter;
                col.size = MeshSize;
            }
        }
    }
}
