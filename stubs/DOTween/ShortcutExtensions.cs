// Stand-in for DOTween's shortcut and settings extensions: each shortcut tweens a property of the object it is called on.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Shortcuts; each tween's target is the object it was called on, so DOTween.Kill(obj) stops it.</summary>
    public static class ShortcutExtensions
    {
        private static Vector2 LerpV2(Vector2 a, Vector2 b, float t) => a + (b - a) * t;

        private static Vector3 LerpV3(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        private static Color LerpColor(Color a, Color b, float t) => a + (b - a) * t;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => DOTween.Play(() => target.position, v => target.position = v, endValue, duration, target, LerpV3);

        /// <summary>Moves the body's transform position.</summary>
        public static Tweener DOMove(this Rigidbody target, Vector3 endValue, float duration)
            => DOTween.Play(() => target.transform.position, v => target.transform.position = v, endValue, duration, target, LerpV3);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.Play(() => target.localScale, v => target.localScale = v, endValue, duration, target, LerpV3);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => DOTween.Play(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, target, LerpV2);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
            => DOTween.Play(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, target, DOTween.LerpFloat);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => DOTween.Play(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, target, DOTween.LerpFloat);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.Play(() => target.alpha, a => target.alpha = a, endValue, duration, target, DOTween.LerpFloat);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => DOTween.Play(() => target.color, c => target.color = c, endValue, duration, target, LerpColor);

        /// <summary>Kills the tweens targeting this component (Transform, Rigidbody, ...); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            // Only tweens whose target is this very object are killed here; DOTween's Kill also
            // matches tweens whose id equals the argument.
            return DOTween.Kill(target, complete);
        }
    }

    /// <summary>Chained settings; each returns the tween it was called on.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>The target that DOTween.Kill(target) matches.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            // A delay set after the tween has started makes it pause again here, unlike DOTween,
            // where SetDelay has no effect once the tween has started.
            t.delay = delay;
            return t;
        }

        /// <summary>True ticks the tween with unscaled time.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
