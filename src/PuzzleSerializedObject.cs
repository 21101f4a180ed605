using UnityEngine;

/// <summary>
/// A puzzle: its number of rounds and the stars earned in it. Its name names its XML file.
/// </summary>
public class PuzzleSerializedObject : ScriptableObject
{
    public int Rounds = 1;

    public bool StarSilver1;
    public bool StarSilver2;
    public bool StarGold;
}
