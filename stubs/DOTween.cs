// Stand-in for DOTween (DG.Tweening, DG.Tweening.Core): tweens and sequences that move values over the
// frames, each from the value its target has when it starts (after its delay). DOTween.Init, or the
// first tween, creates the object, kept across scenes, whose Update moves them.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three eases exist in this stub; DOTween offers many more, such as InOutSine and
    /// OutBack.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutCubic }

    public abstract class Tween
    {
        internal float delay, elapsed;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        bool completed;

        internal abstract float Duration { get; }
        internal abstract void Apply(float time);

        /// <summary>Moves to the time since the tween was started; true once it has completed.</summary>
        internal bool Goto(float time) {
            if (completed || target is object && !target) return true;
            if (time < delay) return false;
            Apply(time - delay);
            if (time - delay < Duration) return false;
            completed = true;
            onComplete?.Invoke();
            return true;
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly float duration;
        Vector3 start, end;
        bool started;
        internal bool relative;
        internal Ease ease = Ease.OutQuad;
        internal Func<Vector3, float, Vector3> shake;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration) {
            (this.target, this.getter, this.setter, this.end, this.duration) = (target, getter, setter, end, duration);
            DOTween.Add(this);
        }

        internal override float Duration => duration;

        internal override void Apply(float time) {
            if (!started) {
                (started, start) = (true, getter());
                if (relative) end = start + end;
            }
            float p = duration <= 0 ? 1 : Math.Min(1, time / duration);
            float eased = ease == Ease.Linear ? p : 1 - MathF.Pow(1 - p, ease == Ease.OutCubic ? 3 : 2);
            setter(shake != null ? shake(start, p) : Vector3.LerpUnclamped(start, end, eased));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();
        float duration, lastStart;

        internal override float Duration => duration;

        internal override void Apply(float time) {
            foreach (var (start, tween) in items)
                if (time >= start) tween.Goto(time - start);
        }

        public Sequence Append(Tween tween) {
            lastStart = duration;
            return Join(tween);
        }

        public Sequence Join(Tween tween) {
            DOTween.tweens.Remove(tween);
            items.Add((lastStart, tween));
            duration = Math.Max(duration, lastStart + tween.delay + tween.Duration);
            return this;
        }

        public Sequence AppendInterval(float interval) {
            lastStart = duration;
            duration += interval;
            return this;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        public static void Init() {
            if (component != null) return;
            var holder = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(holder);
            component = holder.AddComponent<DOTweenComponent>();
        }

        public static Sequence Sequence() {
            var sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        internal static void Add(Tween tween) {
            Init();
            tweens.Add(tween);
        }

        internal static void Update(float deltaTime) {
            foreach (var tween in tweens.ToList())
                if (tween.Goto(tween.elapsed += deltaTime)) tweens.Remove(tween);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tweener { t.relative = isRelative; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        /// <summary>
        /// Play does nothing in this stub, as each tween runs from the moment it is made; in
        /// DOTween, Play also starts or resumes a paused tween.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class ShortcutExtensions
    {
        static Vector3 X(float x) => new Vector3(x, 0, 0);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
            new Tweener(t, () => t.localScale, v => t.localScale = new Vector3(t.localScale.x, v.y, t.localScale.z), new Vector3(0, endValue, 0), duration);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform t, float endValue, float duration) =>
            new Tweener(t, () => t.position, v => t.position = new Vector3(v.x, t.position.y, t.position.z), X(endValue), duration);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            new Tweener(g, () => X(g.alpha), v => g.alpha = v.x, X(endValue), duration);

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            new Tweener(g, () => X(g.color.a), v => g.color = new Color(g.color.r, g.color.g, g.color.b, v.x), X(endValue), duration);

        // Shakes around where it began, weaker as it ends, and ends there.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength, int vibrato, float randomness, bool snapping) {
            var random = new System.Random();
            // This stub ignores vibrato, randomness and snapping; DOTween uses them to set how
            // often and how erratically it shakes, and whether values snap to whole numbers.
            return new Tweener(t, () => t.position, v => t.position = v, t.position, duration) {
                shake = (start, p) => p >= 1 ? start : start + strength * (1 - p) * new Vector3((float)random.NextDouble() * 2 - 1, (float)random.NextDouble() * 2 - 1, 0)
            };
        }
    }
}

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTween.Update(Time.deltaTime);
    }
}
