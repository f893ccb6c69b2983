// Stand-in for Unity's math types (UnityEngine.AnimationCurve, Keyframe): keyed curves with Hermite interpolation so the game's code can run without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
            : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public override string ToString() => "Keyframe(" + time + ", " + value + ", in " + inTangent + ", out " + outTangent + ")";
    }

    /// <summary>
    /// Keys sorted by time. Between two keys the value follows a cubic Hermite segment using the
    /// left key's out-tangent and the right key's in-tangent (slopes in value per second); an
    /// infinite tangent makes the segment hold the left key's value. Before the first key and
    /// after the last the curve holds the end values.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_Keys = new List<Keyframe>();

        private List<Keyframe> KeyList => m_Keys ??= new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => KeyList.ToArray();
            set
            {
                KeyList.Clear();
                if (value != null)
                {
                    KeyList.AddRange(value);
                }
                KeyList.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public float Evaluate(float time)
        {
            int count = KeyList.Count;
            if (count == 0)
            {
                return 0f;
            }
            if (time <= KeyList[0].time)
            {
                return KeyList[0].value;
            }
            if (time >= KeyList[count - 1].time)
            {
                return KeyList[count - 1].value;
            }
            int right = 1;
            while (KeyList[right].time < time)
            {
                right++;
            }
            Keyframe k0 = KeyList[right - 1];
            Keyframe k1 = KeyList[right];
            float dt = k1.time - k0.time;
            if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        /// <summary>Smooth step from (timeStart, valueStart) to (timeEnd, valueEnd) with flat ends.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
    }
}
