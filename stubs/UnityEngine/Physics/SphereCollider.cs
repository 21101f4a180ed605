// Stand-in for UnityEngine.SphereCollider: a sphere around its object's position.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        /// <summary>The radius scales with the largest absolute lossyScale component.</summary>
        internal override void GetWorldShape(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            a = b = transform.position;
            r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }
    }
}
