// Stand-in for UnityEngine.LayerMask: a layer bit mask; layer names come from ProjectSettings/TagManager.asset.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A bit mask of layers; converts to and from int.</summary>
    [Serializable]
    public struct LayerMask
    {
        private static string[] names;

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        /// <summary>Layer names by index: the `- Name` items after `layers:` (a bare `-` is an unnamed layer). Read once.</summary>
        private static string[] Names
        {
            get
            {
                string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset");
                return names ??= (File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                    .Select(line => line.Trim())
                    .SkipWhile(line => line != "layers:").Skip(1)
                    .TakeWhile(line => line.StartsWith("-"))
                    .Select(line => line.Substring(1).Trim()).ToArray();
            }
        }

        /// <summary>Index of the named layer, or -1.</summary>
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);
    }
}
