/*
 * Damps its body's motion while the game is in the Aim state, so objects that start out jostling
 * settle before a shot. Entering Play ends the damping and zeroes the body's velocities once.
 */
using UnityEngine;

public class RelaxOnStartup : GameEventListener {
    private Rigidbody myBody;
    private bool applyRelaxation;
    /// <summary>
    /// Dividing by 2 each fixed step halves the motion every step. After 5 steps only 1/32 of the
    /// original speed remains.
    /// </summary>
    private float velocityReduction = 2.0f;

    private void Start() {
        myBody = GetComponentInChildren<Rigidbody>();
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args) {
        if (type == GameStateEventType.EnterGameState_Aim) {
            applyRelaxation = true;
        }
        else if (type == GameStateEventType.EnterGameState_Play) {
            applyRelaxation = false;
            // Play starts from rest, so nothing left over from the damping carries into the shot.
            myBody.angularVelocity = myBody.velocity = Vector3.zero;
        }
    }
    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args) {
    }

    private void FixedUpdate() {
        if (!applyRelaxation) {
            return;
        }
        myBody.velocity /= velocityReduction;
        myBody.angularVelocity /= velocityReduction;
    }
}
