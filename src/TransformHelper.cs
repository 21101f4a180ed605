using UnityEngine;

/// <summary>
/// Scene hierarchy helpers.
/// </summary>
public static class TransformHelper
{
    /// <summary>
    /// The scene root object of that name, made when missing.
    /// </summary>
    public static Transform GetStorageParent(string name)
    {
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null && t.name == name)
            {
                return t;
            }
        }
        return new GameObject(name).transform;
    }
}
