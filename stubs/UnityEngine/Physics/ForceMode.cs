// Stand-in for UnityEngine.ForceMode: how Rigidbody.AddForce/AddTorque turn a vector into a velocity change.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        VelocityChange = 2
    }
}
