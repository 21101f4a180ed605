// Stand-in for UnityEngine.ContactPoint: one contact of a Collision.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
        }

        public Vector3 point { get; }

        /// <summary>Points from the other collider towards this one.</summary>
        public Vector3 normal { get; }

        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
    }
}
