// Stand-in for UnityEngine.UI.Graphic, Image and Text: plain visual state, nothing is drawn.
namespace UnityEngine.UI
{
    /// <summary>Base of the UI visuals: a tint color, an optional material and the raycast flag.</summary>
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        /// <summary>Plain settable; null unless set (Unity would fall back to a default material).</summary>
        public Material material { get; set; }

        public bool raycastTarget { get; set; } = true;
    }

    /// <summary>Shows a sprite.</summary>
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>Shows a string.</summary>
    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
