// Stand-in for Unity's UnityEngine.Resources, ScriptableObject and TextAsset: assets are files under Resources/ beside the running program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        // The file at that path, whatever its extension (Unity's paths drop it).
        static string FileFor(string path)
        {
            string full = Path.Combine(Root, path), dir = Path.GetDirectoryName(full);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault() : null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        // A TextAsset holds the file's text; a ScriptableObject is filled from the file's JSON; other assets (art, sound) are not here.
        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((path, type), out var asset) && asset) return asset;
            string file = FileFor(path);
            if (file == null) return null;
            if (type == typeof(TextAsset)) asset = new TextAsset(File.ReadAllText(file));
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                asset = so;
            }
            else return null;
            asset.name = Path.GetFileName(path);
            return loaded[(path, type)] = asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in loaded.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToArray()) loaded.Remove(key);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }
}
