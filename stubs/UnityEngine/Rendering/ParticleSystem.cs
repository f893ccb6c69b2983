// Stand-in for Unity's particle system (UnityEngine): the playing state and the modules' settings are records,
// and time runs with the loop so a one-shot system finishes; no particles are simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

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
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private bool m_ShapeEnabled = true;
        [SerializeField] private ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] private MeshRenderer m_ShapeMeshRenderer;

        public bool isPlaying { get; private set; }
        public bool isEmitting { get; private set; }
        public bool isPaused { get; private set; }
        /// <summary>Seconds since the system started, past its start delay.</summary>
        public float time { get; set; }
        private float delayLeft;

        public MainModule main => new MainModule(this);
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
                    // Only constantMax is used, whereas Unity picks a random delay between
                    // constantMin and constantMax in TwoConstants mode and samples the curve in
                    // the curve modes.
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

            public MinMaxCurve startDelay { get => ps.m_StartDelay; set => ps.m_StartDelay = value; }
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
    }
}
