/*
 * Free-fly keyboard camera: WASD moves along the ground plane, Space and Z move vertically, the
 * arrow keys turn yaw and pitch, and holding V halves every speed. On start it raises the shadow
 * resolution of every light found.
 */
using UnityEngine;

public class PuzzleDesignerKeyVisCam : MonoBehaviour
{
    private float horizontalSpeed = 0.75f;
    private float verticalSpeed = 0.35f;
    private float rotationSpeed = 45;

    void Start()
    {
        Light[] lights = FindObjectsOfType<Light>();
        foreach (var light in lights)
        {
            light.shadowResolution = UnityEngine.Rendering.LightShadowResolution.VeryHigh;
        }
    }

    void Update()
    {
        Vector3 forward = transform.forward;
        // Dropping the y component keeps W and S level with the ground; looking straight down
        // makes the result zero, which Normalize leaves at zero, so W and S then do nothing.
        forward.y = 0;
        forward.Normalize();
        Vector3 right = transform.right;
        right.y = 0;
        right.Normalize();
        // Normalized, so Space and Z move at full speed at any tilt short of straight down.
        Vector3 vertical = Vector3.Project(transform.up, Vector3.up);
        vertical.Normalize();

        var speedPer = 1f;
        if (Input.GetKey(KeyCode.V))
        {

            speedPer = 0.5f;
        }

        // At 60 fps deltaTime is about 0.0167, so W moves 0.75 units per second (about 0.0125 per
        // frame), Space moves 0.35, and the arrows turn 45 degrees per second; holding V halves
        // each.
        var finalDt = Time.deltaTime * speedPer;

        if (Input.GetKey(KeyCode.W))
        {
            transform.position += (forward * (finalDt * horizontalSpeed));

        }

        if (Input.GetKey(KeyCode.S))
        {
            transform.position -= (forward * (finalDt * horizontalSpeed));
        }

        if (Input.GetKey(KeyCode.D))
        {
            transform.position += (right * (finalDt * horizontalSpeed));
        }

        if (Input.GetKey(KeyCode.A))
        {
            transform.position -= (right * (finalDt * horizontalSpeed));
        }

        if (Input.GetKey(KeyCode.Space))
        {
            transform.position += (vertical * (finalDt * verticalSpeed));
        }

        if (Input.GetKey(KeyCode.Z))
        {
            transform.position -= (vertical * (finalDt * verticalSpeed));
        }

        if (Input.GetKey(KeyCode.RightArrow))
        {
            transform.eulerAngles += new Vector3(0, (finalDt * rotationSpeed), 0);

        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            transform.eulerAngles -= new Vector3(0, (finalDt * rotationSpeed), 0);
        }

        if (Input.GetKey(KeyCode.UpArrow))
        {
            transform.eulerAngles += new Vector3((finalDt * rotationSpeed), 0, 0);
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            transform.eulerAngles -= new Vector3((finalDt * rotationSpeed), 0, 0);
        }

    }

}
