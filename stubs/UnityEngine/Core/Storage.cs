// Stand-in for UnityEngine.PlayerPrefs and Resources: prefs kept in memory, assets registered by the host part.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static void DeleteKey(string key)
        {
            ints.Remove(key);
        }

        public static void DeleteAll()
        {
            ints.Clear();
        }
    }

    public static class Resources
    {
        internal static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

        /// <summary>
        /// Every registered asset of the type whose path lies under the given folder.
        /// </summary>
        public static Object[] LoadAll(string path, System.Type systemTypeInstance)
        {
            string folder = path.TrimEnd('/');
            return assets.Where(a => (folder.Length == 0 || a.Key == folder || a.Key.StartsWith(folder + "/")) && systemTypeInstance.IsInstanceOfType(a.Value))
                .Select(a => a.Value).ToArray();
        }
    }
}
