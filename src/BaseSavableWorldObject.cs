using UnityEngine;

/// <summary>
/// A world object the Serializer saves and restores: its type, scene id and pose.
/// </summary>
public class BaseSavableWorldObject : GameEventListener
{
    /// <summary>
    /// Scene-wide id; -1 when unset.
    /// </summary>
    public int UniqueID = -1;
    public WorldObjectType resourceType;

    public RawSaveData StoreData()
    {
        Transform t = transform;
        RawSaveData data = new RawSaveData();
        data.resourceType = resourceType;
        data.UniqueID = UniqueID;
        data.position = t.position;
        data.rotation = t.eulerAngles;
        data.scale = t.localScale;
        return data;
    }

    public void RestoreData(RawSaveData data)
    {
        Transform t = transform;
        UniqueID = data.UniqueID;
        t.position = data.position;
        t.rotation = Quaternion.Euler(data.rotation);
        t.localScale = data.scale;
    }

    /// <summary>
    /// Run by the Serializer once every loaded object is restored.
    /// </summary>
    public virtual void Initialize()
    {
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
    }
}
