// Stand-in for UnityEngine.RaycastHit: the result of Physics.SphereCast/SphereCastAll.
namespace UnityEngine
{
    public struct RaycastHit
    {
        /// <summary>The surface point of the hit collider (zero for an overlap at the cast origin).</summary>
        public Vector3 point { get; set; }

        /// <summary>From the surface point towards the sphere centre at contact.</summary>
        public Vector3 normal { get; set; }

        /// <summary>How far the sphere travelled before touching.</summary>
        public float distance { get; set; }

        public Collider collider { get; internal set; }

        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;

        /// <summary>The body's transform, else the collider's (as Unity).</summary>
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                return body != null ? body.transform : collider != null ? collider.transform : null;
            }
        }
    }
}
