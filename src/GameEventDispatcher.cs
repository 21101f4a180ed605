using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delivers game state and world events to every registered GameEventListener. Each delivery walks
/// a copy of the list, so a handler may dispatch again or create listeners.
/// </summary>
public static class GameEventDispatcher
{
    private static readonly List<GameEventListener> listeners = new List<GameEventListener>();

    public static void AddListener(GameEventListener listener)
    {
        listeners.Add(listener);
    }

    public static void DispatchGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args = null)
    {
        foreach (GameEventListener listener in GetListeners())
        {
            if (listener != null)
            {
                listener.NotifyGameStateEvent(type, sender, args);
            }
        }
    }

    public static void DispatchWorldObjectEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
        foreach (GameEventListener listener in GetListeners())
        {
            if (listener != null)
            {
                listener.NotifyWorldEvent(type, sender, interactor, args);
            }
        }
    }

    /// <summary>
    /// Drops destroyed listeners and returns a copy of the rest.
    /// </summary>
    private static GameEventListener[] GetListeners()
    {
        listeners.RemoveAll((listener) => { return listener == null; });
        return listeners.ToArray();
    }
}
