using UnityEngine;

/// <summary>
/// Names the collider that stands in for this object's own in RiggedReflection's casts.
/// </summary>
public class CopyCatCollider : MonoBehaviour
{
    [SerializeField] private Collider copyCollider;

    public Collider GetCopyCollider()
    {
        return copyCollider;
    }
}
