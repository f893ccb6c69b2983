using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Draws the sentry's range onto a decal texture: one ray per angle step around the node, each
    /// drawn as a line from the texture centre out to the hit point or to full range.
    /// </summary>
    public class SentryRangeIndicatorDecal : MonoBehaviour
    {
        [SerializeField] private DecalProjector projector;
        [SerializeField] private float range;

        [SerializeField] private Vector2Int textureResolution;

        /// <summary>
        /// Number of rays spread evenly over a full circle; 4096 gives a step of about 0.088
        /// degrees.
        /// </summary>
        [SerializeField] private int raycastResolution = 4096;

        private Texture2D tex;
        private Material materialInstance;

        private NativeArray<RaycastCommand> raycastCommands;
        private NativeArray<RaycastHit> raycastHits;

        // Called when the game object initializes
        private void Start()
        {
            // Get resources from the node
            tex = new Texture2D(textureResolution.x, textureResolution.y);
            // The projector's material is the shared one, so this decal gives its projector its own
            // copy; the texture set below then only affects this decal.
            materialInstance = new Material(projector.material);
            projector.material = materialInstance;

            // Multiple decals can share the same material, so we need to set the texture on specifically OUR material
            materialInstance.SetTexture("Base_Map", tex);

            // Prepare native arrays for raycast job
            raycastCommands = new NativeArray<RaycastCommand>(raycastResolution, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            // Both arrays are persistent and sized once, so raycastResolution must not change
            // after Start; they are released in OnDestroy.
            raycastHits = new NativeArray<RaycastHit>(raycastResolution, Allocator.Persistent, NativeArrayOptions.ClearMemory);

            // The range is drawn once the resources are ready.
            Render();
        }

        private void OnDestroy()
        {
            // Destroy resources from node
            Destroy(tex);
            Destroy(materialInstance);
            // Disposing while a RenderRoutine is still waiting on its jobs would leave those jobs
            // using freed arrays.
            raycastCommands.Dispose();
            raycastHits.Dispose();
        }

        /// <summary>
        /// Each call starts its own coroutine, and two overlapping runs would write to the same
        /// command, hit and texture buffers.
        /// </summary>
        private void Render()
        {
            // Initiate raycast routine
            StartCoroutine(RenderRoutine());
        }

        // Casts several raycasts arount the node and draws the texture
        private IEnumerator RenderRoutine()
        {
            var nodeCenter = transform.position;

            // Prepare commands for raycast job
            for (var i = 0; i < raycastResolution; i++)
            {
                // Ray i points at angle 2π·i/N, so with N = 4 the rays point along +X, +Z, −X and
                // −Z.
                var angle = 2 * Mathf.PI / raycastResolution * i;
                var direction = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));

                raycastCommands[i] = new RaycastCommand(nodeCenter, direction, QueryParameters.Default, range);
            }

            // Wait for the raycasts to finish
            var handle = RaycastCommand.ScheduleBatch(raycastCommands, raycastHits, 1);
            // The coroutine polls the job once per frame instead of blocking the main thread;
            // Complete afterwards is still required before reading the results.
            while (!handle.IsCompleted)
            {
                yield return null;
            }

            handle.Complete();

            // Get a reference to the texture data
            var data = tex.GetRawTextureData<Color32>();

            // Fill the texture with a color
            var color = new Color(1f, 0f, 0, 0f);
            // The fill runs before the line drawing so that lines from the previous render are
            // cleared first.
            FillTextureJob fillTextureJob = new FillTextureJob()
            {
                Color = color,
                Result = data
            };

            // The Color set here converts to Color32 (255, 0, 0, 0), which is red with zero alpha,
            // so the cleared pixels carry no visible alpha.
            JobHandle fillTextureHandle = fillTextureJob.Schedule(data.Length, 1);

            // Wait for fill texture job to finish
            while (!fillTextureHandle.IsCompleted)
            {
                yield return null;
            }

            fillTextureHandle.Complete();

            // Draw the texture using the raycast data
            DrawLinesJob drawLinesJob = new DrawLinesJob()
            {
                RaycastResolution = raycastResolution,
                Range = range,
                Width = textureResolution.x,
                Height = textureResolution.y,
                Color = Color.red,

                RaycastHits = raycastHits,
                Result = data
            };

            // There is one job index per ray, so the line drawing stays in step with the angles
            // used for the raycasts.
            JobHandle drawLinesHandle = drawLinesJob.Schedule(raycastHits.Length, 1);

            // Wait for draw texture job to finish
            while (!drawLinesHandle.IsCompleted)
            {
                yield return null;
            }

            drawLinesHandle.Complete();

            // Apply the texture changes
            tex.Apply();
        }

        [BurstCompile]
        private struct FillTextureJob : IJobParallelFor
        {
            public Color32 Color;

            public NativeArray<Color32> Result;

            public void Execute(int index)
            {
                // Fill texture with the given color
                Result[index] = Color;
            }
        }

        [BurstCompile]
        private struct DrawLinesJob : IJobParallelFor
        {
            public int RaycastResolution;
            public float Range;

            public int Width;
            public int Height;

            public Color32 Color;

            [ReadOnly]
            public NativeArray<RaycastHit> RaycastHits;

            /// <summary>
            /// Lines from different rays can write to the same pixels, especially near the centre,
            /// so writes outside each job's own index have to be allowed.
            /// </summary>
            [NativeDisableParallelForRestriction]
            public NativeArray<Color32> Result;

            public void Execute(int index)
            {
                var raycastHit = RaycastHits[index];
                // The angle must match the formula in RenderRoutine exactly, because the hit at
                // this index belongs to the ray fired at that angle.
                // Calculate the direction of the ray
                var angle = 2 * Mathf.PI / RaycastResolution * index;
                var xDir = Mathf.Cos(angle);
                var yDir = Mathf.Sin(angle);

                // Adjust the ray's end point based on the hit, to draw the texture accurately
                if (raycastHit.colliderInstanceID != 0)
                {
                    // A hit shortens the line to distance/range; for example, a hit at 2 with
                    // range 8 draws a quarter of the radius. A miss keeps the full unit length.
                    xDir *= raycastHit.distance / Range;
                    yDir *= raycastHit.distance / Range;
                }

                // Draw the texture from the center to the adjusted end point
                xDir = (xDir * (Width - 1) + Width) / 2;
                // This maps the −1..1 direction to texture coordinates; with width 256, x = −1
                // gives 0.5 and x = 1 gives 255.5, so a full-range line ends in the final column.
                yDir = (yDir * (Height - 1) + Height) / 2;

                DrawLine(Result, Width, new Vector2(Width / 2f, Height / 2f), new Vector2(xDir, yDir), Color);
            }

            // Draws a single ray of the texture by interpolating between the start and end points
            private static void DrawLine(NativeArray<Color32> textureData, int width, Vector2 a, Vector2 b, Color32 color)
            {
                var currentPoint = a;
                // The step is one over the pixel length, so the line gets about one sample per
                // pixel. When a and b are the same point this divides by zero.
                var increment = 1 / Mathf.Sqrt(Mathf.Pow(b.x - a.x, 2) + Mathf.Pow(b.y - a.y, 2));

                var time = 0f;

                // The loop stops once the truncated current point reaches the end pixel; every
                // sample, including the endpoint, is written to the texture.
                while ((int)currentPoint.x != (int)b.x || (int)currentPoint.y != (int)b.y)
                {
                    currentPoint = Vector2.Lerp(a, b, time);
                    time += increment;

                    var index = (int)currentPoint.y * width + (int)currentPoint.x;

                    textureData[index] = color;
                }
            }
        }
    }
}
