/// <summary>
/// Game state events: the aim/play flow sent by GameStateManager and the UI's own signals.
/// </summary>
public enum GameStateEventType
{
    EnterGameState_Aim,
    EnterGameState_Play,
    GameIntroFinished,
    GameIntroSkipped,
    RoundsAnimFinished,
    GameOver_ShowPopup,
    ShowCameraMovementUI,
    HideCameraMovementUI,
    HintTriggerFinish,
    HintTriggerNextRound,
    HintTriggerRewind,
    OnCueOrientationBegin,
    OnCueOrientationDrag,
    OnCueOrientationEnd,
    OnUIPowerButtonDown,
    OnUIPowerButtonUp,
    OnUIPowerButtonCanceled,
    OnUIPowerIncrement
}
