using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Repeats its image's texture along the rect's length (height), UVScale times per width.
/// </summary>
public class UIRepeatTextureBySize : MonoBehaviour
{
    public float UVScale = 1f;

    private RectTransform rectTransform;
    private Image image;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        image = GetComponent<Image>();
    }

    private void LateUpdate()
    {
        Vector2 size = rectTransform.sizeDelta;
        if (image.material != null && size.x > 0f)
        {
            image.material.mainTextureScale = new Vector2(1f, size.y / size.x * UVScale);
        }
    }
}
