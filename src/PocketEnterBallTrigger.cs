/*
 * Pocket trigger that pulls entering balls to the exit point under its first child and reports
 * them afterwards, while any other entering object is reported at once as PocketEnterObject. Each
 * pull freezes the ball's physics, tweens it to the exit point, and then restores physics. After
 * that, a pool ball dispatches PocketEnterBall, and the cue ball dispatches the penalty event
 * after a further quarter-second delay. Entering aim, showing the game-over popup, all balls
 * stopping, or all stars being collected kills pending tweens and the delayed event.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PocketEnterBallTrigger : GameEventListener
{
    Vector3 exitTarget;
    List<Tween> tweens = new List<Tween>();

    GameObject delayedCueBall;


    void Start()
    {
        // The exit point is read once, so moving the child later has no effect.
        exitTarget = transform.GetChild(0).position;
    }


    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
        if(type == GameStateEventType.EnterGameState_Aim || type == GameStateEventType.GameOver_ShowPopup)
        {
            KillAllTweensAndStopEvents();
        }
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
        if(type == GameWorldEventType.AllBallsStopped || type == GameWorldEventType.AllStarsCollected)
        {
            KillAllTweensAndStopEvents();
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        HandleEvent(collider.gameObject);
    }

    void HandleEvent(GameObject enteringObject)
    {
        bool isCueBall = enteringObject.CompareTag("CueBall");
        bool isPoolBall = enteringObject.CompareTag("PoolBall");
        bool isAnyBall = isCueBall || isPoolBall;


        if(isAnyBall)
        {
            var body = enteringObject.GetComponent<Rigidbody>();
            if(body != null)
            {
                var currV = body.velocity.magnitude;
                body.velocity = body.angularVelocity = Vector3.zero;
                body.isKinematic = true;
                body.useGravity = false;
                body.DOKill();
                // Faster balls arrive sooner, with a cap of half a second; speed 4 gives 0.25 s,
                // and speed 1 or less gives 0.5. A ball at rest gives 1/0, which is infinity, so
                // the cap applies.
                float duration = Mathf.Min(0.5f, 1 / currV);
                tweens.Add(body.DOMove(exitTarget, duration).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    body.isKinematic = false;
                    body.useGravity = true;
                    if (isCueBall)
                    {
                        delayedCueBall = enteringObject;
                        // Restarting the coroutine means only the latest cue ball pocketed within
                        // the delay fires the event.
                        StopCoroutine("FireEventDelayed");
                        StartCoroutine("FireEventDelayed");
                    }
                    else
                    {
                        GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.PocketEnterBall, this, enteringObject, null);
                    }

                }));
            }
        }
        else
        {
            // eat consumables and other objects;
            GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.PocketEnterObject, this, enteringObject, null);
        }

    }

    IEnumerator FireEventDelayed()
    {
        yield return new WaitForSeconds(0.25f);
        GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.PenatlyCueballPocketTriggerd, this, delayedCueBall, null);
        yield break;
    }


    void KillAllTweensAndStopEvents()
    {
        foreach(var tween in tweens)
        {
            if(tween != null && tween.IsPlaying())
            {
                tween.Kill();
            }
        }
        // Finished tweens are dropped as well, so the list is emptied at each of these events.
        tweens.Clear();
        StopCoroutine("FireEventDelayed");
    }
}
