/*
 * Animates a desk fan and, between a shot and the balls stopping, blows tagged balls away from its
 * head. Update keeps sweeping the head back and forth and spinning the blades. It sets the audio
 * pitch from the sweep and, while applyForces is set, pushes balls inside a cone in front of the
 * head. Everything stops updating once the fan's world height drops below 0.5.
 */
using UnityEngine;

public class DynamicObject_DeskFan : RestorableGameObject {
    [SerializeField]
    private Transform head;
    [SerializeField]
    private Transform fan;
    [SerializeField]
    private AnimationCurve headRotationCurve;
    [SerializeField]
    private ForceMode forceMode;

    [SerializeField]
    private float headRotationSpeed = 35.0f;
    [SerializeField]
    private float fanRotationSpeed = 360.0f * 4;
    [SerializeField]
    private float headRotationMaxRange = 90.0f;
    [SerializeField]
    private float forceMaxAngle = 65.0f;
    [SerializeField]
    private float forceMinAngle = 45.0f;
    [SerializeField]
    private float forceMaxDistance = 1.0f;
    [SerializeField]
    private float forceMinDistance = 0.35f;
    [SerializeField]
    private float forcePower = 200.0f;
    [SerializeField]
    private float directionalLerp = 0.5f;
    [SerializeField]
    private string[] forceTags = new string[] { "CueBall", "PoolBall" };
    [SerializeField]
    private AnimationCurve forceDistanceCurve = AnimationCurve.Linear(0, 0, 1, 1);

    private Quaternion headIdentRot;
    private Quaternion fanIdentRot;
    /// <summary>
    /// Public, so other code can freeze the sweep. The blades keep spinning either way.
    /// </summary>
    public bool DoRotateHead = true;
    /// <summary>
    /// Sweep direction: true increases currentHeadRotation and false decreases it.
    /// </summary>
    private bool headRotationToggle;
    private float currentHeadRotation;

    private bool applyForces;
    private AudioSource audioSource;
    /// <summary>
    /// The curve value for the current sweep position. It drives both the head yaw and the audio
    /// pitch.
    /// </summary>
    private float headMovementLerp;

    protected override void Start() {
        base.Start();
        headIdentRot = head.localRotation;
        fanIdentRot = fan.localRotation;

        audioSource = GetComponentInChildren<AudioSource>();
        // This throws if no AudioSource exists in the children, since the result is not
        // null-checked.
        audioSource.Play();
    }
    public override void RestoreState() {
        base.RestoreState();
        head.localRotation = headIdentRot;
        fan.localRotation = fanIdentRot;

        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody body in bodies) {
            body.velocity = body.angularVelocity = Vector3.zero;
            body.Sleep();
        }

        // The hum only restarts if the restored fan stands above the fallen height.
        if (!HasFalen()){
            audioSource.Play();
        }
    }

    /// <summary>
    /// Entering Aim switches the forces off, and the world events below turn them on and off during
    /// a shot.
    /// </summary>
    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args) {
        if (type == GameStateEventType.EnterGameState_Aim) {
            applyForces = false;
        }
    }
    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args) {
        if (type == GameWorldEventType.CueBallFired) {
            applyForces = true;
        }
        else if (type == GameWorldEventType.AllBallsStopped) {
            applyForces = false;
        }
    }
    private void Update() {
        if (HasFalen()) {
            return;
        }
        UpdateMotion();
        // The pitch runs from 1.4 at the sweep centre to 1.2 where the curve reaches 1, scaled by
        // timeScale. For example, timeScale 0.5 gives 0.7 to 0.6.
        audioSource.pitch = Time.timeScale * Mathf.Lerp(1.4f, 1.2f, headMovementLerp);
        if (applyForces) {
            UpdateForces();
        }
    }
    private bool HasFalen() {
        // A world Y below 0.5 counts as knocked off the table.
        return (this.transform.position.y < 0.5f);
    }
    private void UpdateMotion() {
        if (DoRotateHead) {
            if (headRotationToggle) {
                currentHeadRotation += Time.deltaTime * headRotationSpeed;
                // The direction flips only after the angle passes the limit, so it can overshoot
                // by one frame's step before heading back.
                if (currentHeadRotation > headRotationMaxRange) {
                    headRotationToggle = !headRotationToggle;
                }
            }else {
                currentHeadRotation -= Time.deltaTime * headRotationSpeed;
                if (currentHeadRotation < -headRotationMaxRange) {
                    headRotationToggle = !headRotationToggle;
                }
            }
            // The curve is sampled at |angle / range|, and the result is rescaled by the range
            // with the angle's sign. With a linear 0..1 curve, the head yaw equals
            // currentHeadRotation.
            headMovementLerp = headRotationCurve.Evaluate(Mathf.Abs(currentHeadRotation / headRotationMaxRange));
            head.localRotation = headIdentRot * Quaternion.Euler(0, ((currentHeadRotation > 0) ? headMovementLerp*headRotationMaxRange : headMovementLerp*-headRotationMaxRange), 0);
        }
        // The default speed of 1440 degrees per second turns the blades four times a second about
        // local Z.
        fan.localRotation *= Quaternion.Euler(0, 0, Time.deltaTime * fanRotationSpeed);
    }
    private void UpdateForces() {
        Vector3 headForward = head.forward;
        Vector3 headPos = head.position;
        // Searches every active Rigidbody in the scene each frame, then keeps only those whose tag
        // is in forceTags.
        UnityEngine.Rigidbody[] bodies = FindObjectsOfType<UnityEngine.Rigidbody>();
        foreach (var body in bodies) {
            if (System.Array.IndexOf(forceTags, body.tag) == -1) {
                continue;
            }
            var disVector = body.transform.position - headPos;
            var dis = disVector.magnitude;
            if (dis > forceMaxDistance) {
                continue;
            }
            var ang = Vector3.Angle(disVector, headForward);
            if (ang > forceMaxAngle) {
                continue;
            }
            // Full strength at or inside forceMinDistance, falling to zero at forceMaxDistance.
            // Example with defaults: a distance of 0.675 gives 1 - 0.325 / 0.65 = 0.5.
            var disLerp = 1f - Mathf.Clamp01((dis - forceMinDistance) / (forceMaxDistance - forceMinDistance));
            // Full strength inside forceMinAngle, falling to zero at forceMaxAngle. Example: 55
            // degrees with defaults 45 and 65 gives 0.5.
            var angLerp = 1f - Mathf.Clamp01((ang - forceMinAngle) / (forceMaxAngle - forceMinAngle));
            var triForce = forcePower * forceDistanceCurve.Evaluate(disLerp) * angLerp * Time.deltaTime;
            // Direction blends the head's forward with the line to the ball. A directionalLerp of
            // 0 blows straight ahead and 1 blows radially.
            body.AddForce(Vector3.Slerp(headForward, disVector.normalized, directionalLerp) * triForce, forceMode);
        }
    }
}
