/*
 * Drives a hinged wheel toward a target spin about world up until a ball hits it or the balls
 * stop. Entering Aim zeroes all child bodies and re-enables the drive. AllBallsStopped zeroes them
 * and disables it, as does the first contact from a cue or pool ball. Save and restore cover only
 * the driven body's world rotation.
 */
using UnityEngine;

public class DynamicObject_SpinWheel : RestorableGameObject {
    /// <summary>
    /// The sign sets the spin direction and the absolute value sets the speed the drive tops out
    /// at. With zero, no torque is ever added.
    /// </summary>
    public float MaxAngularVelocity;

    private Rigidbody body;
    private Quaternion identBodyRot;
    private bool doApplyForce = true;
    private string[] collisionTags = new string[] { "CueBall", "PoolBall" };

    protected override void Start() {
        base.Start();
        HingeJoint hinge = GetComponentInChildren<HingeJoint>();
        // The driven body is the first Rigidbody on or under the first HingeJoint found.
        body = hinge.GetComponentInChildren<Rigidbody>();
        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
        foreach(var bod in bodies) {
            // Raising both limits to 1000 lets the wheel spin far faster than Unity's default cap
            // allows.
            bod.maxDepenetrationVelocity = bod.maxAngularVelocity = 1000;
        }
    }
    public override void SaveState() {
        base.SaveState();
        identBodyRot = body.transform.rotation;
    }
    public override void RestoreState() {
        base.RestoreState();
        body.transform.rotation = identBodyRot;
        // Restoring the rotation alone would leave leftover velocities, so every child body is
        // also stopped and put to sleep.
        StopPhysics();
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args) {
        base.NotifyGameStateEvent(type, sender, args);
        if (type == GameStateEventType.EnterGameState_Aim) {
            StopPhysics();
            doApplyForce = true;
        }
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args) {
        base.NotifyWorldEvent(type, sender, interactor, args);
        if (type == GameWorldEventType.AllBallsStopped) {
            StopPhysics();
            doApplyForce = false;
        }
    }

    private void OnCollisionEnter(Collision collision) {
        if (doApplyForce && System.Array.IndexOf(collisionTags, collision.gameObject.tag) != -1) {
            // The first ball contact switches off the drive, leaving the wheel to move only by
            // physics.
            doApplyForce = false;
        }
    }

    private void FixedUpdate() {
        if (!doApplyForce) {
            return;
        }
        var curVelMag = body.angularVelocity.magnitude;
        var maxVelMag = Mathf.Abs(MaxAngularVelocity);
        if (curVelMag < maxVelMag) {
            // The torque step is the fixed time step, signed by MaxAngularVelocity. A positive
            // target also caps it by the remaining gap: at dt 0.02, max 5 and current 4.99, torque
            // 0.01 is added. A negative target always gets -dt while below speed.
            body.AddTorque(Vector3.up * Mathf.Min(MaxAngularVelocity > 0 ? Time.fixedDeltaTime : -Time.fixedDeltaTime, (maxVelMag - curVelMag)));
        }
    }

    private void StopPhysics() {
        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody body in bodies) {
            body.velocity = body.angularVelocity = Vector3.zero;
            body.Sleep();
        }
    }
}
