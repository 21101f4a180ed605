using UnityEngine;

/// <summary>
/// Extension methods on GameObject.
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// Sets the layer of the object and every descendant.
    /// </summary>
    public static void SetLayerRecursive(this GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            t.GetChild(i).gameObject.SetLayerRecursive(layer);
        }
    }
}
