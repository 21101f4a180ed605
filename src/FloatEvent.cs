using System;
using UnityEngine.Events;

/// <summary>
/// A UnityEvent with one float argument, set up in the inspector.
/// </summary>
[Serializable]
public class FloatEvent : UnityEvent<float>
{
}
