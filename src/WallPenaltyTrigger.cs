using UnityEngine;

/// <summary>
/// Attached to trigger colliders covering the bar stools and its chairs ontop. 
/// </summary>
public class WallPenaltyTrigger : BasePenaltyTrigger {
    [SerializeField] GameObject highlightObject;

    /// <summary>
    /// Shows the highlight while penaltyActive. Does nothing when no highlight object is assigned.
    /// </summary>
    public override void UpdateHighlightVisual() {
        if (highlightObject != null)
            highlightObject.SetActive(penaltyActive);
    }
}
