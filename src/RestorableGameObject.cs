using UnityEngine;

/// <summary>
/// A world object that keeps its local pose at each round start (SaveState) and puts it back on
/// rewind (RestoreState).
/// </summary>
public class RestorableGameObject : BaseSavableWorldObject
{
    protected Transform myTransform;

    private Vector3 savedPosition;
    private Quaternion savedRotation = Quaternion.identity;
    private Vector3 savedScale = Vector3.one;

    protected virtual void Start()
    {
        myTransform = transform;
    }

    public virtual void SaveState()
    {
        savedPosition = transform.localPosition;
        savedRotation = transform.localRotation;
        savedScale = transform.localScale;
    }

    public virtual void RestoreState()
    {
        transform.localPosition = savedPosition;
        transform.localRotation = savedRotation;
        transform.localScale = savedScale;
    }
}
