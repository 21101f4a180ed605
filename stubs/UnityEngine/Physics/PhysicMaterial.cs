// Stand-in for UnityEngine.PhysicMaterial: the surface settings of a collider; only bounciness is used.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float bounciness { get; set; }
    }
}
