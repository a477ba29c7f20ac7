// Small working replacement of the DOTween tween library (not the library): the tweens, eases,
// settings and shortcuts that the scripts call, advanced by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Unset, the value of a field left unset, eases as OutQuad, the library's default.</summary>
    public enum Ease { Unset, InOutQuad, OutBounce }

    public delegate void TweenCallback();

    public class Tween
    {
        internal float duration, delay;
        internal Ease ease;
        internal TweenCallback onComplete;
        /// <summary>Reads the start value and gives what sets the value at an eased fraction.</summary>
        internal Func<Action<float>> start;
        Action<float> apply;
        float elapsed;
        bool active = true, complete;

        public bool IsActive() => active;
        public bool IsComplete() => complete;
        /// <summary>
        /// Kill here takes no argument and never runs OnComplete, whereas DOTween's Kill has an
        /// optional complete flag that completes the tween first.
        /// </summary>
        public void Kill() => active = false;

        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) { return; }
            apply ??= start();
            float t = duration > 0f ? Mathf.Min((elapsed - delay) / duration, 1f) : 1f;
            apply(t < 1f ? Evaluate(t) : 1f);
            if (t < 1f) { return; }
            active = false;
            complete = true;
            onComplete?.Invoke();
        }

        float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) { return 7.5625f * t * t; }
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default: return t * (2f - t); // OutQuad
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.advanceTweens = Advance;
            Engine.clearTweens = tweens.Clear;
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            To(getter, setter, endValue, duration, Mathf.Lerp);

        /// <summary>A tween that lands exactly on endValue at its end.</summary>
        internal static Tweener To<T>(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            Tweener tween = new Tweener { duration = duration };
            tween.start = () =>
            {
                T from = getter();
                return t => setter(t < 1f ? lerp(from, endValue, t) : endValue);
            };
            tweens.Add(tween);
            return tween;
        }

        static void Advance(float dt)
        {
            // Tweens started during this step, in an OnComplete, run from the next frame.
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.IsActive()) { tween.Advance(dt); }
            }
            tweens.RemoveAll(tween => !tween.IsActive());
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.position, v => target.position = v, endValue, duration, Vector3.Lerp);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration, Mathf.Lerp);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, Mathf.Lerp);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localRotation, q => target.localRotation = q, Quaternion.Euler(endValue), duration, Quaternion.Slerp);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            DOTween.To(() => target.rotation, q => target.rotation = q, endValue, duration, Quaternion.Slerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.Lerp);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To<Vector3>(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Vector3.Lerp);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            DOTween.To(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, Mathf.Lerp);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            DOTween.To(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, Mathf.Lerp);

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, Mathf.Lerp);
    }
}
