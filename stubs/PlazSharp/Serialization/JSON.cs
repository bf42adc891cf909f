// Stand-in for PlazSharp's JSON facade (PlazSharp.Serialization.JSON): hands on to Newtonsoft.Json.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PlazSharp.Serialization
{
    /// <summary>
    /// JSON text and streams through Json.NET. Type names are written where the declared type is
    /// not the actual one (TypeNameHandling.Auto), so lists of derived objects come back as
    /// they went in. Read-only properties, as a property grid sees them (marked [ReadOnly(true)]
    /// or without a public setter, e.g. a computed copy), are left out unless they also carry
    /// [SerializeIgnoreReadOnly]. Streams are left open.
    /// </summary>
    public static class JSON
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ContractResolver = new PlazContractResolver()
        };

        public static string Serialize(object value, bool indented)
        {
            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None, Settings);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static void SerializeToStream(object value, Stream stream, bool indented)
        {
            var serializer = JsonSerializer.Create(Settings);
            serializer.Formatting = indented ? Formatting.Indented : Formatting.None;
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
            {
                serializer.Serialize(writer, value);
            }
        }

        public static T DeserializeStream<T>(Stream stream)
        {
            return (T)DeserializeStream(stream, typeof(T));
        }

        public static object DeserializeStream(Stream stream, Type type)
        {
            var serializer = JsonSerializer.Create(Settings);
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            using (var json = new JsonTextReader(reader))
            {
                return serializer.Deserialize(json, type);
            }
        }

        /// <summary>
        /// Leaves out read-only properties ([ReadOnly(true)] or not writable) that lack
        /// [SerializeIgnoreReadOnly], and writes types carrying the game's JsonNoToString marker
        /// (matched by name, as the game adds it through TypeDescriptor) as objects with their
        /// members instead of a converter string.
        /// </summary>
        private sealed class PlazContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                // A property with a non-public setter (e.g. InputMap.Events) is still written and read back.
                var info = member as PropertyInfo;
                if (info != null && info.CanWrite) property.Writable = true;
                var readOnly = (ReadOnlyAttribute)Attribute.GetCustomAttribute(member, typeof(ReadOnlyAttribute), true);
                bool isReadOnly = (readOnly != null && readOnly.IsReadOnly) || !property.Writable;
                if (isReadOnly && !Attribute.IsDefined(member, typeof(SerializeIgnoreReadOnlyAttribute), true))
                    property.Ignored = true;
                return property;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                bool noToString = TypeDescriptor.GetAttributes(objectType).Cast<Attribute>()
                    .Any(a => a.GetType().Name == "JsonNoToStringAttribute");
                return noToString ? CreateObjectContract(objectType) : base.CreateContract(objectType);
            }
        }
    }
}
