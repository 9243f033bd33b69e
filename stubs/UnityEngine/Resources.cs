// Stands in for the Unity engine: Resources, TextAsset and AssetBundle.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset()
            : this(new byte[0])
        {
        }

        public TextAsset(string text)
            : this(Encoding.UTF8.GetBytes(text ?? ""))
        {
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes ?? new byte[0];
        }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

        public string text { get { return DecodeText(m_Bytes); } }

        // UTF-8, with a byte-order mark skipped as Unity does.
        internal static string DecodeText(byte[] data)
        {
            if (data == null)
                return null;
            int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, skip, data.Length - skip);
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        // A registered prefab gives an asset copy of it; a file <ResourcesFolder>/<path>.* gives a TextAsset.
        public static Object Load(string path)
        {
            GameObject prefab = EngineHost.FindPrefab(path);
            if (prefab != null)
                return Object.CloneAsset(prefab, new System.Collections.Generic.Dictionary<Object, Object>(System.Collections.Generic.ReferenceEqualityComparer.Instance));
            string full = Path.Combine(EngineHost.ResourcesFolder, path);
            string dir = Path.GetDirectoryName(full);
            string file = Path.GetFileName(full);
            if (!Directory.Exists(dir))
                return null;
            foreach (string candidate in Directory.GetFiles(dir, file + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(candidate) != file)
                    continue;
                TextAsset asset = new TextAsset(File.ReadAllBytes(candidate));
                asset.name = file;
                return asset;
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    // An asset bundle over a file's bytes: its main asset (and any asset asked for by name) is a TextAsset of them,
    // or a copy of the prefab the host registered under the bundle's path, as the code loads it.
    public class AssetBundle : Object
    {
        readonly byte[] m_Bytes;
        readonly string m_Path;

        internal AssetBundle(byte[] bytes, string name, string path)
        {
            m_Bytes = bytes;
            this.name = name;
            m_Path = path;
        }

        public Object mainAsset
        {
            get
            {
                // A bundle of a prefab (UI parts): the host registers the prefab under the bundle's
                // path as the code loads it, e.g. "<BundlePath>/QuickMenu.unity3d".
                GameObject prefab = EngineHost.FindPrefab(m_Path);
                if (prefab != null)
                    return CloneAsset(prefab, new System.Collections.Generic.Dictionary<Object, Object>(System.Collections.Generic.ReferenceEqualityComparer.Instance));
                TextAsset asset = new TextAsset(m_Bytes);
                asset.name = name;
                return asset;
            }
        }

        public Object Load(string name)
        {
            TextAsset asset = new TextAsset(m_Bytes);
            asset.name = name;
            return asset;
        }

        public Object LoadAsset(string name)
        {
            return Load(name);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Destroyed = true;
        }
    }
}
