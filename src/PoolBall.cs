using UnityEngine;

/// <summary>
/// On every ball: tells whether it is done moving, and sets it to rest once, when it has first stayed
/// slow for a short time, so a shot ends.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class PoolBall : MonoBehaviour
{
    [SerializeField]
    private float stopSpeed = 0.05f;
    [SerializeField]
    private float stopDelay = 0.25f;

    private Rigidbody body;
    private float slowTime;

    /// <summary>
    /// At rest, or escaped: below the exit height or inactive.
    /// </summary>
    public bool HasStoppedOrEscaped
    {
        get { return !gameObject.activeInHierarchy || transform.position.y < 0.6f || slowTime >= stopDelay; }
    }

    /// <summary>
    /// Restarts the slow time, so a ball being carried is not stopped.
    /// </summary>
    public void ResetForces()
    {
        slowTime = 0f;
    }

    private void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        // A kinematic ball is being moved, e.g. pulled into a pocket.
        if (body.isKinematic || body.velocity.sqrMagnitude > stopSpeed * stopSpeed)
        {
            slowTime = 0f;
            return;
        }
        // Set to rest once; a later push is left to move it.
        if (slowTime >= stopDelay)
        {
            return;
        }
        slowTime += Time.deltaTime;
        if (slowTime >= stopDelay)
        {
            body.velocity = body.angularVelocity = Vector3.zero;
        }
    }
}
