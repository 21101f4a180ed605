/// <summary>
/// The steps of a scene change, in the order they are sent.
/// </summary>
public enum SceneChangeEventType
{
    BeforeFadeOut,
    AfterSceneLoad,
    AfterSaveDataRestored,
    AfterFadeIn
}
