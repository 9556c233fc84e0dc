// Stand-in for DOTween, which can't be had here: a small tween library with only the members that
// the game's scripts call. Tweens run on the engine stand-in's frame loop, on scaled time unless
// SetUpdate(true); one of no length applies at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { OutQuad, Linear, OutSine, OutCubic, InOutCubic, OutBack, OutElastic, InOutBounce }

    public enum LoopType { Restart, Yoyo }

    public delegate void TweenCallback();

    public class Tween
    {
        internal object target, id;
        internal float duration, elapsed;
        internal Action<float> apply;
        internal Ease ease;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool unscaled, backward;
        internal TweenCallback onComplete;

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        public Tween SetLoops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
        public Tween SetUpdate(bool isIndependentUpdate) { unscaled = isIndependentUpdate; return this; }
        public Tween SetId(object id) { this.id = id; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

        /// <summary>Moves on by this frame's time; true once it has ended.</summary>
        internal bool Advance()
        {
            elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            float t = Math.Min(elapsed / duration, 1);
            apply(Eval(backward ? 1 - t : t));
            if (t < 1)
                return false;
            if (loops != -1 && --loops <= 0)
                return true;
            elapsed = 0;
            backward = loopType == LoopType.Yoyo && !backward;
            return false;
        }

        float Eval(float t)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(2 - 2 * t, 3) / 2;
                case Ease.OutBack: return 1 + (back + 1) * (t - 1) * (t - 1) * (t - 1) + back * (t - 1) * (t - 1);
                case Ease.OutElastic: return t >= 1 ? 1 : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
                case Ease.InOutBounce: return t < 0.5f ? (1 - Bounce(1 - 2 * t)) / 2 : (1 + Bounce(2 * t - 1)) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        static float Bounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new List<Tween>();

        internal static Tween Add(object target, float from, float to, float duration, Action<float> set)
        {
            var tween = new Tween { target = target, duration = duration, apply = t => set(from + (to - from) * t) };
            // A tween of no length sets its end value at once and never enters the list. So in
            // this stub its OnComplete never runs, its loops never apply and IsTweening is false
            // at once; DOTween completes such a tween and calls its OnComplete.
            if (duration <= 0)
                set(to);
            else
                tweens.Add(tween);
            return tween;
        }

        internal static Tween Add(object target, Vector3 from, Vector3 to, float duration, Action<Vector3> set) =>
            Add(target, 0, 1, duration, t => set(from + (to - from) * t));

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            Add(null, getter(), endValue, duration, setter);

        public static void Kill(object targetOrId) =>
            tweens.RemoveAll(t => Equals(t.id, targetOrId) || t.target == targetOrId);

        public static bool IsTweening(object targetOrId) =>
            tweens.Any(t => Equals(t.id, targetOrId) || t.target == targetOrId);

        /// <summary>Called by the engine stand-in once a frame.</summary>
        internal static void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween))
                    continue;
                bool ended = true;
                try { ended = tween.Advance(); }
                catch (Exception e) { Debug.LogException(e); }
                if (!ended)
                    continue;
                tweens.Remove(tween);
                try { tween.onComplete?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);
        public static Tween DOScale(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Add(t, t.localScale, endValue, duration, v => t.localScale = v);
        public static Tween DORotate(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Add(t, t.eulerAngles, endValue, duration, v => t.eulerAngles = v);
        public static Tween DOMoveX(this Transform t, float endValue, float duration) =>
            DOTween.Add(t, t.position.x, endValue, duration, x => t.position = new Vector3(x, t.position.y, t.position.z));
        public static Tween DOMoveZ(this Transform t, float endValue, float duration) =>
            DOTween.Add(t, t.position.z, endValue, duration, z => t.position = new Vector3(t.position.x, t.position.y, z));
        public static Tween DOAnchorPosY(this RectTransform t, float endValue, float duration) =>
            DOTween.Add(t, t.anchoredPosition.y, endValue, duration, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y));
        public static Tween DOFade(this Image image, float endValue, float duration) =>
            DOTween.Add(image, image.color.a, endValue, duration, a => image.color = new Color(image.color.r, image.color.g, image.color.b, a));
        public static Tween DOFade(this CanvasGroup group, float endValue, float duration) =>
            DOTween.Add(group, group.alpha, endValue, duration, a => group.alpha = a);
        public static void DOKill(this Component target) => DOTween.Kill(target);
    }
}

// Namespaces that Title.cs names; nothing of them is called.
namespace DG.Tweening.Core { }
namespace DG.Tweening.Plugins.Options { }
namespace DG.Tweening.Plugins.Core.PathCore { }
