/*
 * Base for camera effects that change a camera's position, rotation and field of view through ref
 * parameters; both event handlers here do nothing.
 */
using UnityEngine;

public abstract class BaseCameraFXHandler : GameEventListener
{

    public abstract void UpdateFX(Camera cam, ref Vector3 position, ref Quaternion rotation, ref float fov);

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {

    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
        
    }
}
