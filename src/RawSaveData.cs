using UnityEngine;

/// <summary>
/// Saved state of one world object: its type, id and world pose (rotation as euler angles, local
/// scale).
/// </summary>
public class RawSaveData
{
    public WorldObjectType resourceType;
    public int UniqueID = -1;
    public Vector3 position;
    public Vector3 rotation;
    public Vector3 scale = Vector3.one;
}
