using UnityEngine;

/// <summary>
/// Guides the player through a puzzle; while it is enabled the overlay leaves its buttons and hints
/// to it.
/// </summary>
public class Tutorial : MonoBehaviour
{
    private static Tutorial active;

    public static bool IsActive
    {
        get { return active != null; }
    }

    private void OnEnable()
    {
        active = this;
    }

    private void OnDisable()
    {
        if (active == this)
        {
            active = null;
        }
    }
}
