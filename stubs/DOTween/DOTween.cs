// Stand-in for DOTween's DOTween class: creates, kills and ticks every tween from a hidden "[DOTween]" object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Tween registry. Tweens are ticked in the Update of a hidden object made on first use.</summary>
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenRunner runner;

        /// <summary>Tweens a float; it has no target until SetTarget gives it one.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Play(getter, setter, endValue, duration, null, LerpFloat);
        }

        /// <summary>Kills every tween whose target is targetOrId; returns how many were killed.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.active && ReferenceEquals(tween.target, targetOrId))
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            tweens.RemoveAll(t => !t.active);
            return count;
        }

        internal static float LerpFloat(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        /// <summary>Registers a new tween; (re)creates the hidden runner, dropping old tweens if it was destroyed.</summary>
        internal static Tweener Play<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, object target, Func<T, T, float, T> lerp)
        {
            if (runner == null)
            {
                foreach (Tween old in tweens)
                {
                    old.active = false;
                }
                tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
            TweenerCore<T> tween = new TweenerCore<T>(getter, setter, endValue, lerp);
            tween.target = target;
            tween.duration = duration;
            tweens.Add(tween);
            return tween;
        }

        /// <summary>Advances every tween by one frame; callbacks may add or kill tweens meanwhile.</summary>
        internal static void Tick(DOTweenRunner caller)
        {
            if (!ReferenceEquals(caller, runner))
            {
                return;
            }
            foreach (Tween tween in tweens.ToArray())
            {
                tween.Tick(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    /// <summary>The hidden behaviour that ticks the tweens each frame.</summary>
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Tick(this);
        }
    }
}
