// Stand-in for Unity's player loop and Time (UnityEngine): EngineLoop (not a Unity API) is the host's and the
// tests' handle on frames, so the game's code can run without the engine.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Time
    {
        internal static double t, ut, ft, acc;
        internal static float dt, udt;
        internal static bool inFixed;

        public static float time => (float)(inFixed ? ft : t);
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => udt;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>Not a Unity API: steps frames for the host and the tests.</summary>
    public static class EngineLoop
    {
        /// <summary>Once per fixed step, after all FixedUpdate calls.</summary>
        public static event Action PhysicsStep;
        /// <summary>Once per frame after Update and the coroutines, before LateUpdate.</summary>
        public static event Action FrameTick;
        /// <summary>Raised by Reset after every object is destroyed; subscribers are kept.</summary>
        public static event Action Resetting;
        /// <summary>Every message Debug lets through its logger's filter, with its type.</summary>
        public static event Action<LogType, string> Logged;

        private static string persistentDataPath;
        internal static readonly List<(Object obj, double at)> pendingDestroys = new List<(Object, double)>();
        private static readonly List<(int frame, Action action)> scheduled = new List<(int, Action)>();

        /// <summary>Application.persistentDataPath; defaults to a folder under the system temp dir.</summary>
        public static string PersistentDataPath
        {
            get
            {
                persistentDataPath ??= Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(persistentDataPath);
                return persistentDataPath;
            }
            set => persistentDataPath = value;
        }

        /// <summary>Set by Application.Quit; RunFor/RunUntil return once it is set.</summary>
        public static bool QuitRequested { get; set; }
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;

        internal static void RaiseLogged(LogType type, string message) => Logged?.Invoke(type, message);

        /// <summary>Runs an action during the next frame (async operations complete this way).</summary>
        internal static readonly List<Action> completions = new List<Action>();

        internal static void Schedule(Action action) => scheduled.Add((Time.frameCount + 1, action));

        /// <summary>One frame of Time.fixedDeltaTime unscaled seconds.</summary>
        public static void Step()
        {
            float frame = Time.fixedDeltaTime;
            Time.udt = frame;
            Time.dt = frame * Time.timeScale;
            Time.t += Time.dt;
            Time.ut += frame;
            Time.frameCount++;

            foreach (var s in scheduled.ToArray())
                if (s.frame <= Time.frameCount)
                {
                    scheduled.Remove(s);
                    s.action();
                }
            Lifecycle.RunStarts();
            foreach (var c in completions.ToArray())
            {
                completions.Remove(c);
                c();
            }

            Time.acc += Time.dt;
            while (Time.acc >= Time.fixedDeltaTime - 1e-7 && Time.fixedDeltaTime > 0f)
            {
                Time.acc -= Time.fixedDeltaTime;
                Time.ft += Time.fixedDeltaTime;
                Coroutines.fixedSteps++;
                Coroutines.inFixedStep = Time.inFixed = true;
                Lifecycle.RunPhase(Lifecycle.Cb.FixedUpdate);
                PhysicsStep?.Invoke();
                Coroutines.inFixedStep = false;
                Coroutines.Run(Coroutines.Stage.Fixed);
                Time.inFixed = false;
            }

            Lifecycle.RunStarts();
            Lifecycle.RunPhase(Lifecycle.Cb.Update);
            Coroutines.Run(Coroutines.Stage.Update);
            FrameTick?.Invoke();
            Lifecycle.RunPhase(Lifecycle.Cb.LateUpdate);
            Animations.ParentConstraint.ApplyAll();
            Coroutines.inEndOfFrame = true;
            Coroutines.Run(Coroutines.Stage.EndOfFrame);
            Coroutines.inEndOfFrame = false;

            foreach (var d in pendingDestroys.ToArray())
                if (d.at <= Time.t + 1e-6)
                {
                    pendingDestroys.Remove(d);
                    Lifecycle.DestroyNow(d.obj);
                }
            Lifecycle.Prune();
        }

        /// <summary>Steps until that many unscaled seconds have passed, or the game quits.</summary>
        public static void RunFor(float seconds)
        {
            double end = Time.ut + seconds - 1e-6;
            while (Time.ut < end && !QuitRequested) Step();
        }

        /// <summary>Steps until the condition holds (checked before each step); false on timeout or quit.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = Time.ut + maxSeconds - 1e-6;
            while (true)
            {
                if (condition()) return true;
                if (QuitRequested || Time.ut >= end) return false;
                Step();
            }
        }

        /// <summary>Destroys every object, unloads the scenes, resets Time and the logger, then raises Resetting.</summary>
        public static void Reset()
        {
            Lifecycle.Clear();
            Coroutines.Clear();
            pendingDestroys.Clear();
            completions.Clear();
            scheduled.Clear();
            SceneManager.Clear();
            Time.t = Time.ut = Time.ft = Time.acc = 0;
            Time.dt = Time.udt = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Coroutines.fixedSteps = 0;
            QuitRequested = false;
            Debug.unityLogger.filterLogType = LogType.Log;
            PlayerPrefs.cache = null;
            Resetting?.Invoke();
        }
    }
}
