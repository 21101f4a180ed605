// Stand-in for UnityEngine.UI.Slider: a value kept within minValue..maxValue.
namespace UnityEngine.UI
{
    /// <summary>A slider's value; setting it clamps it to minValue..maxValue (0..1 by default).</summary>
    public class Slider : MonoBehaviour
    {
        private float m_Value;

        public float minValue { get; set; } = 0f;

        public float maxValue { get; set; } = 1f;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }
}
