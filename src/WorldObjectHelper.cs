using UnityEngine;

/// <summary>
/// Queries over the puzzle's world objects.
/// </summary>
public static class WorldObjectHelper
{
    /// <summary>
    /// True while a star in the scene is still to collect.
    /// </summary>
    public static bool ValidateContinuePlay()
    {
        foreach (PickupWorldObject pickup in Object.FindObjectsOfType<PickupWorldObject>())
        {
            if (!pickup.WasPickedUp)
            {
                return true;
            }
        }
        return false;
    }
}
