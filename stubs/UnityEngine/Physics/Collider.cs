// Stand-in for UnityEngine.Collider: base of the shapes Physics tests for contacts and sphere casts.
namespace UnityEngine
{
    /// <summary>Every shape is the set of points within a radius of a world-space segment.</summary>
    public abstract class Collider : Component
    {
        private PhysicMaterial instance;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>This collider's own copy of sharedMaterial (a default one when none is set), made on first read.</summary>
        public PhysicMaterial material
        {
            get
            {
                if (instance == null || sharedMaterial != instance)
                {
                    PhysicMaterial source = sharedMaterial;
                    instance = new PhysicMaterial();
                    instance.name = (source != null ? source.name : "Default") + " (Instance)";
                    instance.bounciness = source != null ? source.bounciness : 0f;
                    sharedMaterial = instance;
                }
                return instance;
            }
        }

        /// <summary>The world-space segment a..b and the radius around it.</summary>
        internal abstract void GetWorldShape(out Vector3 a, out Vector3 b, out float radius);
    }
}
