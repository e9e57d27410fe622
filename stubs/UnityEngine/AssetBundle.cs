// Stand-in for the game engine (UnityEngine): AssetBundle. A bundle file here is a zip archive whose entries are assets in
// the Resources format (see Resources.cs): "<name>.json". Assets are read when asked for and kept until Unload.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly string file;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        AssetBundle(string file) { this.file = file; }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            return new AssetBundle(path) { name = Path.GetFileNameWithoutExtension(path) };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return this.Load(name, typeof(T)) as T;
        }

        public Object[] LoadAllAssets(Type type)
        {
            List<Object> result = new List<Object>();
            using (ZipArchive zip = ZipFile.OpenRead(this.file))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    if (!entry.Name.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) continue;
                    Object asset = this.Load(Path.GetFileNameWithoutExtension(entry.Name), type);
                    if (asset != null && type.IsInstanceOfType(asset)) result.Add(asset);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// After Unload this stub can still load assets from the same file, while Unity's bundle
        /// can no longer be used once it has been unloaded.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object asset in this.loaded.Values) Object.DestroyImmediate(asset);
            this.loaded.Clear();
        }

        Object Load(string name, Type type)
        {
            if (this.loaded.TryGetValue(name, out Object asset)) return asset;
            using (ZipArchive zip = ZipFile.OpenRead(this.file))
            {
                ZipArchiveEntry entry = zip.GetEntry(name + ".json");
                if (entry == null) return null;
                using (StreamReader reader = new StreamReader(entry.Open()))
                {
                    asset = Resources.FromDocument(JsonNode.Parse(reader.ReadToEnd()).AsObject(), "bundle:" + this.file + "/" + name, name, type);
                }
            }
            this.loaded[name] = asset;
            return asset;
        }
    }
}
