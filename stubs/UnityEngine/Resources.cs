// Stand-in for Unity's Resources: loads src/Resources/ (copied beside the program) by path without
// extension — text as TextAsset, images as Sprite, sounds as AudioClip — and prefabs the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Makes a prefab built by the host loadable, as a prefab under a Resources folder is.</summary>
        public static void Register(string path, Object asset) { loaded[path] = asset; }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object asset)) return asset;
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".txt": case ".json": case ".bytes": asset = new TextAsset(File.ReadAllText(file)); break;
                case ".png": case ".jpg": asset = new Sprite(); break;
                case ".wav": case ".ogg": case ".mp3": asset = new AudioClip(); break;
                default: return null;
            }
            asset.name = Path.GetFileName(path);
            loaded[path] = asset;
            return asset;
        }
    }
}
