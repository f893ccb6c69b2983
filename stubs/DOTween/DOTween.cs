// Stand-in for DOTween (DG.Tweening): creation, the per-frame driver, settings, control and the shortcut
// extensions the game calls, so the game's code can run without the plug-in.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            TweenerCore<float>.Lerp = Mathf.LerpUnclamped;
            TweenerCore<float>.Add = (a, b) => a + b;
            TweenerCore<Vector3>.Lerp = Vector3.LerpUnclamped;
            TweenerCore<Vector3>.Add = (a, b) => a + b;
            TweenerCore<Vector4>.Lerp = Vector4.LerpUnclamped;
            TweenerCore<Vector4>.Add = (a, b) => a + b;
            TweenerCore<Color>.Lerp = Color.LerpUnclamped;
            TweenerCore<Color>.Add = (a, b) => a + b;
            EngineLoop.FrameTick += () => Tick(UpdateType.Normal);
            EngineLoop.PhysicsStep += () => Tick(UpdateType.Fixed);
            EngineLoop.Resetting += () =>
            {
                foreach (var t in tweens.ToArray())
                    t.KillNow();
                tweens.Clear();
            };
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new TweenerCore<float>(getter, setter, endValue, duration);

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new TweenerCore<Vector3>(getter, setter, endValue, duration);

        public static Sequence Sequence() => new Sequence();

        private static void Tick(UpdateType type)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.active && t.isPlaying && t.parent == null && t.updateType == type)
                    t.Update(type == UpdateType.Fixed ? Time.fixedDeltaTime : t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }
    }

    public static class TweenExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.curve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            // The curve is read here at the raw fraction from 0 to 1. DOTween instead stretches
            // that fraction over the time of the curve's last key, so a curve that does not end at
            // time 1 eases differently in this stub.
            t.curve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.updateType = updateType;
            t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }

        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onRewind = action;
            return t;
        }

        /// <summary>From for a Vector3 tween given one number for all three axes (e.g. a uniform scale).</summary>
        public static TweenerCore<Vector3> From(this TweenerCore<Vector3> t, float fromValue, bool setImmediately = true, bool isRelative = false)
            => t.From(new Vector3(fromValue, fromValue, fromValue), setImmediately, isRelative);

        /// <summary>Kills a live tween; with complete it first jumps to the end. Null or dead tweens are ignored.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
                return;
            if (complete)
                t.Goto(t.Total);
            t.KillNow();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active)
            {
                t.isPlaying = false;
                t.playFired = false;
            }
            return t;
        }

        /// <summary>Plays forwards unless already at the end.</summary>
        public static void PlayForward(this Tween t)
        {
            if (t == null || !t.active || t.parent != null)
                return;
            t.isBackwards = false;
            if (!t.Completed)
                t.isPlaying = true;
        }

        /// <summary>Plays backwards unless already at the start.</summary>
        public static void PlayBackwards(this Tween t)
        {
            if (t == null || !t.active || t.parent != null)
                return;
            t.isBackwards = true;
            if (t.position > 0f)
                t.isPlaying = true;
        }

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
            => t.duration > 0f ? Mathf.Clamp01((t.position - t.delay) / t.duration) : t.Completed ? 1f : 0f;

        /// <summary>A yield that ends once the tween has completed or has been killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t) => new TweenWait { tween = t };

        private sealed class TweenWait : YieldInstruction
        {
            internal Tween tween;
            internal override bool IsWaiting => tween.active && !tween.Completed;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<float> DOTimeScale(this Tween target, float endValue, float duration)
            => DOTween.To(() => target.timeScale, x => target.timeScale = x, endValue, duration);

        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(() => target.position, x => target.position = x, endValue, duration);

        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration);

        /// <summary>
        /// This tweens the local Euler angles as plain numbers, so a turn from 350 to 10 degrees
        /// sweeps back through 340 degrees. DOTween's default RotateMode.Fast takes the shortest
        /// route instead.
        /// </summary>
        public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), endValue, duration);

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration);

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3> DOMove(this Rigidbody target, Vector3 endValue, float duration)
            => DOTween.To(() => target.position, target.MovePosition, endValue, duration);

        /// <summary>Interpolates the Euler angles themselves, not the shortest rotation between them.</summary>
        public static TweenerCore<Vector3> DORotate(this Rigidbody target, Vector3 endValue, float duration)
            => DOTween.To(() => target.rotation.eulerAngles, x => target.MoveRotation(Quaternion.Euler(x)), endValue, duration);

        public static TweenerCore<float> DOFloat(this Material target, float endValue, string property, float duration)
            => DOTween.To(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration);

        public static TweenerCore<float> DOFloat(this Material target, float endValue, int propertyID, float duration)
            => DOTween.To(() => target.GetFloat(propertyID), x => target.SetFloat(propertyID, x), endValue, duration);

        public static TweenerCore<Vector4> DOVector(this Material target, Vector4 endValue, string property, float duration)
            => new TweenerCore<Vector4>(() => target.GetVector(property), x => target.SetVector(property, x), endValue, duration);

        public static TweenerCore<Vector4> DOVector(this Material target, Vector4 endValue, int propertyID, float duration)
            => new TweenerCore<Vector4>(() => target.GetVector(propertyID), x => target.SetVector(propertyID, x), endValue, duration);

        public static TweenerCore<Color> DOColor(this Material target, Color endValue, string property, float duration)
            => new TweenerCore<Color>(() => target.GetColor(property), x => target.SetColor(property, x), endValue, duration);

        public static TweenerCore<Color> DOColor(this Image target, Color endValue, float duration)
            => new TweenerCore<Color>(() => target.color, x => target.color = x, endValue, duration);

        /// <summary>Tweens only the alpha of the image's colour.</summary>
        public static TweenerCore<float> DOFade(this Image target, float endValue, float duration)
            => DOTween.To(() => target.color.a, x =>
            {
                var c = target.color;
                c.a = x;
                target.color = c;
            }, endValue, duration);

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration);
    }
}
