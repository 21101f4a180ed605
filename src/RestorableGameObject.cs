using UnityEngine;

/// <summary>
/// A world object that keeps its local pose, and its body's kinematic and gravity settings, at each round start
/// (SaveState) and puts them back on rewind (RestoreState), its body at rest.
/// </summary>
public class RestorableGameObject : BaseSavableWorldObject
{
    protected Transform myTransform;

    private Vector3 savedPosition;
    private Quaternion savedRotation = Quaternion.identity;
    private Vector3 savedScale = Vector3.one;
    private bool savedIsKinematic;
    private bool savedUseGravity = true;

    protected virtual void Start()
    {
        myTransform = transform;
    }

    public virtual void SaveState()
    {
        savedPosition = transform.localPosition;
        savedRotation = transform.localRotation;
        savedScale = transform.localScale;
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            savedIsKinematic = body.isKinematic;
            savedUseGravity = body.useGravity;
        }
    }

    public virtual void RestoreState()
    {
        transform.localPosition = savedPosition;
        transform.localRotation = savedRotation;
        transform.localScale = savedScale;
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            body.isKinematic = savedIsKinematic;
            body.useGravity = savedUseGravity;
            body.velocity = Vector3.zero;
            body.angularVelocity = Vector3.zero;
        }
    }
}
