// Stand-in for DOTween (DG.Tweening): tweens and sequences that interpolate values over the engine loop's time,
// so the game's code can run without the plug-in.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InQuad,
        OutQuad,
        OutCubic
    }

    public enum UpdateType
    {
        Normal,
        Fixed
    }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// A tween's time runs from 0 to delay + duration; it plays forwards or backwards on its own (root)
    /// or is placed on the timeline of the sequence that owns it.
    /// </summary>
    public abstract class Tween
    {
        public float timeScale = 1f;
        public bool active { get; internal set; } = true;

        internal float delay, duration, position;
        internal bool isPlaying = true, isBackwards, autoKill = true, started, playFired, independentUpdate;
        internal UpdateType updateType;
        internal Ease ease;
        internal AnimationCurve curve;
        internal Sequence parent;
        internal TweenCallback onComplete, onPlay, onRewind;

        internal Tween(Ease defaultEase)
        {
            ease = defaultEase;
            DOTween.tweens.Add(this);
        }

        internal float Total => delay + duration;
        internal bool Completed => started && position >= Total;

        internal float Eased(float t)
        {
            if (curve != null)
                return curve.Evaluate(t);
            switch (ease)
            {
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                default: return t;
            }
        }

        /// <summary>Captures start values when the tween first starts (after its delay).</summary>
        internal virtual void Startup()
        {
        }

        /// <summary>Applies the value at a fraction (0..1, not yet eased) of the duration.</summary>
        internal abstract void Apply(float fraction);

        /// <summary>Moves to a time (delay included), applies the value and fires complete/rewind callbacks.</summary>
        internal void Goto(float time)
        {
            float from = position;
            bool wasStarted = started;
            // Snaps within a tenth of a millisecond of either end, so summed frame times reach it.
            position = time >= Total - 1e-4f ? Total : time <= 1e-4f ? 0f : time;
            if (!started && position >= delay)
            {
                started = true;
                Startup();
            }
            if (started)
                Apply(duration > 0f ? Mathf.Clamp01((position - delay) / duration) : position >= Total ? 1f : 0f);
            if (position >= Total && (from < Total || !wasStarted))
                onComplete?.Invoke();
            else if (position <= 0f && from > 0f)
                onRewind?.Invoke();
        }

        /// <summary>One step of a root tween, called by the loop while it plays.</summary>
        internal void Update(float deltaTime)
        {
            if (!playFired)
            {
                playFired = true;
                onPlay?.Invoke();
                if (!active || !isPlaying)
                    return;
            }
            Goto(position + (isBackwards ? -deltaTime : deltaTime) * timeScale);
            if (active && (isBackwards ? position <= 0f : position >= Total))
            {
                isPlaying = false;
                playFired = false;
                if (!isBackwards && autoKill)
                    KillNow();
            }
        }

        internal virtual void KillNow()
        {
            active = false;
            isPlaying = false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() : base(Ease.OutQuad)
        {
        }
    }

    /// <summary>A timeline of tweens, intervals and callbacks, driven by the sequence's own (eased) time.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        private float lastStart, lastTime = -1f;

        internal Sequence() : base(Ease.Linear)
        {
        }

        public Sequence Append(Tween t)
        {
            lastStart = duration;
            return Insert(duration, t);
        }

        public Sequence Join(Tween t) => Insert(lastStart, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.parent = this;
            items.Add((atPosition, t, null));
            duration = Mathf.Max(duration, atPosition + t.Total);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastStart = duration;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add((duration, null, callback));
            return this;
        }

        internal override void Apply(float fraction)
        {
            float time = Eased(fraction) * duration;
            bool forward = time >= lastTime;
            for (int n = 0; n < items.Count; n++)
            {
                var (at, tween, callback) = items[forward ? n : items.Count - 1 - n];
                if (callback != null)
                {
                    if (forward && lastTime < at && at <= time)
                        callback();
                }
                else if (tween.active)
                {
                    float local = time >= duration ? tween.Total : Mathf.Clamp(time - at, 0f, tween.Total);
                    if (tween.started ? local != tween.position : time >= at)
                        tween.Goto(local);
                }
            }
            lastTime = time;
        }

        internal override void KillNow()
        {
            base.KillNow();
            foreach (var item in items)
                item.tween?.KillNow();
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>Tweens one value of type T from its start (read when it starts, or set by From) to an end value.</summary>
    public sealed class TweenerCore<T> : Tweener
    {
        internal static Func<T, T, float, T> Lerp;
        internal static Func<T, T, T> Add;

        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly T endValue;
        private T startValue;
        private bool hasFrom;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        public TweenerCore<T> From(T fromValue, bool setImmediately = true, bool isRelative = false)
        {
            startValue = isRelative ? Add(getter(), fromValue) : fromValue;
            hasFrom = true;
            if (setImmediately)
                setter(startValue);
            return this;
        }

        internal override void Startup()
        {
            if (!hasFrom)
                startValue = getter();
        }

        internal override void Apply(float fraction)
        {
            setter(fraction >= 1f && curve == null ? endValue : Lerp(startValue, endValue, Eased(fraction)));
        }
    }
}
