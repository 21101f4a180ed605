/*
 * Moves bodies inside a trigger volume along this object's forward axis while drawing them
 * sideways toward its centre line, like a conveyor belt. Each OnTriggerStay applies a velocity
 * change and damps spin on masked layers, then resets any PoolBall found under the collider.
 */
using UnityEngine;

public class DynamicObject_ConvayorBelt : RestorableGameObject {
    [SerializeField]
    private LayerMask angularVelocityMask;
    [SerializeField]
    private float decrementAngularVelocity = 100.0f;
    [SerializeField]
    private float forwardSpeed = 2.0f;
    [SerializeField]
    private float sidewaysSpeed = 4.0f;
    [SerializeField]
    private float sidewaysMaxDis = 0.15f;
    [SerializeField]
    private float cueballForce = 0.4f;

    private void OnTriggerStay(Collider collider) {
        ApplyConvayorPhysics(collider);
        ResetForcedBodyStopper(collider);
    }
    private void ApplyConvayorPhysics(Collider collider) {
        // Single-bit mask for the collider's layer, used to test membership in
        // angularVelocityMask.
        int clayerBit = 1 << collider.gameObject.layer;
        // Only a Rigidbody on the collider's own GameObject is used. A collider without one is
        // skipped.
        Rigidbody body = collider.GetComponent<Rigidbody>();
        if (body == null)
            return;

        float cueBallModifier = (collider.gameObject.CompareTag("CueBall")) ? cueballForce : 1;

        Vector3 bodyPosition = body.transform.position;
        Vector3 myVec = this.myTransform.position - bodyPosition;
        Vector3 myForward = this.myTransform.forward;
        Vector3 myVecProjFore = Vector3.Project(myVec, myForward);

        float targetSideVelocity = body.mass * sidewaysSpeed;
        Vector3 myVecProjSide = myVec - myVecProjFore;
        float projSideVecMag = myVecProjSide.magnitude;
        // Sideways strength goes from 0 on the centre line to 1 at sidewaysMaxDis or beyond.
        // Example: an offset of 0.075 with the default 0.15 gives 0.5.
        float projSideVecLerp = Mathf.Clamp01(projSideVecMag / sidewaysMaxDis);
        Vector3 projSideForce = myVecProjSide.normalized * Mathf.Min(projSideVecMag, targetSideVelocity * Time.fixedDeltaTime) * projSideVecLerp;

        float targetForeVelocity = body.mass * forwardSpeed;
        float currentForeVelocityMag = Vector3.Project(body.velocity, myForward).magnitude;
        // The forward boost is capped by both the remaining speed gap, clamped to 1, and a
        // per-step cap. Example: mass 1, speed 2 and a 0.02 step give min(1, 0.04) = 0.04. For a
        // cue ball it is min(1, 0.016).
        float finalForeAddVelocity = Mathf.Min(Mathf.Clamp01(targetForeVelocity - currentForeVelocityMag), targetForeVelocity * Time.fixedDeltaTime * cueBallModifier);
        projSideForce += myForward * finalForeAddVelocity;

        body.AddForce(projSideForce, ForceMode.VelocityChange);

        // Spin damping scales with the same sideways factor, so it is zero on the centre line.
        // Example: dt 0.02, decrement 100, lerp 0.25 and mass 0.1 remove 5 percent per step.
        if ((angularVelocityMask.value & clayerBit) == clayerBit) {
            body.angularVelocity -= body.angularVelocity * (Time.fixedDeltaTime * decrementAngularVelocity * projSideVecLerp * body.mass);
        }
    }

    private void ResetForcedBodyStopper(Collider collider) {
        PoolBall ball = collider.GetComponentInChildren<PoolBall>();
        if (ball != null) {
            ball.ResetForces();
        }
    }
}
