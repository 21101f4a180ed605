using UnityEngine;

/// <summary>
/// Hears every game state and world event. It registers when first enabled and keeps hearing
/// events while its object is inactive, until it is destroyed.
/// </summary>
public abstract class GameEventListener : MonoBehaviour
{
    private bool isRegistered;

    /// <summary>
    /// Registration sits here, not in Awake, because several subclasses declare their own Awake.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (!isRegistered)
        {
            isRegistered = true;
            GameEventDispatcher.AddListener(this);
        }
    }

    public abstract void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args);

    public abstract void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args);
}
