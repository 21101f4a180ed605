/// <summary>
/// Kind of a savable world object: scene objects are matched by UniqueID, the others are spawned
/// from the prefab of that type.
/// </summary>
public enum WorldObjectType
{
    eWorldObject,
    DynamicObject_TeleportRed,
    DynamicObject_TeleportGreen,
    DynamicObject_TeleportBlue
}
