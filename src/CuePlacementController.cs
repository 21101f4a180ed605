using UnityEngine;

/// <summary>
/// The direction marker at the cue ball, turned to Angle about Y.
/// </summary>
public class CuePlacementController : MonoBehaviour
{
    public float Angle;

    private void LateUpdate()
    {
        GameObject cueBall = GameObject.FindGameObjectWithTag("CueBall");
        if (cueBall == null)
        {
            return;
        }
        transform.position = cueBall.transform.position;
        transform.rotation = Quaternion.Euler(0f, Angle, 0f);
    }
}
