// Host part of the engine stand-in (not Unity API): runs frames, sets scene data and input, registers assets, loads scenes.
using System;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the Unity editor and player do around the scripts: the example and the tests drive the game through it.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>
        /// Destroys every object and resets the clocks, input, stored prefs, registered assets, ads and the scene index.
        /// </summary>
        public static void Reset()
        {
            World.Clear(false);
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Resources.assets.Clear();
            Advertisements.Advertisement.Reset();
            World.sceneIndex = 0;
        }

        /// <summary>
        /// Runs frames in Unity's order: Start, FixedUpdate and physics, Update, coroutines, LateUpdate, end of frame.
        /// </summary>
        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                World.RunFrame(deltaTime);
            }
        }

        public static void RunSeconds(float seconds, float deltaTime = 1f / 60f)
        {
            RunFrames(Mathf.CeilToInt(seconds / deltaTime - 1e-4f), deltaTime);
        }

        /// <summary>
        /// Sets a field (or property) by name, searching base types, as a scene file sets serialized data.
        /// </summary>
        public static void SetField(object target, string field, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, flags);
                PropertyInfo p = f == null ? t.GetProperty(field, flags) : null;
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
                if (p != null && p.GetSetMethod(true) != null)
                {
                    p.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static void SetMousePosition(Vector3 position)
        {
            Input.mousePosition = position;
        }

        /// <summary>
        /// Holds or releases a mouse button; the press or release shows on the next frame.
        /// </summary>
        public static void SetMouseButton(int button, bool held)
        {
            Input.mouseHeld[button] = held;
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                Input.keys.Add(key);
            }
            else
            {
                Input.keys.Remove(key);
            }
        }

        /// <summary>
        /// Registers an asset under a Resources path. A GameObject built inactive becomes a prefab: no messages, not found
        /// by Find, and its clones come out active.
        /// </summary>
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                MarkAsset(go);
                go.activeSelfField = true;
            }
            Resources.assets.Add(new System.Collections.Generic.KeyValuePair<string, Object>(path, asset));
        }

        private static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            foreach (Transform child in go.transform.children)
            {
                MarkAsset(child.gameObject);
            }
        }

        /// <summary>
        /// Unloads the open scene (objects marked DontDestroyOnLoad stay) and makes the given build index the active scene.
        /// </summary>
        public static void LoadScene(int buildIndex)
        {
            World.Clear(true);
            World.sceneIndex = buildIndex;
        }
    }
}
