// Stand-in for UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration: holds its settings, nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
    /// <summary>Camera post effect settings (vignette strength and color fringing).</summary>
    public class VignetteAndChromaticAberration : UnityEngine.MonoBehaviour
    {
        public float intensity = 0.036f;
        public float chromaticAberration = 0.2f;
    }
}
