// Stands in for UnityEngine.AssetBundle, Hash128 and Caching: a downloaded bundle is kept under persistentDataPath by name and hash, with no assets inside.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        /// <summary>
        /// Only marks the bundle destroyed; it holds no assets, so unloadAllLoadedObjects has
        /// nothing to act on, while in Unity true also destroys the objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public struct Hash128
    {
        ulong high, low;

        public bool isValid { get { return high != 0 || low != 0; } }

        public static Hash128 Parse(string hashString)
        {
            string hex = (hashString ?? "").Trim().PadLeft(32, '0');
            if (hex.Length > 32) hex = hex.Substring(hex.Length - 32);
            try { return new Hash128 { high = Convert.ToUInt64(hex.Substring(0, 16), 16), low = Convert.ToUInt64(hex.Substring(16), 16) }; }
            catch (FormatException) { return new Hash128(); }
        }

        public override string ToString() { return high.ToString("x16") + low.ToString("x16"); }
    }

    public static class Caching
    {
        static string Folder(string name, Hash128 hash) { return Path.Combine(Application.persistentDataPath, "UnityCache", name, hash.ToString()); }

        internal static string NameOf(string url)
        {
            string path = url.Split('?')[0].TrimEnd('/');
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        public static bool IsVersionCached(string url, Hash128 hash) { return File.Exists(Path.Combine(Folder(NameOf(url), hash), "__data")); }

        internal static void Store(string name, Hash128 hash, byte[] data)
        {
            string folder = Folder(name, hash);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "__data"), data);
        }

        internal static byte[] Load(string name, Hash128 hash) { return File.ReadAllBytes(Path.Combine(Folder(name, hash), "__data")); }
    }
}
