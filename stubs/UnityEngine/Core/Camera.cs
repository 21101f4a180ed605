// Stand-in for UnityEngine.Camera and Screen: a perspective projection onto a fixed screen; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Projects world points with its pose and field of view; Render calls draw nothing (the renderer is not rebuilt).
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get { return World.ActiveComponents<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public float aspect
        {
            get { return (float)pixelWidth / pixelHeight; }
        }

        /// <summary>
        /// Screen pixels from the bottom left; z is the distance along the view direction.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = v.x * f / aspect / v.z;
            float y = v.y * f / v.z;
            return new Vector3((x + 1f) * 0.5f * pixelWidth, (y + 1f) * 0.5f * pixelHeight, v.z);
        }

        public void RenderDontRestore()
        {
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;

        public static int height { get; set; } = 1920;
    }
}
