using UnityEngine;

/// <summary>
/// The example's own listener: prints each game state and world event as it goes out. The per-frame power and drag
/// events are left to the program, which prints the values they carry.
/// </summary>
public class TranscriptListener : GameEventListener
{
    public bool AllBallsStopped;

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
        if (type == GameStateEventType.OnUIPowerIncrement || type == GameStateEventType.OnCueOrientationDrag)
        {
            return;
        }
        string round = sender is GameStateManager ? " (round " + ((GameStateManager)sender).CurrentRound + ")" : "";
        Print("state " + type + round);
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
        AllBallsStopped |= type == GameWorldEventType.AllBallsStopped;
        Print("world " + type + (interactor != null ? " [" + interactor.name + "]" : ""));
    }

    public static void Print(string line)
    {
        System.Console.WriteLine(string.Format("{0,6:0.00}s  {1}", Time.time, line));
    }
}
