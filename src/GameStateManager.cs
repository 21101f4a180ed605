using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the rounds of a puzzle: aim, play, rewind, next round and game over. It sends every game
/// state event of that flow and records the collected stars on the puzzle.
/// </summary>
public class GameStateManager : GameEventListener, ITransitionEventListener
{
    [SerializeField]
    private float roundsAnimDuration = 1f;

    private PuzzleSerializedObject puzzle;
    private bool gameOver;

    /// <summary>
    /// Found once the puzzle is restored, so objects that later hide themselves (a broken one) are still restored.
    /// </summary>
    private RestorableGameObject[] restorables = new RestorableGameObject[0];

    /// <summary>
    /// Stars collected since the round began, with their type; a rewind puts them back.
    /// </summary>
    private readonly Dictionary<PickupWorldObject, PickupWorldObject.Type> roundPickups = new Dictionary<PickupWorldObject, PickupWorldObject.Type>();

    /// <summary>
    /// Counts from 0.
    /// </summary>
    public int CurrentRound { get; private set; }

    public int GetTotalShots()
    {
        return puzzle.Rounds;
    }

    public void NotifySceneChangeEvent(SceneChangeEventType type, object transitionPayload)
    {
        if (type == SceneChangeEventType.AfterSaveDataRestored && transitionPayload is PuzzleSerializedObject)
        {
            puzzle = (PuzzleSerializedObject)transitionPayload;
            restorables = FindObjectsOfType<RestorableGameObject>();
            CurrentRound = 0;
            BeginRound();
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.GameIntroFinished, this);
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.RoundsAnimFinished, this);
        }
    }

    public void Goto_PlayMode()
    {
        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.EnterGameState_Play, this);
    }

    /// <summary>
    /// Rewinds the round: the world objects and the stars collected in it go back.
    /// </summary>
    public void Goto_AimMode()
    {
        foreach (RestorableGameObject restorable in restorables)
        {
            restorable.RestoreState();
        }
        foreach (KeyValuePair<PickupWorldObject, PickupWorldObject.Type> pickup in roundPickups)
        {
            pickup.Key.Restore();
            SetStar(pickup.Value, false);
        }
        roundPickups.Clear();
        gameOver = false;
        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.EnterGameState_Aim, this);
    }

    /// <summary>
    /// Starts the next round, or ends the game after the last one or once no star is left.
    /// </summary>
    public void Goto_NextRound(bool skipRoundsAnim)
    {
        if (gameOver || CurrentRound >= GetTotalShots() - 1 || !WorldObjectHelper.ValidateContinuePlay())
        {
            gameOver = true;
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.GameOver_ShowPopup, this);
            return;
        }
        CurrentRound++;
        BeginRound();
        if (skipRoundsAnim)
        {
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.RoundsAnimFinished, this);
        }
        else
        {
            StartCoroutine(FinishRoundsAnim());
        }
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
        if (type == GameWorldEventType.PickupCollected && args is PickupWorldObject.Type && puzzle != null)
        {
            PickupWorldObject.Type star = (PickupWorldObject.Type)args;
            PickupWorldObject pickup = sender as PickupWorldObject;
            if (pickup != null)
            {
                roundPickups[pickup] = star;
            }
            SetStar(star, true);
            if (!WorldObjectHelper.ValidateContinuePlay())
            {
                GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.AllStarsCollected, this, interactor, null);
            }
        }
        else if (type == GameWorldEventType.PenatlyBarTriggerd || type == GameWorldEventType.PenatlyCueballPocketTriggerd
            || type == GameWorldEventType.PenatlyCueballEscapedTriggerd || type == GameWorldEventType.AllStarsCollected)
        {
            gameOver = true;
        }
        else if (type == GameWorldEventType.AllBallsStopped && gameOver)
        {
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.GameOver_ShowPopup, this);
        }
    }

    /// <summary>
    /// Saves the world objects' poses for a rewind and enters aim.
    /// </summary>
    private void BeginRound()
    {
        gameOver = false;
        roundPickups.Clear();
        foreach (RestorableGameObject restorable in restorables)
        {
            restorable.SaveState();
        }
        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.EnterGameState_Aim, this);
    }

    private IEnumerator FinishRoundsAnim()
    {
        yield return new WaitForSeconds(roundsAnimDuration);
        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.RoundsAnimFinished, this);
    }

    private void SetStar(PickupWorldObject.Type star, bool earned)
    {
        if (star == PickupWorldObject.Type.StarSilver1)
        {
            puzzle.StarSilver1 = earned;
        }
        else if (star == PickupWorldObject.Type.StarSilver2)
        {
            puzzle.StarSilver2 = earned;
        }
        else if (star == PickupWorldObject.Type.StarGold)
        {
            puzzle.StarGold = earned;
        }
    }
}
