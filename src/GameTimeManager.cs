using UnityEngine;

/// <summary>
/// Keeps a game clock that slow motion does not slow down.
/// </summary>
public class GameTimeManager : MonoBehaviour
{
    /// <summary>
    /// This frame's step, not shrunk by Time.timeScale.
    /// </summary>
    public static float CompensatedDeltaTime { get; private set; }

    public static float GlobalTime { get; private set; }

    private void Update()
    {
        CompensatedDeltaTime = Time.unscaledDeltaTime;
        GlobalTime += CompensatedDeltaTime;
    }
}
