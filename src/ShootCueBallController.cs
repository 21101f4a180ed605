using System.Collections;
using UnityEngine;


/// <summary>
/// Fires the cueball physics including the visuals related through the cue and other hooked in controller onto the GameWorldEventType.PhysicsStateEnter
/// </summary>
public class ShootCueBallController : GameEventListener, ITransitionEventListener {
    [SerializeField] CueController cueController;

    Rigidbody cueBall;

    [SerializeField] float fireCueDelay = 0.085f;//visuals (particles) look clearer when small time passes (even when this coroutine is super fast)

    public void NotifySceneChangeEvent(SceneChangeEventType type, object transitionPayload) {
        if (type == SceneChangeEventType.AfterSaveDataRestored)
            FindReferences();
    }

    /// <summary>
    /// FireCue uses cueBall, so AfterSaveDataRestored must arrive before the first Play state.
    /// </summary>
    void FindReferences() //Start not possible because it's tail append as monoBehaviour script to scene root object 
    {
        cueBall = GameObject.FindGameObjectWithTag("CueBall").GetComponent<Rigidbody>();
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args) {
        if (type == GameStateEventType.EnterGameState_Play)
            StartCoroutine(FireCue());
        else if (type == GameStateEventType.EnterGameState_Aim)
            StopAllCoroutines(); //avoid race conditions
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args) {

    }

    IEnumerator FireCue() {
        yield return new WaitForSeconds(fireCueDelay);
        
        // VelocityChange ignores mass, so power 1 gives 4.5 units/s along the cue angle around Y.
        cueBall.AddForce(Quaternion.Euler(0, cueController.Angle, 0) * new Vector3(0, 0, cueController.Power * 4.5f), ForceMode.VelocityChange);
        GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.CueBallFired, this, cueBall.gameObject, cueController.Power);

        // Gives the balls time to start moving before they are polled. Otherwise a freshly hit
        // ball could still read as stopped.
        yield return new WaitForSeconds(3.0f);

        // The ball list is captured once. Balls created after this point are not waited for. With
        // no balls found, the event fires straight away.
        PoolBall[] stoppers = FindObjectsOfType<PoolBall>();
        while (true) {
            bool doBreak = true;
            foreach (PoolBall stopper in stoppers) {
                if (!stopper.HasStoppedOrEscaped) {
                    doBreak = false;
                    break;
                }
            }

            if (doBreak)
                break;
            else
                yield return null;
        }
        
        Debug.Log("GameWorldEventType.AllBallsStopped");
        GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.AllBallsStopped, this, null, null);
    }
}
