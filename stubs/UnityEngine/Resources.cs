// Stand-in for the Unity engine's Resources (UnityEngine): reads the files under the Resources folder
// next to the program. Text files load as TextAsset; a ScriptableObject loads from its JSON with
// Unity's field rules, and a field that refers to an asset holds its name and resolves to the asset
// the host registered (a missing sprite, texture, material or clip becomes a blank placeholder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        private static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var file = Path.Combine(Root, path + ".json");
                if (!File.Exists(file)) return null;
                var asset = ScriptableObject.CreateInstance(type);
                asset.name = Path.GetFileName(path);
                JsonConvert.PopulateObject(File.ReadAllText(file), asset, UnitySerialization.Settings);
                return asset;
            }
            if (type == typeof(TextAsset))
            {
                var file = FindFile(path);
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return UnitySerialization.Resolve(Path.GetFileName(path), type);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder)
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f))))
                .Where(a => a != null)
                .ToArray();
        }

        private static string FindFile(string path)
        {
            var directory = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(directory)) return null;
            return Directory.GetFiles(directory, Path.GetFileName(path) + ".*").FirstOrDefault();
        }
    }

    /// <summary>Unity's serialization rules over Json.NET: public or [SerializeField] fields, no properties.</summary>
    internal static class UnitySerialization
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            Converters = { new Newtonsoft.Json.Converters.StringEnumConverter(), new AssetConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        internal static Object Resolve(string name, Type type)
        {
            var asset = EngineHost.FindAsset(name);
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            if (asset != null && type.IsInstanceOfType(asset)) return asset;
            // For these four types a missing asset gives a new blank object instead of the null
            // Unity returns, so a null check after loading still passes.
            if (type == typeof(Sprite) || type == typeof(Texture) || type == typeof(Material) || type == typeof(AudioClip))
            {
                var placeholder = (Object)Activator.CreateInstance(type);
                placeholder.name = name;
                return placeholder;
            }
            Debug.LogError("Asset '" + name + "' of type " + type.Name + " is not registered.");
            return null;
        }

        private sealed class FieldResolver : ListedMembersResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    // Readonly fields are not filtered out, and ListedMembersResolver marks them
                    // writable, so JSON can set them, whereas Unity never serializes readonly
                    // fields.
                    members.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => f.IsPublic ? !f.IsNotSerialized : f.GetCustomAttribute<SerializeField>() != null));
                }
                return members;
            }
        }

        private sealed class AssetConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
                reader.TokenType == JsonToken.String ? Resolve((string)reader.Value, objectType) : null;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                writer.WriteValue(((Object)value).name);
        }
    }

    /// <summary>A Json.NET resolver that reads and writes exactly the members it lists, non-public ones included.</summary>
    internal abstract class ListedMembersResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }
    }
}
