/*
 * Steers bodies rolling up a ramp. While they touch it, sideways drift is pulled back toward the
 * ramp's centre line. As they leave it above a set height, their spin and velocity are bent toward
 * the ramp's forward plane, and they get a small speed boost. Bodies moving against the ramp's
 * forward axis are left alone in both cases.
 */
using UnityEngine;

public class DynamicObject_Ramp : MonoBehaviour {
    private Transform myTransform;
    [SerializeField]
    private float sidewaysSpeed = 10.0f;
    [SerializeField]
    private float exitForwardLerp = 0.9f;
    [SerializeField]
    private float exitMinOffsetY = 0.035f;
    [SerializeField]
    private float exitVelocityPush = 0.3f;

    private void Start() {
        myTransform = this.transform;
    }

    private void OnCollisionStay(Collision collision) {
        Collider collider = collision.collider;
        Rigidbody body = collider.GetComponent<Rigidbody>();
        // A dot product below zero means the body moves back down the ramp, so no correction is
        // applied.
        if ((body == null) || (Vector3.Dot(body.velocity, myTransform.forward) < 0)) {
            return;
        }

        Vector3 bodyPosition = body.transform.position;
        Vector3 myVec = this.myTransform.position - bodyPosition;
        Vector3 vecProjOnPlane = Vector3.ProjectOnPlane(myVec, myTransform.right);
        Vector3 forceDir = Vector3.Project(myVec, vecProjOnPlane);
        // Subtracting the in-plane part leaves only myVec's component along the ramp's right axis:
        // the sideways offset, pointing from the body back to the centre line.
        Vector3 contactPoint = myVec - forceDir;

        float bodyVelocity = body.velocity.magnitude;
        float contactDis = contactPoint.magnitude;
        float velocityToApply = ((contactDis * bodyVelocity));
        // The correction is the smaller of offset times speed and a mass-based cap. Example:
        // offset 0.02 and speed 2 give 0.04, against a cap of 0.17 * 10 * 0.02 * 2 = 0.068, so
        // 0.04 is used.
        float targetVelocity = body.mass * sidewaysSpeed * Time.fixedDeltaTime * bodyVelocity;

        // A zero offset is skipped, which also avoids dividing by zero when normalising.
        if (contactDis > 0) {
            Vector3 appliedForce = (contactPoint / contactDis) * Mathf.Min(velocityToApply, targetVelocity);
            body.AddForce(appliedForce, ForceMode.VelocityChange);
        }
    }
    private void OnCollisionExit(Collision collision) {
        Collider collider = collision.collider;
        Rigidbody body = collider.GetComponent<Rigidbody>();
        if ((body == null) || (Vector3.Dot(body.velocity, myTransform.forward) < 0)) {
            return;
        }

        // Exits at or below exitMinOffsetY above the ramp origin are ignored, so only bodies
        // leaving the raised end are adjusted.
        if (collision.transform.position.y < myTransform.position.y + exitMinOffsetY) {
            return;
        }

        float angularVelocityLength = body.angularVelocity.magnitude;
        if (angularVelocityLength > 0) {
            // Moves the spin 90 percent of the way, by default, toward rolling about the ramp's
            // right axis at the same angular speed.
            body.angularVelocity = Vector3.Lerp(body.angularVelocity, myTransform.right * angularVelocityLength, exitForwardLerp);
        }
        Vector3 velocity = body.velocity;
        float bodyVelocity = velocity.magnitude;
        if (bodyVelocity > 0) {
            Vector3 directionOnPlane = Vector3.ProjectOnPlane(body.velocity, myTransform.right);
            // The target keeps the full speed but drops the sideways part. Lerping toward it bends
            // the path without slowing the body much.
            Vector3 newVelocity = Vector3.Lerp(velocity, directionOnPlane.normalized * bodyVelocity, exitForwardLerp);
            // Adds exitVelocityPush on top of the blended speed. Example: a blended speed of 2
            // leaves the ramp at 2.3.
            body.velocity = (newVelocity.normalized) * (newVelocity.magnitude + exitVelocityPush);

            Debug.DrawRay(body.transform.position, directionOnPlane.normalized * 10, Color.cyan, 100);
            Debug.DrawRay(body.transform.position, body.velocity * 10, Color.red, 100);
        }
    }

    private void OnDrawGizmos() {
        Debug.DrawRay(this.transform.position + new Vector3(0, 0.02f, 0), transform.forward, Color.green);
    }
}
