using UnityEngine;

/// <summary>
/// Declares no fields or logic.
/// </summary>
public class PuzzleDesignerGameObjectHandle : MonoBehaviour
{
    
}
