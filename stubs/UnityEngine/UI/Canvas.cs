// Stand-in for UnityEngine.Canvas and UnityEngine.CanvasGroup: markers and a group alpha, nothing is drawn.
namespace UnityEngine
{
    /// <summary>Root of a UI hierarchy.</summary>
    public sealed class Canvas : Behaviour
    {
    }

    /// <summary>Fades a UI subtree as a whole; alpha is kept within 0..1.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}
