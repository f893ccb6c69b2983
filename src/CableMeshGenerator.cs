/*
 * Builds a round tube mesh along the knots of the spline container on this object. Temporary
 * GameObjects place a ring of vertices around each end knot and a run of rings along a rounded
 * corner at each interior knot. A frame transform is turned step by step through each bend to
 * orient those rings. Each ring is stored twice, seam vertices are appended, and the triangle, UV
 * and normal steps index into that layout. knotCount holds the knot count until ring placement and
 * the ring count after it, so the steps must run in GenerateMesh's order.
 */
using UnityEngine;
using UnityEngine.Splines;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Serialization;

namespace Prinetix.Swaperoo
{
    public class CableMeshGenerator : MonoBehaviour
    {
        /// <summary>
        /// A knot or ring center and, once placed, the world positions of the ring of vertices
        /// around it.
        /// </summary>
        private class Knot
        {
            public Vector3 Position;
            public Vector3[] VertexPositions;
        }

        /// <summary>
        /// Number of vertices in each ring around the tube.
        /// </summary>
        [SerializeField] private int subdivision = 8;
        [SerializeField] private float pipeRadius = 0.1f;
        /// <summary>
        /// Number of rings placed around each interior knot's corner; the frame turns in
        /// edgeSubdivision + 1 equal steps across a bend.
        /// </summary>
        [SerializeField] private int edgeSubdivision = 4;
        [HideInInspector] public MeshFilter meshFilter;
        [HideInInspector] public SplineContainer spline;
        private GameObject verticesPositionsParent;
        private Mesh mesh;
        private int knotCount;
        /// <summary>
        /// Each ring's vertices are written twice; the triangles use one copy for even quads and
        /// the other for odd quads, and the normal step averages the two.
        /// </summary>
        private const int VertexCountPerVertexPos = 2;

        public void GenerateMesh()
        {
            GetReferences();

            // An absent spline, or one with fewer than the two knots a tube needs, builds no tube.
            if (spline == null || spline.Spline == null || spline.Spline.Count < 2) return;

            // This parent holds every temporary ring transform and is destroyed at the end of
            // UpdateMesh.
            CreateKnotTransformParent();

            var knots = SetVerticesPositions();
            var vertices = CreateVertices(knots);
            var triangles = CreateTriangles(vertices);
            var uv = CreateUV(knots);

            UpdateMesh(vertices, triangles, uv);
        }

        private void GetReferences()
        {
            spline = GetComponent<SplineContainer>();
            if (spline == null) return;
            knotCount = spline.Spline.Count;
            
            meshFilter = GetComponent<MeshFilter>();
            // The mesh of the previous call is replaced, so it is destroyed first.
            if (mesh) DestroyImmediate(mesh);
            mesh = new Mesh { name = "Cable" };
            meshFilter.mesh = mesh;
        }

        private void CreateKnotTransformParent()
        {
            verticesPositionsParent = new GameObject
            {
                name = "Vertices Parent",
                transform = { parent = transform }
            };
        }

        private List<Knot> SetVerticesPositions()
        {
            var knots = new List<Knot>();
            var knotsWithEdges = new List<Knot>();

            // The frame transform carries the running tube orientation from the first knot through
            // each bend to the last; it is destroyed once all rings are placed.
            var frameTransformGO = new GameObject
            {
                name = "Frame Transform",
                transform = { parent = transform }
            };
            
            SaveKnotPositions(knots);

            for (var i = 0; i < knotCount; i++)
            {
                var knotTransform = CreateKnotTransform(knots[i], i);

                // Only the first and last knots get a single ring; every other knot is replaced by
                // its corner rings.
                if (i < 1 || i > knotCount - 2)
                {
                    // The ring is built flat and then turned by LookAt or the frame rotation,
                    // since its vertex transforms are children of the knot transform.
                    var verticesPositions = CreateVerticesTransforms(knotTransform);

                    if (i == 0)
                    {
                        knotTransform.LookAt(knots[1].Position);
                        frameTransformGO.transform.rotation = knotTransform.rotation;
                        knotsWithEdges.Add(knots[0]);
                    }
                    else if (i == knotCount - 1)
                    {
                        // The last ring takes the frame after all bends have been applied rather
                        // than a look direction.
                        knotTransform.rotation = frameTransformGO.transform.rotation;
                        knotsWithEdges.Add(knots[knots.Count - 1]);
                    }
                    
                    SetRotatedVerticesPositions(knots[i], verticesPositions);
                }
                else
                {
                    CreateEdgeLoops(knots, knotsWithEdges, i, frameTransformGO.transform, knotTransform);
                }
            }
            
            // From here knotCount is the ring count, since each interior knot became
            // edgeSubdivision rings. Example: 4 knots with edgeSubdivision 4 give 2 * 4 + 2 = 10
            // rings.
            knotCount = ((knotCount - 2) * edgeSubdivision) + 2;
            
            DestroyImmediate(frameTransformGO);
            
            return knotsWithEdges;
        }

        private void SaveKnotPositions(List<Knot> knots)
        {
            List<BezierKnot> bezierKnots = new List<BezierKnot>();
            
            foreach (var knot in spline.Spline.Knots)
            {
                bezierKnots.Add(knot);
                    
                var savedKnot = new Knot
                {
                    Position = knot.Position
                };
                
                knots.Add(savedKnot);
            }
            
            // Each stored knot is written back with BezierTangent.In as the main tangent.
            for (var i = 0; i < spline.Spline.Knots.Count(); i++)
            {
                spline.Spline.SetKnot(i, bezierKnots[i], BezierTangent.In);
            }
        }

        private Transform CreateKnotTransform(Knot knot, int knotIndex)
        {
            // The name is the spline knot index, so all rings of one corner share a name.
            var knotTransformGO = new GameObject(knotIndex.ToString())
            {
                transform = { parent = verticesPositionsParent.transform, localPosition = knot.Position }
            };

            return knotTransformGO.transform;
        }

        private Transform[] CreateVerticesTransforms(Transform knotTransform)
        {
            var verticesTransforms = new Transform[subdivision];
            var verticesPositions = new Vector3[subdivision];
            // Example: 8 subdivisions give a step of 45 degrees, expressed in radians.
            var angleStep = (2f * Mathf.PI) / subdivision;

            for (var m = 0; m < subdivision; m++)
            {
                // GetPointOnCircle lays the ring in the world XY plane around the knot; the
                // parent's later rotation turns it to face along the tube.
                verticesPositions[m] = GetPointOnCircle(knotTransform.position, pipeRadius, m * angleStep);

                var verticesTransformGO = new GameObject(m.ToString())
                {
                    transform = { parent = knotTransform, position = verticesPositions[m] }
                };

                verticesTransforms[m] = verticesTransformGO.transform;
            }

            return verticesTransforms;
        }

        private void SetRotatedVerticesPositions(Knot knot, Transform[] verticesTransforms)
        {
            knot.VertexPositions = new Vector3[subdivision];

            for (var i = 0; i < subdivision; i++)
            {
                // These are world positions, so they include any move and rotation already applied
                // to the knot transform.
                knot.VertexPositions[i] = verticesTransforms[i].position;
            }
        }

        private void CreateEdgeLoops(List<Knot> knots, List<Knot> knotsWithEdges, int index, Transform frameTransform,
            Transform knotTransform)
        {
            var currentKnot = knots[index].Position;
            var previousKnot = knots[index - 1].Position;
            var nextKnot = knots[index + 1].Position;
            var knotsDirection = currentKnot - previousKnot;
            var previousDirection = previousKnot - currentKnot;
            var nextDirection = nextKnot - currentKnot;
            var anglePreviousToNext = Vector3.Angle(knotsDirection, nextDirection);
            // Example: a straight run has 180 degrees between the directions, giving 1 + cos = 0,
            // so the corner collapses onto the knot. A right angle gives 1, offsetting start and
            // end by one pipe radius, and a full fold gives 2.
            var curvatureAmount = CalculateCurvature(Vector3.Angle(previousDirection, nextDirection));
            var startPosition = Vector3.MoveTowards(currentKnot, previousKnot, pipeRadius * curvatureAmount);
            var endPosition = Vector3.MoveTowards(currentKnot, nextKnot, pipeRadius * curvatureAmount);
            var edgePositions = new Vector3[edgeSubdivision];
            edgePositions[0] = startPosition;

            for (var i = 1; i < edgeSubdivision - 1; i++)
            {
                // Inner rings follow a quadratic Bezier with the knot as handle; example:
                // edgeSubdivision 4 puts them at progress 1/3 and 2/3 between the fixed start and
                // end rings.
                var progress = (1f / (edgeSubdivision - 1)) * i;

                edgePositions[i] = CalculatePosOnBezierCurve(startPosition, endPosition, currentKnot, progress);
            }

            edgePositions[edgePositions.Length - 1] = endPosition;

            // The bend axis is perpendicular to both the incoming and outgoing directions.
            var perpendicularVector = Vector3.Cross(knotsDirection, nextDirection);

            for (var i = 0; i < edgeSubdivision; i++)
            {
                // The frame turns one step before each ring and once more after the loop, so
                // edgeSubdivision + 1 steps cover the whole bend. Example: a 90 degree bend with 4
                // rings turns 18 degrees per step, placing rings at 18, 36, 54 and 72 degrees and
                // leaving the frame at 90.
                frameTransform.transform.Rotate(perpendicularVector, anglePreviousToNext / (edgeSubdivision + 1), Space.World);
                knotTransform.rotation = frameTransform.transform.rotation;

                NewEdgeKnot(edgePositions[i], knotTransform.rotation, index, knotsWithEdges, knots[index]);
            }

            frameTransform.transform.Rotate(perpendicularVector, anglePreviousToNext / (edgeSubdivision + 1), Space.World);
        }

        private void NewEdgeKnot(Vector3 position, Quaternion edgeRotation, int currentKnotIndex, List<Knot> edgeKnots, Knot currentEdgeKnot)
        {
            // The ring is built around the original knot position; the transform is then moved to
            // the corner point and turned, carrying its child vertices along.
            var knotTransform = CreateKnotTransform(currentEdgeKnot, currentKnotIndex);
            var verticesPositions = CreateVerticesTransforms(knotTransform);

            knotTransform.position = position;
            knotTransform.rotation = edgeRotation;

            var newEdgeKnot = new Knot
            {
                Position = knotTransform.position,
            };

            SetRotatedVerticesPositions(newEdgeKnot, verticesPositions);
            
            edgeKnots.Add(newEdgeKnot);
        }

        private static Vector3 GetPointOnCircle(Vector3 knotPosition, float radius, float radAngle)
        {
            return new Vector3
            {
                x = radius * Mathf.Cos(radAngle) + knotPosition.x,
                y = radius * Mathf.Sin(radAngle) + knotPosition.y,
                z = knotPosition.z
            };
        }

        private static float CalculateCurvature(float degrees)
        {
            var radians = degrees * Mathf.Deg2Rad;
            var cos = Mathf.Cos(radians);

            return 1 + cos;
        }

        private static Vector3 CalculatePosOnBezierCurve(Vector3 startPoint, Vector3 endPoint, Vector3 handlePoint, float progress)
        {
            // Two lerps toward and away from the handle, then a lerp between them, give the
            // quadratic Bezier point.
            var lerpStartToHandle = Vector3.Lerp(startPoint, handlePoint, progress);
            var lerpHandleToEnd = Vector3.Lerp(handlePoint, endPoint, progress);
            return Vector3.Lerp(lerpStartToHandle, lerpHandleToEnd, progress);
        }

        private List<Vector3> CreateVertices(List<Knot> knots)
        {
            var vertices = new List<Vector3>();

            // Example: with 2 rings and 8 subdivisions this writes 32 vertices, and the seam adds
            // 2 more.
            for (var i = 0; i < knotCount; i++)
            {
                for (var j = 0; j < VertexCountPerVertexPos; j++)
                {
                    foreach (var vertexPosition in knots[i].VertexPositions)
                    {
                        vertices.Add(vertexPosition);
                    }
                }
            }
            
            // Seam vertices follow in reverse ring order: vertex 0 of the last ring, two copies of
            // vertex 0 for each interior ring, then vertex 0 of the first ring, 2 * (rings - 1) in
            // total.
            vertices.Add(knots[^1].VertexPositions[0]);
            
            for (var i = knots.Count - 2; i > 0; i--)
            {
                vertices.Add(knots[i].VertexPositions[0]);
                vertices.Add(knots[i].VertexPositions[0]);
            }
            
            vertices.Add(knots[0].VertexPositions[0]);

            return vertices;
        }

        private List<int> CreateTriangles(List<Vector3> vertices)
        {
            // segmentIndexCount is the index count of one segment: subdivision quads of 2 triangles
            // with 3 indices each.
            var segmentIndexCount = subdivision * 3 * 2;
            // Each ring takes subdivision * 2 slots, so this is the next ring's first vertex, and
            // nextRingCopyStart is the start of that ring's second copy.
            var nextRingStart = subdivision * 2;
            var nextRingCopyStart = nextRingStart + subdivision;
            // The first quad joins the first copy's vertices 0 and 1 to the next ring; the second
            // starts at the second copy's vertex 1.
            var triangles = new int[]
            {
                0, 1, nextRingStart, 1, nextRingStart + 1, nextRingStart, 
                subdivision + 1, subdivision + 2, nextRingCopyStart + 1, subdivision + 2, nextRingCopyStart + 2, nextRingCopyStart + 1
            };

            var trianglesList = new List<int>(triangles);

            // Each new index repeats the one 12 places earlier plus 2, so the two-quad pattern
            // advances two vertices at a time until one segment of subdivision quads is filled.
            for (var j = triangles.Length; j < segmentIndexCount; j++)
            {
                trianglesList.Add(trianglesList[j - triangles.Length] + 2);
            }

            // Each further segment repeats the previous one shifted by one ring of subdivision * 2
            // vertices, giving rings - 1 segments in all.
            for (var j = 0; j < knotCount - 2; j++)
            {
                for (var i = 0; i < segmentIndexCount; i++)
                {
                    trianglesList.Add(trianglesList[i + j * segmentIndexCount] + subdivision * 2);
                }
            }

            for (var i = 0; i < knotCount - 1; i++)
            {
                // The last quad of each segment wraps around the ring, so three of its indices are
                // redirected to seam vertices. For segment i, Count - (2i + 1) is a seam copy of
                // ring i's vertex 0 and Count - (2i + 2) a seam copy of ring i + 1's.
                trianglesList[(segmentIndexCount + (i) * segmentIndexCount) - 5] = vertices.Count - ((i * 2 + 1));
                trianglesList[(segmentIndexCount + (i) * segmentIndexCount) - 3] = vertices.Count - ((i * 2 + 1));
                trianglesList[(segmentIndexCount + (i) * segmentIndexCount) - 2] = vertices.Count - ((i * 2 + 2));
            }

            return trianglesList;
        }

        private List<Vector2> CreateUV(List<Knot> knots)
        {
            var uv = new List<Vector2>();
            // U runs from 1 at vertex 0 downward around the ring, and the seam vertices get 0, so
            // the texture spans each ring once.
            var uvChange = 1f / subdivision;

            for (var j = 0; j < knotCount; j++)
            {
                for (var k = 0; k < VertexCountPerVertexPos; k++)
                {
                    for (var m = 0; m < subdivision; m++)
                    {
                        var yPos = 0f;
                        // This indexes the previous ring's second-copy first vertex; V adds the
                        // distance between consecutive ring centers, so rings 0.5 apart get V of
                        // 0, 0.5 and 1.0.
                        var uvPrevious = j * subdivision * 2 - subdivision;

                        if (j > 0)
                        {
                            yPos = uv[uvPrevious].y + (knots[j].Position - knots[j - 1].Position).magnitude;
                        }

                        uv.Add(new Vector2(1f - (m * uvChange), yPos));
                    }
                }
            }

            // Seam UVs follow the seam vertex order, each with U 0 and its ring's V, ending with
            // the first ring at (0, 0).
            uv.Add(new Vector2(0, uv[^1].y));

            for (var i = knotCount - 2; i > 0; i--)
            {
                uv.Add(new Vector2(0, uv[i * subdivision * 2].y));
                uv.Add(new Vector2(0, uv[i * subdivision * 2].y));
            }

            uv.Add(new Vector2(0, 0));

            return uv;
        }

        private void UpdateMesh(List<Vector3> vertices, List<int> triangles, List<Vector2> uv)
        {
            mesh.Clear();
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv = uv.ToArray();
            mesh.RecalculateNormals();
            // After normals are recalculated, both copies of each ring vertex get their mean, so
            // the doubled vertices shade as one.
            var averagedNormals = new Vector3[vertices.Count];

            for (var k = 0; k < knotCount; k++)
            {
                var i = k * subdivision * 2;
                var j = i + subdivision;

                for (var m = 0; m < subdivision; m++)
                {
                    averagedNormals[m + i] = averagedNormals[m + j] = (mesh.normals[m + i] + mesh.normals[m + j]) / 2f;
                }

                if (k > 0 && k < knotCount - 1)
                {
                    // Seam vertices copy the normal of their ring's vertex 0, counted back from
                    // the end in the order CreateVertices appended them.
                    averagedNormals[averagedNormals.Length - (k * VertexCountPerVertexPos)] = averagedNormals[i];
                    averagedNormals[averagedNormals.Length - (k * VertexCountPerVertexPos + 1)] = averagedNormals[j];
                }
            }

            averagedNormals[averagedNormals.Length - ((knotCount - 1) * VertexCountPerVertexPos)] = 
                averagedNormals[(knotCount - 1) * subdivision * VertexCountPerVertexPos];
            averagedNormals[^1] = averagedNormals[0];
            
            mesh.normals = averagedNormals;

            // The temporary ring transforms are no longer needed once the mesh holds the
            // positions.
            DestroyImmediate(verticesPositionsParent);
        }
    }
}
