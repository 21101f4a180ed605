/*
 * Spins the object around its local up axis, rotationSpeed degrees per second.
 */
using UnityEngine;

public class VFX_Rotate : MonoBehaviour
{
    public float rotationSpeed;

    void Start()
    {
    }

    void Update()
    {
        transform.Rotate(Vector3.up * Time.deltaTime * rotationSpeed);
    }
}
