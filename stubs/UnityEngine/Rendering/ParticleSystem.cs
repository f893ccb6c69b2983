// Stand-in for Unity's particle system (UnityEngine): the playing state and the modules' settings are records,
// and time runs with the loop so a one-shot system finishes; no particles are simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public enum ParticleSystemShapeType
    {
        Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, ConeVolume = 8, Circle = 10, SingleSidedEdge = 12,
        MeshRenderer = 13, SkinnedMeshRenderer = 14, BoxShell = 15, BoxEdge = 16, Donut = 17, Rectangle = 18, Sprite = 19,
        SpriteRenderer = 20
    }

    public class ParticleSystem : Component
    {
        private static readonly List<ParticleSystem> Running = new List<ParticleSystem>();

        static ParticleSystem()
        {
            EngineLoop.FrameTick += Advance;
            EngineLoop.Resetting += Running.Clear;
        }

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private MinMaxCurve m_StartDelay;
        [SerializeField] private MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] private MinMaxGradient m_StartColor = Color.white;
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private bool m_EmissionEnabled = true;
        [SerializeField] private MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] private bool m_ShapeEnabled = true;
        [SerializeField] private ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] private MeshRenderer m_ShapeMeshRenderer;

        public bool isPlaying { get; private set; }
        public bool isEmitting { get; private set; }
        public bool isPaused { get; private set; }
        public bool isStopped => !isPlaying && !isPaused;
        /// <summary>Seconds since the system started, past its start delay.</summary>
        public float time { get; set; }
        private float delayLeft;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        private IEnumerable<ParticleSystem> Systems(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (!ps.isPlaying && !ps.isPaused)
                {
                    ps.time = 0f;
                    ps.delayLeft = ps.m_StartDelay.constant;
                }
                if (!Running.Contains(ps)) Running.Add(ps);
                ps.isPlaying = ps.isEmitting = true;
                ps.isPaused = false;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.isEmitting = false;
                ps.isPaused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.Finish();
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (ps.isPlaying) ps.isPaused = true;
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (!ps.isEmitting) ps.Finish();
            }
        }

        private void Finish()
        {
            isPlaying = isEmitting = isPaused = false;
            time = 0f;
            Running.Remove(this);
        }

        /// <summary>Emission ends after the duration unless looping; the last particles live startLifetime more.</summary>
        private static void Advance()
        {
            foreach (var ps in Running.ToArray())
            {
                if (ps == null)
                {
                    Running.Remove(ps);
                    continue;
                }
                if (ps.isPaused || !ps.gameObject.activeInHierarchy) continue;
                float dt = Time.deltaTime * ps.m_SimulationSpeed;
                if (ps.delayLeft > 0f)
                {
                    ps.delayLeft -= dt;
                    continue;
                }
                ps.time += dt;
                if (ps.m_Loop && ps.isEmitting)
                {
                    if (ps.time >= ps.m_Duration) ps.time -= ps.m_Duration;
                    continue;
                }
                if (ps.isEmitting && ps.time >= ps.m_Duration)
                {
                    ps.isEmitting = false;
                    ps.time = ps.m_Duration;
                }
                if (!ps.isEmitting && ps.time >= ps.m_Duration + ps.m_StartLifetime.constantMax) ps.Finish();
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) => this.ps = ps;

            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
            public MinMaxCurve startDelay { get => ps.m_StartDelay; set => ps.m_StartDelay = value; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
            public float simulationSpeed { get => ps.m_SimulationSpeed; set => ps.m_SimulationSpeed = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) => this.ps = ps;

            public bool enabled { get => ps.m_EmissionEnabled; set => ps.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.m_RateOverTime; set => ps.m_RateOverTime = value; }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) => this.ps = ps;

            public bool enabled { get => ps.m_ShapeEnabled; set => ps.m_ShapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => ps.m_ShapeType; set => ps.m_ShapeType = value; }
            public MeshRenderer meshRenderer { get => ps.m_ShapeMeshRenderer; set => ps.m_ShapeMeshRenderer = value; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) : this(constant, constant) => mode = ParticleSystemCurveMode.Constant;

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
            }

            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }

            public float constant
            {
                get => constantMax;
                set => constantMin = constantMax = value;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) : this(color, color) => mode = ParticleSystemGradientMode.Color;

            public MinMaxGradient(Color min, Color max)
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
            }

            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }

            public Color color
            {
                get => colorMax;
                set => colorMin = colorMax = value;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
