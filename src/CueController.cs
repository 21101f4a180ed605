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

    private void LateUpdate()
    {
        GameObject cueBall = GameObject.FindGameObjectWithTag("CueBall");
        if (cueBall == null)
        {
            return;
        }
        Quaternion rotation = Quaternion.Euler(0f, Angle, 0f);
        transform.rotation = rotation;
        transform.position = cueBall.transform.position - rotation * Vector3.forward * (tipDistance + Power * maxPullBack);
    }
}
