// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: parts of a GameObject, enabled state and coroutines.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// A part of a GameObject. The lifecycle flags are kept here so that cloning never copies them.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public override string name
        {
            get { return go != null ? go.name : ""; }
            set { go.name = value; }
        }

        public bool CompareTag(string t)
        {
            return go.CompareTag(t);
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return go.GetComponentInParent<T>();
        }
    }

    /// <summary>
    /// A component that can be switched on and off; switching sends OnEnable / OnDisable while its object is active.
    /// </summary>
    public class Behaviour : Component
    {
        private bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField != value)
                {
                    enabledField = value;
                    World.EnabledChanged(this, value);
                }
            }
        }
    }

    /// <summary>
    /// Base of every script; its messages are found by name and called by the World's frame loop.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return World.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return World.StartCoroutine(this, (IEnumerator)World.Call(this, methodName, null, true), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            World.StopCoroutines(c => c.owner == this && c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            World.StopCoroutines(c => c.owner == this);
        }
    }
}
