// Stand-in for DOTween's Tween/Tweener: a value eased from its start to its end over a duration, ticked each frame.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Easing curves used by the game; OutQuad is DOTween's default.</summary>
    public enum Ease
    {
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic
    }

    /// <summary>A running animation: waits its delay, reads the start value, eases to the end, then runs OnComplete.</summary>
    public abstract class Tween
    {
        /// <summary>What DOTween.Kill(target) matches; a destroyed Unity object as target kills the tween silently.</summary>
        public object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal bool active = true;
        private bool started;
        private float elapsed;

        internal Tween()
        {
        }

        /// <summary>True until the tween completes or is killed (a tween waiting out its delay is playing).</summary>
        public bool IsPlaying()
        {
            return active;
        }

        /// <summary>Stops the tween; with complete, first sets the end value and runs OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete && !TargetDestroyed())
            {
                Complete();
            }
            active = false;
        }

        internal void Tick(float dt)
        {
            if (!active)
            {
                return;
            }
            if (TargetDestroyed())
            {
                active = false;
                return;
            }
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f)
                {
                    return;
                }
                dt = -delay;
                delay = 0f;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed += dt;
            if (elapsed < duration)
            {
                Apply(Evaluate(ease, elapsed / duration));
            }
            else
            {
                Complete();
            }
        }

        private void Complete()
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            active = false;
            ApplyEnd();
            onComplete?.Invoke();
        }

        private bool TargetDestroyed()
        {
            return target is UnityEngine.Object o && o == null;
        }

        internal abstract void Startup();

        internal abstract void Apply(float eased);

        internal abstract void ApplyEnd();

        internal static float Evaluate(Ease ease, float t)
        {
            float u = 1f - t;
            switch (ease)
            {
                case Ease.OutQuad: return 1f - u * u;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - u * u * u;
                default: return t < 0.5f ? 4f * t * t * t : 1f - 4f * u * u * u;
            }
        }
    }

    /// <summary>A tween of one value (what the shortcuts and DOTween.To return).</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    /// <summary>Tweens a T through a getter/setter pair, interpolating with lerp.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly T endValue;
        private readonly Func<T, T, float, T> lerp;
        private T startValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void Apply(float eased)
        {
            setter(lerp(startValue, endValue, eased));
        }

        internal override void ApplyEnd()
        {
            setter(endValue);
        }
    }
}
