/*
 * Turns a ball's physics into game events. A cue ball reports CueBallStopped once each time its
 * speed drops to velocityThreshold or below, and every ball reports collisions with other pool or
 * cue balls, passing the Collision as event data.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PoolBallEventDispatcher : MonoBehaviour
{
    [SerializeField]
    bool isCueBall;

    Rigidbody rigidBody;
    bool stopEventWasFired;

    [SerializeField]
    float velocityThreshold = 0.01f;


    void Start()
    {
        rigidBody = GetComponent<Rigidbody>();
    }

	void LateUpdate()
    {
        if(isCueBall)
        {
            if(!stopEventWasFired)
            {
                // Squared speeds are compared to avoid a square root; the flag is rearmed only
                // once the ball moves faster than the threshold again.
                if(rigidBody.velocity.sqrMagnitude <= velocityThreshold * velocityThreshold)
                {
                    GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.CueBallStopped, this, this.gameObject, null);
                    stopEventWasFired = true;
                }
            }
            else if(stopEventWasFired)
            {
                if(rigidBody.velocity.sqrMagnitude > velocityThreshold * velocityThreshold)
                {
                    stopEventWasFired = false;
                }
                
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        bool otherIsPoolBall = collision.gameObject.CompareTag("PoolBall");
        bool otherIsCueBall = collision.gameObject.CompareTag("CueBall");
        if(otherIsPoolBall || otherIsCueBall)
        {            
            // The cue ball reports every ball hit as CueBallHitByBall, while for a pool ball the
            // event type depends on what hit it.
            if(isCueBall)
            {
                GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.CueBallHitByBall, this, collision.gameObject, collision);
            }
            else if(otherIsPoolBall)
            {
                GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.PoolBallHitByBall, this, collision.gameObject, collision);
            }
            else
            {
                GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.PoolBallHitByCueBall, this, collision.gameObject, collision);
            }
            
        }
    }
}
