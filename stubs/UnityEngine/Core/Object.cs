// Stand-in for UnityEngine.Object: names, instance ids, destruction, cloning, scene search and Unity's null rules.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        private static int nextId;
        private readonly int id = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        public HideFlags hideFlags { get; set; }

        public override string ToString()
        {
            // This uses the short type name, while Unity's ToString shows the full one, such as
            // UnityEngine.GameObject.
            return name + " (" + GetType().Name + ")";
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            World.Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            World.DestroyNow(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)World.Clone(original);
        }

        public static Object Instantiate(Object original)
        {
            return World.Clone(original);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)World.Find(typeof(T)).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return World.Find(typeof(T)).Cast<T>().ToArray();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // For a child object, this stub marks its root to be kept; Unity only warns and
                // keeps nothing.
                go.transform.root.gameObject.dontDestroy = true;
            }
        }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }
}
