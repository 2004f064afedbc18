// Stands in for the DOTween tweening plug-in (DG.Tweening): tweens, sequences and the shortcuts the game calls, run on the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Core
{
    /// <summary>The game only names this namespace.</summary>
    public static class PluginsCore { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InOutSine, InCubic, InExpo, OutExpo, InBack, OutBack }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        public float timeScale = 1f;
        internal object target;
        internal float duration, delay, delayLeft, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, speedBased, started, killed;
        internal TweenCallback onUpdate, onStepComplete, onComplete;

        protected Tween() { DOTween.Add(this); }

        /// <summary>Takes the start values, when the delay is over.</summary>
        internal virtual void Startup() { }

        /// <summary>Shows the state at a time inside the current loop.</summary>
        internal abstract void Render(float loopTime);

        internal virtual void RestartLoop() { }

        internal void Begin()
        {
            if (started) return;
            started = true;
            Startup();
        }

        internal bool Backwards => loopType == LoopType.Yoyo && completedLoops % 2 == 1;

        internal static void Call(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        internal void Tick()
        {
            if (killed) return;
            if (target is UnityEngine.Object o && o == null) { killed = true; return; }
            try { Advance((unscaled ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale); }
            catch (Exception e)
            {
                killed = true;
                UnityEngine.Debug.LogException(e);
            }
        }

        private void Advance(float dt)
        {
            if (delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > 0) return;
                dt = -delayLeft;
                delayLeft = 0;
            }
            Begin();
            position += dt;
            while (!killed && position >= duration)
            {
                position = duration > 0 ? position - duration : 0;
                Render(duration);
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    killed = true;
                    Call(onUpdate);
                    Call(onStepComplete);
                    Call(onComplete);
                    return;
                }
                Call(onStepComplete);
                RestartLoop();
                if (duration <= 0) break;
            }
            if (killed) return;
            Render(position);
            Call(onUpdate);
        }

        /// <summary>Jumps to the end and calls OnComplete; a tween that loops forever has no end and is left as it is.</summary>
        internal void Complete()
        {
            if (killed || loops < 0) return;
            Begin();
            completedLoops = loops - 1;
            Render(duration);
            completedLoops = loops;
            killed = true;
            Call(onComplete);
        }

        internal void Kill(bool complete)
        {
            if (complete) Complete();
            killed = true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void ApplyFrom();
    }

    internal sealed class TweenerOf<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private T startValue, endValue;
        private bool fromApplied;
        /// <summary>For punches and shakes: the offset from the start at a time from 0 to 1, zero at both ends.</summary>
        internal Func<T, float, T> wobble;

        internal TweenerOf(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            if (!fromApplied) startValue = getter();
            // Speed-based duration is only worked out here for Vector3 tweens; a float tween keeps
            // the number as seconds, whereas DOTween also applies speed to floats.
            if (speedBased && startValue is Vector3 a && endValue is Vector3 b) duration = Vector3.Distance(a, b) / duration;
        }

        /// <summary>From(): the target jumps to the given value at once and tweens back to where it was.</summary>
        internal override void ApplyFrom()
        {
            startValue = endValue;
            endValue = getter();
            fromApplied = true;
            setter(startValue);
        }

        internal override void Render(float loopTime)
        {
            float t = duration > 0 ? Mathf.Clamp01(loopTime / duration) : 1f;
            if (Backwards) t = 1f - t;
            setter(wobble != null ? wobble(startValue, t) : lerp(startValue, endValue, DOTween.Evaluate(ease, t)));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> tweens = new List<(float, Tween)>();
        private readonly List<(float at, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();
        private float lastTime = -1f;

        internal Sequence() { ease = Ease.Linear; }

        internal void Insert(float at, Tween tween)
        {
            DOTween.Remove(tween);
            tweens.Add((at, tween));
            duration = Mathf.Max(duration, at + tween.delay + tween.duration);
        }

        internal void Insert(float at, TweenCallback callback) => callbacks.Add((at, callback));

        internal void Shift(float interval)
        {
            for (int i = 0; i < tweens.Count; i++) tweens[i] = (tweens[i].at + interval, tweens[i].tween);
            for (int i = 0; i < callbacks.Count; i++) callbacks[i] = (callbacks[i].at + interval, callbacks[i].callback);
            duration += interval;
        }

        internal override void Render(float loopTime)
        {
            foreach (var (at, tween) in tweens)
            {
                if (loopTime < at + tween.delay || (tween.target is UnityEngine.Object o && o == null)) continue;
                tween.Begin();
                // Nested tweens are only rendered here, so their OnUpdate, OnStepComplete and
                // OnComplete never fire and their own loops are ignored. In DOTween, a tween
                // inside a sequence still runs its callbacks and loops.
                tween.Render(Mathf.Min(loopTime - at - tween.delay, tween.duration));
            }
            foreach (var (at, callback) in callbacks)
            {
                if (at > lastTime && at <= loopTime) Call(callback);
            }
            lastTime = loopTime;
        }

        internal override void RestartLoop() { lastTime = -1f; }
    }

    public static class DOTween
    {
        private static readonly List<Tween> active = new List<Tween>();
        private static GameObject ticker;

        /// <summary>Runs every tween once a frame from a hidden object kept across scene loads.</summary>
        private class Ticker : MonoBehaviour
        {
            private void Update()
            {
                foreach (var t in active.ToList()) t.Tick();
                active.RemoveAll(t => t.killed);
            }
        }

        internal static void Add(Tween t)
        {
            if (ticker == null)
            {
                ticker = new GameObject("[DOTween]");
                ticker.AddComponent<Ticker>();
                UnityEngine.Object.DontDestroyOnLoad(ticker);
            }
            active.Add(t);
        }

        internal static void Remove(Tween t) => active.Remove(t);

        internal static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.InExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f + c3 * MathF.Pow(t - 1f, 3f) + c1 * MathF.Pow(t - 1f, 2f);
                default: return 1f - (1f - t) * (1f - t);
            }
        }

        internal static TweenerOf<T> Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp) => new TweenerOf<T>(getter, setter, endValue, duration, lerp) { target = target };

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Vector3.LerpUnclamped(a, b, t);

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, (a, b, t) => (int)MathF.Round(a + (b - a) * t));
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, Color.LerpUnclamped);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, Lerp);

        public static Sequence Sequence() => new Sequence();

        private static int Stop(IEnumerable<Tween> tweens, bool complete)
        {
            var list = tweens.Where(t => !t.killed).ToList();
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }

        /// <summary>
        /// Matches only by reference to the target. DOTween's Kill also matches tweens by id, which
        /// this stub has no field for.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false) =>
            Stop(active.ToList().Where(t => ReferenceEquals(t.target, targetOrId)), complete);

        public static int KillAll(bool complete = false) => Stop(active.ToList(), complete);

        internal static int Complete(object target) =>
            Stop(active.ToList().Where(t => ReferenceEquals(t.target, target) && t.loops >= 0), true);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = t.delayLeft = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, t.loopType);

        /// <summary>-1 loops forever; on a tween already running, the count starts from the loop under way.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            // DOTween itself ignores SetLoops once a tween has started. Here it still takes
            // effect, counted from the loops already completed.
            t.loops = loops < 0 || !t.started ? loops : t.completedLoops + loops;
            t.loopType = loopType;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener { t.ApplyFrom(); return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.duration, t); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Insert(s.duration, callback); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence PrependInterval(this Sequence s, float interval) { s.Shift(interval); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t.Kill(complete);
        public static float Delay(this Tween t) => t.delay;
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class ShortcutExtensions
    {
        private static Tweener Fade(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            DOTween.Make(target, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        private static Color WithAlpha(Color c, float a) { c.a = a; return c; }

        public static Tweener DOColor(this Camera target, Color endValue, float duration) =>
            DOTween.Make(target, () => target.backgroundColor, c => target.backgroundColor = c, endValue, duration, Color.LerpUnclamped);
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped);
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Fade(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            Fade(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Fade(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            Fade(target, () => target.volume, v => target.volume = v, endValue, duration);
        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            Fade(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, DOTween.Lerp);
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration, DOTween.Lerp);
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Make(target, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, DOTween.Lerp);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Fade(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z),
                endValue, duration);

        /// <summary>Swings along the punch, back and forth vibrato times, dying out to where it started.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // elasticity is ignored here, whereas DOTween uses it to set how far the punch swings
            // back past the starting scale.
            var t = DOTween.Make(target, () => target.localScale, v => target.localScale = v, target.localScale, duration, DOTween.Lerp);
            t.wobble = (start, x) => start + punch * (MathF.Sin(x * MathF.PI * (vibrato + 1)) * (1f - x));
            return t;
        }

        /// <summary>Random offsets of the given strength at vibrato points, ending where it started.</summary>
        private static Tweener Shake(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength,
            int vibrato, bool fadeOut)
        {
            var points = new Vector3[Math.Max(vibrato, 1) + 1];
            for (int i = 1; i < points.Length - 1; i++)
            {
                float fade = fadeOut ? 1f - (float)i / points.Length : 1f;
                points[i] = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0) * (strength * fade);
            }
            var t = DOTween.Make(target, getter, setter, getter(), duration, DOTween.Lerp);
            t.wobble = (start, x) =>
            {
                float f = x * (points.Length - 1);
                int i = Math.Min((int)f, points.Length - 2);
                return start + Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
            };
            return t;
        }

        /// <summary>
        /// randomness is ignored, as is snapping in DOShakePosition. DOTween uses randomness to
        /// vary each shake's direction and snapping to round positions to whole numbers.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true) =>
            Shake(target, () => target.localScale, v => target.localScale = v, duration, strength, vibrato, fadeOut);

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true) =>
            Shake(target, () => target.position, v => target.position = v, duration, strength, vibrato, fadeOut);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOComplete(this Component target) => DOTween.Complete(target);
    }
}
