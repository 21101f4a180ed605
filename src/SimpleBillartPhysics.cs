/*
 * Each fixed step re-sweeps the sphere's last step of motion in six sphere-cast substeps against
 * the mask. On a hit it reflects its own velocity, damped to 80%, and when the struck collider
 * also has this component it passes part of that speed to the other body.
 */
using UnityEngine;
public class SimpleBillartPhysics : MonoBehaviour {
    [SerializeField] LayerMask mask;

    Transform myTransform;
    SphereCollider myCollider;
    Rigidbody myBody;
    float radius;

    float damp = 0.8f;
    float bounce = 0.05f;

    int solverInterations = 6;

    // Use this for initialization
    void Start () {
        this.myTransform = transform;
        this.myCollider = GetComponent<SphereCollider>();
        this.myBody = GetComponent<Rigidbody>();
        this.radius = myCollider.radius;
    }

    public Rigidbody GetRigidBody() {
        return myBody;
    }
	
	void FixedUpdate () {
        Vector3 curVel = myBody.velocity;
        float speed = curVel.magnitude;
        if (speed < 0.001f)
            return;

        Vector3 collVector = curVel.normalized;
        Vector3 position = myTransform.position;
        // The sweep starts where the body was one fixed step ago and advances one substep per
        // iteration.
        Vector3 sweepStart = position - curVel * Time.fixedDeltaTime;
        RaycastHit coll;

        Vector3 deltaDir = curVel * (Time.fixedDeltaTime / solverInterations);
        float deltaDist = speed * (Time.fixedDeltaTime / solverInterations);
        for (int i = 0; i < solverInterations; i++) {
            if (Physics.SphereCast(sweepStart, radius, collVector, out coll, deltaDist, mask)) {
                //if hit object == same object type: transfer velocity
                float origVel = speed * damp, defVel = origVel;
                SimpleBillartPhysics otherPhysics = coll.collider.GetComponent<SimpleBillartPhysics>();
                if (otherPhysics != null) {
                    // fact rises from bounce at a head-on hit (angle 0) to 1 at 90° and is then
                    // inverted, so a head-on hit passes 95% of the damped speed to the other body
                    // and a grazing one passes none.
                    float fact = bounce + Mathf.Clamp01(Vector3.Angle(-collVector, coll.normal) / 90.0f) * (1 - bounce);
                    fact = 1.0f - fact;

                    Rigidbody otherBody = otherPhysics.GetRigidBody();

                    Vector3 otherVelocity = otherBody.velocity;
                    float applyVel = origVel * fact;
                    defVel = origVel * (1 - fact);

                    otherBody.velocity = Vector3.zero;
                    otherBody.angularVelocity = Vector3.zero;
                    otherBody.AddForce(otherVelocity - (coll.normal * applyVel), ForceMode.VelocityChange);
                }

                Vector3 reflection = Vector3.Reflect(collVector, coll.normal).normalized;
                // Puts the sphere on the reflected path from the hit point, by the rest of the
                // substep distance plus one radius.
                myTransform.position = coll.point + reflection * (deltaDist - coll.distance + radius);
                myBody.velocity = Vector3.zero;
                myBody.angularVelocity = Vector3.zero;
                myBody.AddForce(reflection * defVel, ForceMode.VelocityChange);
            }
            sweepStart += deltaDir;
        }
    }
}
