/*
 * Destroys anything colliding with this object after delay seconds.
 */
using UnityEngine;

public class Remove : MonoBehaviour
{
    public float delay = 1f;

    private void OnCollisionEnter(Collision collision)
    {
        Destroy(collision.gameObject, delay);
    }
}
