using UnityEngine;

/// <summary>
/// The direction marker at the cue ball, turned to Angle about Y.
/// </summary>
public class CuePlacementController : MonoBehaviour
{
    public float Angle;

    private Transform cueBall;

    private void LateUpdate()
    {
        if (cueBall == null)
        {
            GameObject ball = GameObject.FindGameObjectWithTag("CueBall");
            if (ball == null)
            {
                return;
            }
            cueBall = ball.transform;
        }
        transform.position = cueBall.position;
        transform.rotation = Quaternion.Euler(0f, Angle, 0f);
    }
}
