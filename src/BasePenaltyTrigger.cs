using UnityEngine;

/// <summary>
/// Trigger that gives a penalty once per shot when a ball enters it in play mode. Entering aim
/// clears it.
/// </summary>
public class BasePenaltyTrigger : GameEventListener
{
    protected bool penaltyActive;

    private bool isPlayMode;

    /// <summary>
    /// Shows whether the penalty is active; subclasses draw it.
    /// </summary>
    public virtual void UpdateHighlightVisual()
    {
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
        if (type == GameStateEventType.EnterGameState_Play)
        {
            isPlayMode = true;
        }
        else if (type == GameStateEventType.EnterGameState_Aim)
        {
            isPlayMode = false;
            penaltyActive = false;
            UpdateHighlightVisual();
        }
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isPlayMode || penaltyActive || !(other.CompareTag("CueBall") || other.CompareTag("PoolBall")))
        {
            return;
        }
        penaltyActive = true;
        UpdateHighlightVisual();
        GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.PenatlyBarTriggerd, this, other.gameObject, null);
    }
}
