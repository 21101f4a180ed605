using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class used to set the world space position of a target in the shader of a ui image
/// </summary>
[RequireComponent(typeof(Image))]
public class SetShaderWorldPosition : MonoBehaviour
{
    [SerializeField]
    private Transform targetObject;
    private Image img;
    [SerializeField]
    private string shaderPropertyName = "_WorldPosition";

    void LateUpdate()
    {
        if (img == null)
        {
            img = GetComponent<Image>();
        }

        // A missing image, material or target skips the frame.
        if ((img == null) || (img.material == null) || (targetObject == null))
        {
            return;
        }

        // Runs in LateUpdate so the target's position after this frame's movement is written.
        img.material.SetVector(shaderPropertyName, targetObject.position);
    }
}
