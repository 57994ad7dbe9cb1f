// Stand-in for the Unity engine: Resources (text files and .wav clips from the output folder, placeholders for the rest: a prefab is
// a blank placeholder object, see Placeholders; a data asset's serialized fields come from <path>.json when there is
// one, with the assets it refers to named by their paths), TextAsset, AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static readonly string[] Extensions = { ".json", ".txt", ".bytes" };
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        private static Dictionary<string, Type> _scriptableTypes;

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            if (_loaded.TryGetValue(key, out Object cached) && cached)
            {
                return cached;
            }
            Object asset = LoadAsset(path, systemTypeInstance);
            if ((object)asset != null)
            {
                _loaded[key] = asset;
            }
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // Only the cache entries are dropped and the object is left as it is, so a later Load
            // builds a new one, while Unity frees the asset's data from memory.
            foreach (string key in _loaded.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
            {
                _loaded.Remove(key);
            }
        }

        internal static void Reset()
        {
            _loaded.Clear();
        }

        private static Object LoadAsset(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Type scriptable = type == typeof(Object) ? ScriptableType(name) : null;
            if ((object)scriptable == null && type.IsAssignableFrom(typeof(TextAsset)))
            {
                string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                string file = Extensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
                if (file != null)
                {
                    return new TextAsset(File.ReadAllBytes(file)) { name = name };
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }
            string wav = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
            if ((object)scriptable == null && type.IsAssignableFrom(typeof(AudioClip)) && File.Exists(wav))
            {
                return Clip(File.ReadAllBytes(wav), name);
            }
            // An untyped load with no matching text or .wav file becomes a GameObject, or the
            // ScriptableObject type that the last part of the path names, whereas Unity returns
            // whatever asset is stored at the path.
            if (type == typeof(Object))
            {
                type = scriptable ?? typeof(GameObject);
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }
            // Any path gives a placeholder here, even one with no asset behind it, where Unity
            // would return null.
            if (type == typeof(GameObject))
            {
                return new GameObject(name, false) { _placeholder = true };
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return new GameObject(name, false) { _placeholder = true }.AddComponent(type);
            }
            Object placeholder = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)EngineLoop.Construct(type);
            if ((object)placeholder != null)
            {
                placeholder.name = name;
            }
            string data = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (placeholder is ScriptableObject && File.Exists(data))
            {
                JsonConvert.PopulateObject(File.ReadAllText(data), placeholder,
                    new JsonSerializerSettings { ContractResolver = new SerializedFields(), Converters = { new AssetReference() } });
            }
            return placeholder;
        }

        /// <summary>A PCM .wav file's clip: its channels, rate and the frames of its data chunk.</summary>
        private static AudioClip Clip(byte[] wav, string name)
        {
            int channels = BitConverter.ToInt16(wav, 22);
            int i = 12;
            while (Encoding.ASCII.GetString(wav, i, 4) != "data")
            {
                i += 8 + BitConverter.ToInt32(wav, i + 4);
            }
            int frames = BitConverter.ToInt32(wav, i + 4) / (channels * BitConverter.ToInt16(wav, 34) / 8);
            return AudioClip.Create(name, frames, channels, BitConverter.ToInt32(wav, 24), false);
        }

        /// <summary>An asset's reference to another (a sprite...): its Resources path.</summary>
        private sealed class AssetReference : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return reader.Value is string path ? Load(path, objectType) : null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>What Unity serializes of an asset: its public and [SerializeField] fields.</summary>
        private sealed class SerializedFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), false)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Writable = true;
                return property;
            }
        }

        /// <summary>A load without a type of a data object: the ScriptableObject type that the path's last part names.</summary>
        private static Type ScriptableType(string name)
        {
            if (_scriptableTypes == null)
            {
                _scriptableTypes = new Dictionary<string, Type>();
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly != typeof(Object).Assembly && assembly.GetReferencedAssemblies().All(a => a.Name != "Stubs"))
                    {
                        continue;
                    }
                    foreach (Type t in assembly.GetTypes())
                    {
                        if (typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                        {
                            _scriptableTypes.TryAdd(t.Name, t);
                        }
                    }
                }
            }
            return _scriptableTypes.TryGetValue(name, out Type found) ? found : null;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes => _bytes;

        public string text => new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF');

        public override string ToString() => text;
    }

    /// <summary>No bundles can be read here: loading one fails.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return null;
        }

        public Object LoadAsset(string name)
        {
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
