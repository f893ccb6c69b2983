// Stand-in for Unity's Splines package (UnityEngine.Splines): a spline is a list of Bézier knots evaluated as real
// cubic Bézier segments (each knot's position plus its out-tangent and the next knot's in-tangent, tangents in
// spline space), with t spread evenly over the curve's length. So the game's code can run without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    public enum BezierTangent { In = 0, Out = 1 }

    [Serializable]
    public struct BezierKnot
    {
        public float3 Position;
        public float3 TangentIn;
        public float3 TangentOut;

        public BezierKnot(float3 position) : this(position, default, default) { }

        public BezierKnot(float3 position, float3 tangentIn, float3 tangentOut)
        {
            Position = position;
            TangentIn = tangentIn;
            TangentOut = tangentOut;
        }
    }

    [Serializable]
    public class Spline : IEnumerable<BezierKnot>
    {
        private const int SamplesPerSegment = 32;

        [SerializeField] private List<BezierKnot> m_Knots = new List<BezierKnot>();
        [SerializeField] private bool m_Closed;
        // Arc length at each sample along the curve; rebuilt after a change.
        [NonSerialized] private float[] lengths;

        public Spline() { }

        public Spline(IEnumerable<BezierKnot> knots, bool closed = false)
        {
            m_Knots.AddRange(knots);
            m_Closed = closed;
        }

        public int Count => m_Knots.Count;
        public IEnumerable<BezierKnot> Knots => m_Knots.ToArray();

        /// <summary>Tangent modes are not modelled, so the knot is taken as given whichever tangent leads.</summary>
        public void SetKnot(int index, BezierKnot value, BezierTangent main = BezierTangent.Out)
        {
            m_Knots[index] = value;
            lengths = null;
        }

        public IEnumerator<BezierKnot> GetEnumerator() => m_Knots.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private int SegmentCount => m_Knots.Count < 2 ? 0 : m_Closed ? m_Knots.Count : m_Knots.Count - 1;

        private Vector3 Segment(int segment, float t)
        {
            BezierKnot a = m_Knots[segment], b = m_Knots[(segment + 1) % m_Knots.Count];
            Vector3 p0 = a.Position, p1 = a.Position + a.TangentOut, p2 = b.Position + b.TangentIn, p3 = b.Position;
            float u = 1f - t;
            return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        }

        private float[] Lengths()
        {
            if (lengths != null) return lengths;
            int samples = SegmentCount * SamplesPerSegment;
            lengths = new float[samples + 1];
            Vector3 previous = samples > 0 ? Segment(0, 0f) : Vector3.zero;
            for (int i = 1; i <= samples; i++)
            {
                Vector3 p = Segment((i - 1) / SamplesPerSegment, (float)((i - 1) % SamplesPerSegment + 1) / SamplesPerSegment);
                lengths[i] = lengths[i - 1] + Vector3.Distance(previous, p);
                previous = p;
            }
            return lengths;
        }

        public float GetLength()
        {
            float[] l = Lengths();
            return l[l.Length - 1];
        }

        /// <summary>The point at fraction t (0 to 1) of the curve's length.</summary>
        public float3 EvaluatePosition(float t)
        {
            if (m_Knots.Count == 0) return default;
            if (SegmentCount == 0) return m_Knots[0].Position;
            float[] l = Lengths();
            float target = Mathf.Clamp01(t) * l[l.Length - 1];
            int i = Array.BinarySearch(l, target);
            if (i < 0) i = ~i;
            i = Mathf.Clamp(i, 1, l.Length - 1);
            float span = l[i] - l[i - 1];
            float sample = i - 1 + (span > 0f ? (target - l[i - 1]) / span : 0f);
            int segment = Mathf.Min((int)(sample / SamplesPerSegment), SegmentCount - 1);
            return Segment(segment, sample / SamplesPerSegment - segment);
        }
    }

    public class SplineContainer : MonoBehaviour
    {
        [SerializeField] private List<Spline> m_Splines = new List<Spline> { new Spline() };

        public Spline Spline
        {
            get => m_Splines.Count > 0 ? m_Splines[0] : null;
            set
            {
                if (m_Splines.Count == 0) m_Splines.Add(value);
                else m_Splines[0] = value;
            }
        }
    }
}
