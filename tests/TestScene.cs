using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared set-up for the tests: a fresh engine per test, objects built inactive so their scene data is set before
/// Awake, and a listener that records every game event.
/// </summary>
public abstract class TestScene
{
    protected readonly EventRecorder Events;

    protected TestScene()
    {
        EngineHost.Reset();
        EngineHost.LoadScene(1);
        Events = new GameObject("EventRecorder").AddComponent<EventRecorder>();
    }

    /// <summary>
    /// An inactive object at a position; add components, set fields, then SetActive(true) as a scene load would.
    /// </summary>
    protected static GameObject Inactive(string name, Vector3 position = default(Vector3), Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// A ball as the game scene has it: tagged, with collider, body, stopper and event dispatcher.
    /// </summary>
    protected static Rigidbody Ball(string tag, Vector3 position, bool active = true)
    {
        GameObject ball = Inactive(tag, position);
        ball.tag = tag;
        ball.AddComponent<SphereCollider>().radius = 0.0285f;
        ball.AddComponent<PoolBall>();
        EngineHost.SetField(ball.AddComponent<PoolBallEventDispatcher>(), "isCueBall", tag == "CueBall");
        ball.SetActive(active);
        return ball.GetComponent<Rigidbody>();
    }

    protected static void Set(object target, string field, object value)
    {
        EngineHost.SetField(target, field, value);
    }
}

/// <summary>
/// Records every game state and world event as it goes out.
/// </summary>
public class EventRecorder : GameEventListener
{
    public readonly List<GameStateEventType> States = new List<GameStateEventType>();
    public readonly List<(GameWorldEventType Type, MonoBehaviour Sender, GameObject Interactor, object Args)> World = new List<(GameWorldEventType, MonoBehaviour, GameObject, object)>();

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
        States.Add(type);
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
        World.Add((type, sender, interactor, args));
    }

    public int Count(GameWorldEventType type)
    {
        return World.FindAll(e => e.Type == type).Count;
    }
}
