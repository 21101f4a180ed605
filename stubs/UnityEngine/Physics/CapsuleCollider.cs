// Stand-in for UnityEngine.CapsuleCollider: a capsule along a local axis (direction 0 x, 1 y, 2 z).
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        /// <summary>The height scales with the axis scale, the radius with the larger of the other two.</summary>
        internal override void GetWorldShape(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            float sx = Math.Abs(s.x), sy = Math.Abs(s.y), sz = Math.Abs(s.z);
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float axisScale = direction == 0 ? sx : direction == 2 ? sz : sy;
            float radiusScale = direction == 0 ? Math.Max(sy, sz) : direction == 2 ? Math.Max(sx, sy) : Math.Max(sx, sz);
            r = radius * radiusScale;
            Vector3 half = transform.rotation * axis * Math.Max(0f, height * axisScale * 0.5f - r);
            Vector3 c = transform.position;
            a = c - half;
            b = c + half;
        }
    }
}
