// Stand-in for UnityEngine.HingeJoint: a plain marker component (the joint itself is not simulated).
namespace UnityEngine
{
    public class HingeJoint : Component
    {
    }
}
