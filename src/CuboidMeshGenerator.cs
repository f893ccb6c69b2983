/*
 * Builds a box mesh in local space, with each face's distance from the origin set separately and
 * an optional bevel, and sizes a BoxCollider to match. UpdateMesh drives the rebuild:
 * CreateMeshData fills the shared vertex, normal, UV and triangle lists, and UpdateMesh copies
 * them into one reused Mesh, with faces in submesh 0 and bevel strips and corners in submesh 1. It
 * then resizes the collider and raises MeshUpdated. Vertex data is 24 face-corner positions
 * repeated as five copies that differ only in UVs, so face, edge and corner triangles can each use
 * their own UV layout at the same position.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Prinetix.Swaperoo
{
    [ExecuteInEditMode]
    public class CuboidMeshGenerator : MonoBehaviour
    {
        /// <summary>
        /// Distances from the local origin to each face: Right is +X, Left -X, Up +Y, Down -Y,
        /// Front +Z and Back -Z, so the origin need not sit at the box's centre.
        /// </summary>
        [Serializable] public struct CuboidOffsets
        {
            public float Right;
            public float Left;
            public float Up;
            public float Down;
            public float Front;
            public float Back;

            /// <summary>
            /// Clamps every distance to zero or more, so each face stays on its own side of the
            /// origin.
            /// </summary>
            public void Validate()
            {
                Right = Mathf.Max(0, Right);
                Left = Mathf.Max(0, Left);
                Front = Mathf.Max(0, Front);
                Back = Mathf.Max(0, Back);
                Up = Mathf.Max(0, Up);
                Down = Mathf.Max(0, Down);
            }
        }
        
        /// <summary>
        /// Receives the generated mesh; its GameObject is also where UpdateCollider looks for a
        /// BoxCollider.
        /// </summary>
        [SerializeField] private MeshFilter meshFilter;
        /// <summary>
        /// The default is a 1 × 1 × 1 box with one corner at the origin, extending along +X, +Y and
        /// +Z.
        /// </summary>
        [SerializeField] private CuboidOffsets offsets = new CuboidOffsets()
        {
            Right = 1,
            Left = 0,
            Front = 1,
            Back = 0,
            Up = 1,
            Down = 0
        };
        
        /// <summary>
        /// How far each face quad is pulled in from the box edges along its two in-plane axes; zero
        /// or below builds plain faces and no bevel triangles.
        /// </summary>
        [SerializeField] private float bevelWidth;
        /// <summary>
        /// Added to the face UVs after their (1,1) shift; faceUvScale then multiplies the result
        /// component-wise.
        /// </summary>
        [SerializeField] private Vector2 faceUvOffset;
        [SerializeField] private Vector2 faceUvScale = Vector2.one;
        /// <summary>
        /// Multiplies only the V coordinate of the edge-bevel UVs.
        /// </summary>
        [SerializeField] private float bevelUvScale = 1;
        /// <summary>
        /// Extra collider height added above the box top only; the bottom stays at -Down.
        /// </summary>
        [SerializeField] private float verticalColliderExtension;

        /// <summary>
        /// Raised by UpdateMesh once the mesh and the collider are rebuilt.
        /// </summary>
        public Action MeshUpdated;
        
        /// <summary>
        /// Reused across rebuilds; UpdateMesh creates it on demand and DeleteMesh destroys it.
        /// </summary>
        private Mesh mesh;
        /// <summary>
        /// Rebuilt by CreateMeshData on every UpdateMesh; vertices, normals and uvs each hold 120
        /// entries, five copies of 24.
        /// </summary>
        private List<Vector3> vertices;
        private List<Vector3> normals;
        private List<Vector2> uvs;
        private List<int> faceTriangles;
        /// <summary>
        /// Not rebuilt when bevelWidth is zero or below, so it may still hold an earlier bevelled
        /// build or be null.
        /// </summary>
        private List<int> bevelTriangles;

        /// <summary>
        /// Midpoint of the box: Right = 1 and Left = 0 give an X centre of 0.5.
        /// </summary>
        public Vector3 MeshCenter => new Vector3((offsets.Right - offsets.Left) / 2,
            (offsets.Up - offsets.Down) / 2,
            (offsets.Front - offsets.Back) / 2);
        
        /// <summary>
        /// Full extent per axis: Right = 1 and Left = 0 give an X size of 1.
        /// </summary>
        public Vector3 MeshSize => new Vector3(offsets.Right + offsets.Left,
            offsets.Up + offsets.Down,
            offsets.Front + offsets.Back);

        /// <summary>
        /// The setter stores the value without clamping or rebuilding; UpdateMesh must run
        /// afterwards for the change to show.
        /// </summary>
        public CuboidOffsets Offsets
        {
            get => offsets;
            set => offsets = value;
        }
        
        /// <summary>
        /// GetComponentInChildren also searches this GameObject, so a MeshFilter here is picked
        /// before one on a child.
        /// </summary>
        private void Reset()
        {
            if (meshFilter == null)
                meshFilter = GetComponentInChildren<MeshFilter>();
        }

        /// <summary>
        /// Only clamps the offsets; the mesh keeps its old shape until UpdateMesh runs.
        /// </summary>
        private void OnValidate()
        {
            offsets.Validate();
        }

        public void UpdateMesh()
        {
            // The lists are filled first, so the mesh written below matches the current fields.
            CreateMeshData();

            // One mesh per generator, rebuilt in place; faces and bevels are two submeshes.
            if (!mesh)
                mesh = new Mesh { name = $"{name}_Cuboid" };

            // Clearing first drops the old triangles, so earlier index lists are not checked
            // against the new vertex data.
            mesh.Clear();
            mesh.SetVertices(vertices);
            mesh.SetNormals(normals);
            mesh.SetUVs(0, uvs);
            // Submesh 1 exists even when it is empty, so a renderer can keep a separate bevel
            // material either way.
            mesh.subMeshCount = 2;
            mesh.SetTriangles(faceTriangles, 0);
            // Without a bevel, bevelTriangles is stale or null, so an empty list is passed
            // instead.
            mesh.SetTriangles(bevelWidth > 0 ? bevelTriangles : new List<int>(), 1);
            meshFilter.sharedMesh = mesh;

            // The collider is resized before MeshUpdated fires, so listeners see both in their new
            // state.
            UpdateCollider();
            MeshUpdated?.Invoke();
        }

        public void DeleteMesh()
        {
            meshFilter.mesh = null;
            
            // Once destroyed, the mesh tests false, so the next UpdateMesh creates a fresh one.
            if(mesh)
                DestroyImmediate(mesh);
        }

        /// <summary>
        /// Vertices, normals and UVs are built the same way whether or not there is a bevel; only
        /// the triangle lists depend on bevelWidth.
        /// </summary>
        private void CreateMeshData()
        {
            CreateVertices();
            CreateNormals();
            CreateUVs();

            if (bevelWidth <= 0)
            {
                CreateDefaultTriangles();
            }
            else
            {
                CreateBeveledTriangles();
            }
        }

        /// <summary>
        /// Template indices are Right 0–3, Front 4–7, Left 8–11, Back 12–15, Up 16–19 and Down
        /// 20–23. Side faces form a ring (Right, Front, Left, Back), so each side quad's vertices 2
        /// and 3 meet the next face's 0 and 1 across a vertical edge. With Right = 1, Down = 0,
        /// Back = 0 and bevelWidth = 0.1, vertex 0 lies at (1, 0.1, 0.1).
        /// </summary>
        private void CreateVertices()
        {
            CuboidOffsets o = offsets;

            var vertexTemplate = new List<Vector3>
            {
                // Right face vertices
                new Vector3( o.Right,   -o.Down + bevelWidth,   -o.Back + bevelWidth ),
                new Vector3( o.Right,   o.Up - bevelWidth,      -o.Back + bevelWidth ),
                new Vector3( o.Right,   o.Up - bevelWidth,      o.Front - bevelWidth ),
                new Vector3( o.Right,   -o.Down + bevelWidth,   o.Front - bevelWidth ),
                
                // Front face vertices
                new Vector3( o.Right - bevelWidth,      -o.Down + bevelWidth,   o.Front ),
                new Vector3( o.Right - bevelWidth,      o.Up - bevelWidth,      o.Front ),
                new Vector3( -o.Left + bevelWidth,      o.Up - bevelWidth,      o.Front ),
                new Vector3( -o.Left + bevelWidth,      -o.Down + bevelWidth,   o.Front ),
                
                // Left face vertices
                new Vector3( -o.Left,   -o.Down + bevelWidth,   o.Front - bevelWidth ),
                new Vector3( -o.Left,   o.Up - bevelWidth,      o.Front - bevelWidth ),
                new Vector3( -o.Left,   o.Up - bevelWidth,      -o.Back + bevelWidth ),
                new Vector3( -o.Left,   -o.Down + bevelWidth,   -o.Back + bevelWidth ),
                
                // Back face vertices
                new Vector3( -o.Left + bevelWidth,      -o.Down + bevelWidth,   -o.Back ),
                new Vector3( -o.Left + bevelWidth,      o.Up - bevelWidth,      -o.Back ),
                new Vector3( o.Right - bevelWidth,      o.Up - bevelWidth,      -o.Back ),
                new Vector3( o.Right - bevelWidth,      -o.Down + bevelWidth,   -o.Back ),
                
                // Up face vertices
                new Vector3( -o.Left + bevelWidth,      o.Up,   -o.Back + bevelWidth ),
                new Vector3( -o.Left + bevelWidth,      o.Up,   o.Front - bevelWidth ),
                new Vector3( o.Right - bevelWidth,      o.Up,   o.Front - bevelWidth ),
                new Vector3( o.Right - bevelWidth,      o.Up,   -o.Back + bevelWidth ),
                
                // Down face vertices
                new Vector3( -o.Left + bevelWidth,      -o.Down,   o.Front - bevelWidth ),
                new Vector3( -o.Left + bevelWidth,      -o.Down,   -o.Back + bevelWidth ),
                new Vector3( o.Right - bevelWidth,      -o.Down,   -o.Back + bevelWidth ),
                new Vector3( o.Right - bevelWidth,      -o.Down,   o.Front - bevelWidth )
            };
            
            // Five identical copies: 0–23 carry face UVs, 24–47 vertical-edge bevel UVs, 48–71 and
            // 72–95 the two horizontal-edge sets, and 96–119 corner UVs. The triangle builders
            // rely on these base indices.
            vertices = new List<Vector3>();
            for(int i = 0; i < 5; i++)
                vertices.AddRange(vertexTemplate);
        }

        /// <summary>
        /// Each copy gets its face's outward normal; bevel and corner triangles join vertices of
        /// different faces, so shading blends between the adjoining normals.
        /// </summary>
        private void CreateNormals()
        {
            var normalTemplate = new List<Vector3>
            {
                Vector3.right, Vector3.right, Vector3.right, Vector3.right,
                Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward,
                Vector3.left, Vector3.left, Vector3.left, Vector3.left,
                Vector3.back, Vector3.back, Vector3.back, Vector3.back,
                Vector3.up, Vector3.up, Vector3.up, Vector3.up,
                Vector3.down, Vector3.down, Vector3.down, Vector3.down
            };
            
            normals = new List<Vector3>();
            for(int i = 0; i < 5; i++)
                normals.AddRange(normalTemplate);
        }
        
        /// <summary>
        /// Appends five 24-entry UV sets in the same order as the vertex copies, so entry i of each
        /// set belongs to template vertex i.
        /// </summary>
        private void CreateUVs()
        {
            CuboidOffsets o = offsets;

            // Planar face UVs in the box's own units, taken from the full offsets rather than the
            // inset corners, so a face's UV span does not change with bevelWidth.
            var faceUvTemplate = new List<Vector2>
            {
                // Right face
                new Vector2(-o.Back, -o.Down),
                new Vector2(-o.Back, o.Up),
                new Vector2(o.Front, o.Up),
                new Vector2(o.Front, -o.Down),
                
                // Front face
                new Vector2(-o.Right, -o.Down),
                new Vector2(-o.Right, o.Up),
                new Vector2(o.Left, o.Up),
                new Vector2(o.Left, -o.Down),
                
                // Left face
                new Vector2(-o.Front, -o.Down),
                new Vector2(-o.Front, o.Up),
                new Vector2(o.Back, o.Up),
                new Vector2(o.Back, -o.Down),
                
                // Back face
                new Vector2(-o.Left, -o.Down),
                new Vector2(-o.Left, o.Up),
                new Vector2(o.Right, o.Up),
                new Vector2(o.Right, -o.Down),
                
                // Up face
                new Vector2(-o.Left, -o.Back),
                new Vector2(-o.Left, o.Front),
                new Vector2(o.Right, o.Front),
                new Vector2(o.Right, -o.Back),
                
                // Down face
                new Vector2(-o.Left, -o.Front),
                new Vector2(-o.Left, o.Back),
                new Vector2( o.Right, o.Back),
                new Vector2( o.Right, -o.Front)
            };
            
            for (int i = 0; i < faceUvTemplate.Count; i++)
            {
                // With Back = 0, Down = 0, zero offset and scale (2,2), right-face vertex 0 goes
                // from (0,0) to (1,1), then to (2,2).
                faceUvTemplate[i] += faceUvOffset + Vector2.one;
                faceUvTemplate[i] *= faceUvScale;
            }

            // For the vertical edges, U is 0.5 on each side quad's vertices 0 and 1 and 0 on
            // vertices 2 and 3. A strip from one face's 2–3 to the next face's 0–1 therefore spans
            // U 0 to 0.5, while V follows height. The up and down entries are not used by those
            // triangles.
            List<Vector2> rightBevelUvs = new List<Vector2>
            {
                new Vector2( 0.5f, -o.Down ),
                new Vector2( 0.5f, o.Up ),
                new Vector2( 0f, o.Up ),
                new Vector2( 0f, -o.Down ),
                new Vector2( 0.5f, -o.Down ),
                new Vector2( 0.5f, o.Up ),
                new Vector2( 0f, o.Up ),
                new Vector2( 0f, -o.Down ),
                new Vector2( 0.5f, -o.Down ),
                new Vector2( 0.5f, o.Up ),
                new Vector2( 0f, o.Up ),
                new Vector2( 0f, -o.Down ),
                new Vector2( 0.5f, -o.Down ),
                new Vector2( 0.5f, o.Up ),
                new Vector2( 0f, o.Up ),
                new Vector2( 0f, -o.Down ),
                Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero,
                Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero,
            };

            // V is shifted by 0.5, then scaled: Up = 1 gives (1 + 0.5) × bevelUvScale.
            for (int i = 0; i < rightBevelUvs.Count; i++)
            {
                rightBevelUvs[i] += new Vector2(0, 0.5f);
                rightBevelUvs[i] *= new Vector2(1, bevelUvScale);
            }

            // Used by the four edges that run along Z (base 48). Side vertices get U 0 and up/down
            // vertices U 0.5, and V follows the Z coordinate on both sides of each strip.
            List<Vector2> upBevelUvs = new List<Vector2>
            {
                new Vector2( 0, -o.Back ),
                new Vector2( 0, -o.Back ),
                new Vector2( 0, o.Front ),
                new Vector2( 0, o.Front ),
                new Vector2( 0, -o.Right ),
                new Vector2( 0, -o.Right ),
                new Vector2( 0, o.Left ),
                new Vector2( 0, o.Left ),
                new Vector2( 0, -o.Front ),
                new Vector2( 0, -o.Front ),
                new Vector2( 0, o.Back ),
                new Vector2( 0, o.Back ),
                new Vector2( 0, -o.Left ),
                new Vector2( 0, -o.Left ),
                new Vector2( 0, o.Right ),
                new Vector2( 0, o.Right ),
                new Vector2( 0.5f, o.Back ),
                new Vector2( 0.5f, -o.Front ),
                new Vector2( 0.5f, o.Front ),
                new Vector2( 0.5f, -o.Back ),
                new Vector2( 0.5f, -o.Front ),
                new Vector2( 0.5f, o.Back ),
                new Vector2( 0.5f, -o.Back ),
                new Vector2( 0.5f, o.Front )
            };

            for (int i = 0; i < upBevelUvs.Count; i++)
            {
                upBevelUvs[i] += new Vector2(0, 0.5f);
                upBevelUvs[i] *= new Vector2(1, bevelUvScale);
            }

            // Used by the front and back edges of the top and bottom (base 72), with side vertices
            // at U 0 and up/down vertices at U 0.5.
            List<Vector2> downBevelUvs = new List<Vector2>()
            {
                new Vector2( 0, -o.Back ),
                new Vector2( 0, -o.Back ),
                new Vector2( 0, o.Front ),
                new Vector2( 0, o.Front ),
                new Vector2( 0, -o.Right ),
                new Vector2( 0, -o.Right ),
                new Vector2( 0, o.Left ),
                new Vector2( 0, o.Left ),
                new Vector2( 0, -o.Front ),
                new Vector2( 0, -o.Front ),
                new Vector2( 0, o.Back ),
                new Vector2( 0, o.Back ),
                new Vector2( 0, -o.Left ),
                new Vector2( 0, -o.Left ),
                new Vector2( 0, o.Right ),
                new Vector2( 0, o.Right ),
                new Vector2( 0.5f, -o.Left),
                new Vector2( 0.5f, o.Left),
                new Vector2( 0.5f, -o.Right),
                new Vector2( 0.5f, o.Right),
                new Vector2( 0.5f, o.Left),
                new Vector2( 0.5f, -o.Left),
                new Vector2( 0.5f, o.Right),
                new Vector2( 0.5f, -o.Right)
            };

            for (int i = 0; i < downBevelUvs.Count; i++)
            {
                downBevelUvs[i] += new Vector2(0, 0.5f);
                downBevelUvs[i] *= new Vector2(1, bevelUvScale);
            }

            // Every corner triangle has one side vertex at (0.5,0), one at (1,0) and its up or
            // down vertex at (0.75,0.433). Because 0.433 ≈ 0.5·√3/2, these form an equilateral
            // triangle of side 0.5 in UV space.
            Vector2[] cornerUvTemplate = new[]
            {
                new Vector2(0.5f, 0),
                new Vector2(0.5f, 0),
                new Vector2(1, 0),
                new Vector2(1, 0),
                new Vector2(0.5f, 0),
                new Vector2(0.5f, 0),
                new Vector2(1, 0),
                new Vector2(1, 0),
                new Vector2(0.5f, 0),
                new Vector2(0.5f, 0),
                new Vector2(1, 0),
                new Vector2(1, 0),
                new Vector2(0.5f, 0),
                new Vector2(0.5f, 0),
                new Vector2(1, 0),
                new Vector2(1, 0),
                new Vector2(0.75f, 0.433f),
                new Vector2(0.75f, 0.433f),
                new Vector2(0.75f, 0.433f),
                new Vector2(0.75f, 0.433f),
                new Vector2(0.75f, 0.433f),
                new Vector2(0.75f, 0.433f),
                new Vector2(0.75f, 0.433f),
                new Vector2(0.75f, 0.433f)
            };
            
            uvs = new List<Vector2>();
            uvs.AddRange(faceUvTemplate);
            uvs.AddRange(rightBevelUvs);
            uvs.AddRange(upBevelUvs);
            uvs.AddRange(downBevelUvs);
            uvs.AddRange(cornerUvTemplate);
        }

        /// <summary>
        /// 36 indices: 6 faces × 2 triangles × 3.
        /// </summary>
        private void CreateDefaultTriangles()
        {
            faceTriangles = new List<int>(6*6);
            CreateFaceTriangles();
        }

        /// <summary>
        /// CreateBevelTriangles must run before CreateCornerTriangles, because it allocates the
        /// bevelTriangles list that the corners are appended to.
        /// </summary>
        private void CreateBeveledTriangles()
        {
            faceTriangles = new List<int>(96);
            CreateFaceTriangles();
            CreateBevelTriangles();
            CreateCornerTriangles();
        }

        /// <summary>
        /// Two triangles per quad, (0,1,2) and (0,2,3), offset by 4 per face; they index only the
        /// first vertex copy.
        /// </summary>
        private void CreateFaceTriangles()
        {
            for (int i = 0; i < 6; i++)
            {
                int offset = 4 * i;
                faceTriangles.Add(offset);
                faceTriangles.Add(offset + 1);
                faceTriangles.Add(offset + 2);
                faceTriangles.Add(offset);
                faceTriangles.Add(offset + 2);
                faceTriangles.Add(offset + 3);
            }
        }

        /// <summary>
        /// Twelve edge strips of two triangles each, 72 indices in all.
        /// </summary>
        private void CreateBevelTriangles()
        {
            bevelTriangles = new List<int>();
            
            // Right face
            for(int i = 0; i < 4; i++)
            {
                // Vertical edges on copy 24: side face i's vertices 3 and 2 join the next face's 0
                // and 1, wrapping with % 16. For i = 3 the indices are 39, 38, 25 and 39, 25, 24,
                // which closes the ring back at Right.
                int offset = 4 * i;
                
                bevelTriangles.Add(24 + offset + 3);
                bevelTriangles.Add(24 + offset + 2);
                bevelTriangles.Add(24 + (offset + 5) % 16);
                bevelTriangles.Add(24 + offset + 3);
                bevelTriangles.Add(24 + (offset + 5) % 16);
                bevelTriangles.Add(24 + (offset + 4) % 16);
            }
            
            //Front and back face
            for(int i = 0; i < 4; i++)
            {
                int offset = 4 * i;
                // Top edges, alternating copy 48 for Right and Left and copy 72 for Front and
                // Back. Up vertex 19 − i pairs with 18 − i, except at i = 3, where the ternary
                // yields 19 so that 16 wraps back to 19. That gives 88, 91, 86 and 88, 86, 85,
                // joining the up face's back edge to the back face's top.
                int copyOffset = (i % 2 == 0) ? 48 : 72;

                bevelTriangles.Add(copyOffset + 19 - i);
                bevelTriangles.Add(copyOffset + (19 - (i == 3 ? -1 : i)) - 1);
                bevelTriangles.Add(copyOffset + offset + 2);

                bevelTriangles.Add(copyOffset + 19 - i);
                bevelTriangles.Add(copyOffset + offset + 2);
                bevelTriangles.Add(copyOffset + offset + 1);
            }
            
            // Top and bottom face
            for (int i = 0; i < 4; i++)
            {
                int offset = 4 * i;
                // Bottom edges in the same alternation: down vertices 20 + (i+3)%4 and 20 +
                // (i+2)%4 join side face i's vertices 0 and 3. For i = 0 this gives 71, 70, 48 and
                // 71, 48, 51, the right face's bottom edge.
                int copyOffset = (i % 2 == 0) ? 48 : 72;
                
                bevelTriangles.Add(copyOffset + 20 + (i + 3) % 4);
                bevelTriangles.Add(copyOffset + 20 + (i + 2) % 4);
                bevelTriangles.Add(copyOffset + offset);

                bevelTriangles.Add(copyOffset + 20 + (i + 3) % 4);
                bevelTriangles.Add(copyOffset + offset);
                bevelTriangles.Add(copyOffset + offset + 3);
            }
        }

        /// <summary>
        /// One triangle per box corner from the last copy. Each joins the two side vertices meeting
        /// at a vertical edge with the up or down vertex there, filling the gap where three bevel
        /// strips meet.
        /// </summary>
        private void CreateCornerTriangles()
        {
            List<int> adjacencyBasedBevelTriangleTemplate = new List<int>();
            
            // Top and bottom cap
            for (int i = 0; i < 4; i++)
            {
                // This loop yields the four top corners: for i = 0, Mod(-2,16) = 14 gives back
                // vertex 14, up vertex 19 and right vertex 1, the right-back top corner.
                adjacencyBasedBevelTriangleTemplate.Add(Mod(4 * i - 2, 16));
                adjacencyBasedBevelTriangleTemplate.Add(20 - (i + 1));
                adjacencyBasedBevelTriangleTemplate.Add(4 * i + 1);
            }
            
            // Side caps
            for (int i = 0; i < 4; i++)
            {
                // This loop yields the four bottom corners: for i = 0 it gives 15, 0 and 22, the
                // right-back bottom corner.
                adjacencyBasedBevelTriangleTemplate.Add(Mod(4 * i - 1, 16));
                adjacencyBasedBevelTriangleTemplate.Add(4 * i);
                adjacencyBasedBevelTriangleTemplate.Add(20 + (i + 2) % 4);
            }

            for (int i = 0; i < adjacencyBasedBevelTriangleTemplate.Count; i++)
            {
                // Adding 4 × 24 = 96 moves every index into the corner UV copy.
                adjacencyBasedBevelTriangleTemplate[i] += 4 * 24;
            }
            
            bevelTriangles.AddRange(adjacencyBasedBevelTriangleTemplate);
        }

        private void UpdateCollider()
        {
            // The collider is changed only when a BoxCollider sits on the MeshFilter's GameObject.
            if (meshFilter.TryGetComponent(out BoxCollider col))
            {
                // Only the top rises: Up = 1, Down = 0 and an extension of 0.5 give a centre y of
                // 0.75 and a size y of 1.5, spanning 0 to 1.5.
                Vector3 center = MeshCenter + Vector3.up * (verticalColliderExtension / 2);
                Vector3 size = MeshSize + Vector3.up * verticalColliderExtension;
            
                col.center = center;
                col.size = size;
            }
        }

        /// <summary>
        /// Non-negative remainder for positive n: C#'s % keeps the dividend's sign, so -2 % 16 is
        /// -2, and adding 16 gives 14.
        /// </summary>
        private static int Mod(int k, int n) { return ((k %= n) < 0) ? k+n : k; }
    }
}
