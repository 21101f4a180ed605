using UnityEngine;

/// <summary>
/// Drives the main camera: a top-down view over the table (straight down or tilted in
/// perspective) or a focus view on one of the puzzle's world objects. Each LateUpdate the base
/// pose and field of view pass through every BaseCameraFXHandler before they reach the camera.
/// </summary>
public class CameraFocusController : MonoBehaviour
{
    /// <summary>
    /// Inversed looks at the object from the side away from the cue ball.
    /// </summary>
    public enum CameraYawType
    {
        Inversed
    }

    [SerializeField] private Vector3 tableCenter = new Vector3(0f, 0.8f, 0f);
    [SerializeField] private float topDownHeight = 2.5f;
    [SerializeField] private float perspectiveTilt = 30f;
    [SerializeField] private float focusDistance = 0.8f;
    [SerializeField] private float focusPitch = 35f;
    [SerializeField] private float tweenDuration = 0.5f;

    public bool IsTopdownPerp { get; private set; }

    private int focusIndex = -1;
    private CameraYawType focusYaw;
    private float baseFov;
    // The pose reached so far, the tween's start and its goal; blend runs from 0 to 1.
    private Vector3 basePosition;
    private Vector3 fromPosition;
    private Vector3 toPosition;
    private Quaternion baseRotation;
    private Quaternion fromRotation;
    private Quaternion toRotation;
    private float blend = 1f;

    private void Start()
    {
        baseFov = Camera.main.fieldOfView;
        ResetTopDown(IsTopdownPerp, false);
    }

    /// <summary>
    /// Goes to the top-down view, tilted when perspective.
    /// </summary>
    public void ResetTopDown(bool perspective, bool animate)
    {
        IsTopdownPerp = perspective;
        focusIndex = -1;
        MoveTo(tableCenter, perspective ? 90f - perspectiveTilt : 90f, 0f, topDownHeight, animate);
    }

    /// <summary>
    /// Focuses the next world object (ordered by UniqueID, then name); instant skips the tween.
    /// </summary>
    public void FocusNextObject(bool instant, CameraYawType yawType)
    {
        focusYaw = yawType;
        Focus(focusIndex + 1, instant);
    }

    public void FocusPreviousObject()
    {
        Focus(focusIndex - 1, false);
    }

    private void Focus(int index, bool instant)
    {
        BaseSavableWorldObject[] objects = FindObjectsOfType<BaseSavableWorldObject>();
        if (objects.Length == 0)
        {
            return;
        }
        System.Array.Sort(objects, (a, b) =>
        {
            return a.UniqueID != b.UniqueID ? a.UniqueID.CompareTo(b.UniqueID) : string.CompareOrdinal(a.name, b.name);
        });
        focusIndex = (index % objects.Length + objects.Length) % objects.Length;
        Vector3 target = objects[focusIndex].transform.position;
        // Looks along the cue ball to object direction, or against it when inversed.
        GameObject cueBall = GameObject.FindGameObjectWithTag("CueBall");
        Vector3 dir = target - (cueBall != null ? cueBall.transform.position : tableCenter);
        float yaw = dir.x * dir.x + dir.z * dir.z > 1e-8f ? Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg : 0f;
        if (focusYaw == CameraYawType.Inversed)
        {
            yaw += 180f;
        }
        MoveTo(target, focusPitch, yaw, focusDistance, !instant);
    }

    private void MoveTo(Vector3 pivot, float pitch, float yaw, float distance, bool animate)
    {
        fromPosition = basePosition;
        fromRotation = baseRotation;
        toRotation = Quaternion.Euler(pitch, yaw, 0f);
        toPosition = pivot - toRotation * Vector3.forward * distance;
        blend = animate && tweenDuration > 0f ? 0f : 1f;
    }

    private void LateUpdate()
    {
        blend = Mathf.MoveTowards(blend, 1f, Time.unscaledDeltaTime / Mathf.Max(tweenDuration, 1e-4f));
        float t = Mathf.SmoothStep(0f, 1f, blend);
        basePosition = Vector3.Lerp(fromPosition, toPosition, t);
        baseRotation = Quaternion.Slerp(fromRotation, toRotation, t);

        Vector3 position = basePosition;
        Quaternion rotation = baseRotation;
        float fov = baseFov;
        Camera cam = Camera.main;
        // The handlers read the camera's axes, so it faces the base rotation first.
        cam.transform.rotation = rotation;
        foreach (BaseCameraFXHandler handler in FindObjectsOfType<BaseCameraFXHandler>())
        {
            handler.UpdateFX(cam, ref position, ref rotation, ref fov);
        }
        cam.transform.position = position;
        cam.transform.rotation = rotation;
        cam.fieldOfView = fov;
    }
}
