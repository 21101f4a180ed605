using UnityEngine;

/// <summary>
/// Fires the cueball escaped penalty once when the object drops below the exit height.
/// </summary>
public class CueballExitAreaPenaltyTrigger : MonoBehaviour {
    private bool wasExit = false;

    void Update() {
        bool isExit = transform.position.y < 0.6f;
        // Fires only on the frame the object first drops below 0.6. Climbing back above and
        // falling again fires once more.
        if (isExit && !wasExit) {
            GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.PenatlyCueballEscapedTriggerd, this, gameObject, null);
        }
        wasExit = isExit;
    }
}
