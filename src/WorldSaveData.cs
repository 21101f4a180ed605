/// <summary>
/// The saved puzzle: one entry per savable world object.
/// </summary>
public class WorldSaveData
{
    public RawSaveData[] worldObjects;
}
