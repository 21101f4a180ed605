// Stand-in for UnityEngine.Collision: what OnCollisionEnter/Stay/Exit receive, describing the other side.
namespace UnityEngine
{
    public class Collision
    {
        internal Collision(Collider other, Rigidbody otherBody, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            collider = other;
            rigidbody = otherBody;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }

        /// <summary>The other body's object, or the other collider's when it has no body (as Unity).</summary>
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;

        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;

        /// <summary>This body's velocity minus the other's.</summary>
        public Vector3 relativeVelocity { get; }

        /// <summary>One contact while touching; none on exit.</summary>
        public ContactPoint[] contacts { get; }
    }
}
