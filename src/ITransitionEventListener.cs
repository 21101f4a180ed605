/// <summary>
/// Told of each step of a scene change by SceneTransitionEventDispatcher.
/// </summary>
public interface ITransitionEventListener
{
    void NotifySceneChangeEvent(SceneChangeEventType type, object transitionPayload);
}
