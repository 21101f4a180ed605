// Stand-in for the engine's player loop: the scene's objects, message calls by name, coroutines, destruction and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The open scene and the frame loop that calls the scripts in Unity's order.
    /// </summary>
    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static float fixedAccumulator;
        internal static int sceneIndex;

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static bool IsLive(GameObject go)
        {
            return go != null && !go.isAsset && go.activeInHierarchy;
        }

        internal static IEnumerable<T> ActiveComponents<T>()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (IsLive(go))
                {
                    foreach (T c in go.components.OfType<T>().ToArray())
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static IEnumerable<Object> Find(Type type)
        {
            var live = objects.Where(g => IsLive(g) && g.hideFlags == HideFlags.None).ToArray();
            return type == typeof(GameObject) ? live : live.SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; found == null && t != null && t != typeof(Behaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        internal static object Call(Behaviour b, string name, object arg, bool required = false)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null)
            {
                if (required)
                {
                    throw new MissingMethodException(b.GetType().Name, name);
                }
                return null;
            }
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void SendMessage(GameObject go, string method, object arg)
        {
            if (!IsLive(go))
            {
                return;
            }
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
            {
                if (b.awoken && !b.destroyed)
                {
                    Call(b, method, arg);
                }
            }
        }

        internal static void Awaken(Component c)
        {
            if (c is Behaviour b && IsLive(c.go) && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", null);
                if (b.enabled && !b.destroyed && IsLive(b.go))
                {
                    Call(b, "OnEnable", null);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (b.awoken && IsLive(b.go))
            {
                Call(b, enabled ? "OnEnable" : "OnDisable", null);
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.isAsset)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!active && c is Behaviour b && b.awoken && b.enabled)
                {
                    Call(b, "OnDisable", null);
                }
                else if (active && c is Behaviour a)
                {
                    if (a.awoken && a.enabled)
                    {
                        Call(a, "OnEnable", null);
                    }
                    else
                    {
                        Awaken(a);
                    }
                }
            }
            if (!active)
            {
                StopCoroutines(r => r.owner.go == go);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    ActivationChanged(child.gameObject, active);
                }
            }
        }

        /// <summary>
        /// Fills serialized fields left null, as Unity's deserialisation leaves them: empty strings, arrays, curves, events.
        /// </summary>
        internal static void FillSerializedDefaults(Component c)
        {
            if (!(c is MonoBehaviour))
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null)
                {
                    continue;
                }
                Type t = f.FieldType;
                if (t == typeof(string))
                {
                    f.SetValue(c, "");
                }
                else if (t.IsArray)
                {
                    f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                    && (t.IsSerializable || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                    && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(c, Activator.CreateInstance(t));
                }
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != typeof(World).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        yield return f;
                    }
                }
            }
        }

        // ---- frame loop ----

        internal static void RunFrame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            // Here realtimeSinceStartup advances only by the simulated frame time passed to
            // RunFrame, while Unity's follows the wall clock.
            Time.realtimeSinceStartup += dt;
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // Unity caps the time one frame feeds to fixed steps with Time.maximumDeltaTime, but
            // this loop has no cap, so a long frame runs every step it owes. Time.time also stays
            // at the frame's value during FixedUpdate here, while Unity reports the fixed-step
            // time there.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;
            CallAll("Update");
            RunCoroutines(false);
            CallAll("LateUpdate");
            RunCoroutines(true);
            ProcessDestroys();
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 4; pass++)
            {
                var pending = ActiveComponents<Behaviour>().Where(b => b.awoken && b.enabled && !b.started).ToArray();
                foreach (Behaviour b in pending)
                {
                    if (!b.destroyed && !b.started && IsLive(b.go))
                    {
                        b.started = true;
                        if (Call(b, "Start", null) is IEnumerator routine && b is MonoBehaviour mb)
                        {
                            mb.StartCoroutine(routine);
                        }
                    }
                }
            }
        }

        private static void CallAll(string message)
        {
            foreach (Behaviour b in ActiveComponents<Behaviour>())
            {
                if (b.started && b.enabled && !b.destroyed && IsLive(b.go))
                {
                    Call(b, message, null);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            Advance(c);
            if (!c.done)
            {
                coroutines.Add(c);
            }
            return c;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which).ToArray())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                bool moved;
                try
                {
                    moved = c.stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                object current = c.stack.Peek().Current;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other && other.done)
                {
                    continue;
                }
                c.waitFor = current;
                c.yieldFrame = Time.frameCount;
                c.resumeAt = current is WaitForSeconds w ? Time.time + w.seconds
                    : current is WaitForSecondsRealtime r ? Time.realtimeSinceStartup + r.seconds : 0f;
                return;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || !IsLive(c.owner.go))
                {
                    c.done = true;
                    continue;
                }
                object w = c.waitFor;
                bool ready = endOfFrame ? w is WaitForEndOfFrame
                    : !(w is WaitForEndOfFrame) && c.yieldFrame < Time.frameCount
                        && (w is WaitForSeconds ? Time.time >= c.resumeAt - 1e-5f
                            : w is WaitForSecondsRealtime ? Time.realtimeSinceStartup >= c.resumeAt - 1e-5f
                            : !(w is Coroutine other) || other.done);
                if (ready)
                {
                    Advance(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float t)
        {
            if (obj is GameObject || obj is Component)
            {
                pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
            else if (obj != null)
            {
                // Objects other than GameObjects and components are marked destroyed at once and
                // the delay t is ignored, while Unity's Destroy waits t seconds, or until the end
                // of the current Update loop, for any object.
                obj.destroyed = true;
            }
        }

        private static void ProcessDestroys()
        {
            foreach (var pair in pendingDestroy.ToArray())
            {
                if (Time.time >= pair.Value - 1e-5f)
                {
                    pendingDestroy.Remove(pair);
                    DestroyNow(pair.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            // A Transform passed on its own falls through every branch below and is left
            // untouched, while Unity refuses to destroy a Transform and logs an error.
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        DestroyNow(c);
                    }
                }
                go.transform.SetParent(null, false);
                go.transform.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b.awoken)
                {
                    if (b.enabled && IsLive(b.go))
                    {
                        Call(b, "OnDisable", null);
                    }
                    Call(b, "OnDestroy", null);
                }
                StopCoroutines(r => r.owner == c);
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else if (!(obj is Component))
            {
                obj.destroyed = true;
            }
        }

        internal static void Clear(bool keepDontDestroy)
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !(keepDontDestroy && (g.dontDestroy || g.isAsset))).ToArray())
            {
                DestroyNow(go);
            }
            pendingDestroy.RemoveAll(p => p.Key == null);
            if (!keepDontDestroy)
            {
                objects.Clear();
                coroutines.Clear();
                pendingDestroy.Clear();
                fixedAccumulator = 0f;
            }
        }

        // ---- cloning ----

        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                throw new ArgumentException("Only GameObjects and components can be instantiated here.");
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneObject(source, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            copy.transform.localPos = source.transform.position;
            copy.transform.localRot = source.transform.rotation;
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Value is GameObject g)
                {
                    objects.Add(g);
                }
            }
            if (copy.activeSelf)
            {
                copy.activeSelfField = false;
                copy.SetActive(true);
            }
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform)
            {
                tag = source.tag,
                layer = source.layer,
                activeSelfField = source.activeSelfField,
                hideFlags = source.hideFlags
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.go = copy;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform.parentT = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(World).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (!engineType && (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))))
                    {
                        continue;
                    }
                    if (engineType && (f.Name == "parentT" || f.Name == "children"))
                    {
                        continue;
                    }
                    // Only Objects and arrays of Objects are remapped. Lists, arrays of other
                    // element types and nested serializable class instances are passed by
                    // reference, so the clone shares them with the original, whereas Unity's
                    // Instantiate gives the clone its own copies of serialized data.
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped))
            {
                return mapped;
            }
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }
    }
}
