using UnityEngine;

/// <summary>
/// The cue: each frame it stands behind the cue ball along Angle (0 is +z, 90 is +x), pulled back
/// the further the more Power, and turned to Angle.
/// </summary>
public class CueController : MonoBehaviour
{
    public float Angle;
    public float Power;

    [SerializeField]
    private float tipDistance = 0.04f;
    [SerializeField]
    private float maxPullBack = 0.25f;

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
        Quaternion rotation = Quaternion.Euler(0f, Angle, 0f);
        transform.rotation = rotation;
        transform.position = cueBall.position - rotation * Vector3.forward * (tipDistance + Power * maxPullBack);
    }
}
