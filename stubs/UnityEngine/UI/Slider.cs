// Stand-in for UnityEngine.UI.Slider: a value kept within 0..1.
namespace UnityEngine.UI
{
    /// <summary>A slider's value; setting it clamps it to 0..1 (Unity's default range).</summary>
    public class Slider : MonoBehaviour
    {
        private float m_Value;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }
}
