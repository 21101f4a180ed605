// Stand-in for UnityEngine.Gradient: colour and alpha keys blended linearly over 0..1.
using System;

namespace UnityEngine
{
    /// <summary>A colour ramp; colour and alpha keys blend separately. New gradients are plain white.</summary>
    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// colorKeys and alphaKeys have only setters here, while Unity's properties also have
        /// getters that return copies of the keys.
        /// </summary>
        public GradientColorKey[] colorKeys
        {
            set
            {
                colors = (GradientColorKey[])value.Clone();
                Array.Sort(colors, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            set
            {
                alphas = (GradientAlphaKey[])value.Clone();
                Array.Sort(alphas, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colors.Length > 0)
            {
                int i = Segment(colors.Length, k => colors[k].time, time, out float t);
                c = Color.LerpUnclamped(colors[i].color, colors[Math.Min(i + 1, colors.Length - 1)].color, t);
            }
            c.a = 1f;
            if (alphas.Length > 0)
            {
                int i = Segment(alphas.Length, k => alphas[k].time, time, out float t);
                c.a = Mathf.LerpUnclamped(alphas[i].alpha, alphas[Math.Min(i + 1, alphas.Length - 1)].alpha, t);
            }
            return c;
        }

        /// <summary>Index of the key starting the segment that holds time, and the blend within it (clamped ends).</summary>
        private static int Segment(int count, Func<int, float> timeAt, float time, out float t)
        {
            t = 0f;
            if (time <= timeAt(0))
            {
                return 0;
            }
            for (int i = 0; i < count - 1; i++)
            {
                if (time < timeAt(i + 1))
                {
                    float span = timeAt(i + 1) - timeAt(i);
                    t = span > 0f ? (time - timeAt(i)) / span : 0f;
                    return i;
                }
            }
            return count - 1;
        }
    }
}
