// Stand-in for UnityEngine.ContactPoint: one contact of a Collision.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point)
        {
            this.point = point;
        }

        public Vector3 point { get; }
    }
}
