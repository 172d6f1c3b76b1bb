// Stand-in for UnityEngine's JsonUtility: public and [SerializeField] fields to and from JSON, via System.Text.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions compact = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } } };
        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions(compact) { WriteIndented = true, IndentSize = 4 };

        public static string ToJson(object obj, bool prettyPrint = false) => JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, compact);

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using JsonDocument document = JsonDocument.Parse(json);
            foreach (FieldInfo f in SerializedFields(objectToOverwrite.GetType()))
                if (document.RootElement.TryGetProperty(f.Name, out JsonElement value))
                    f.SetValue(objectToOverwrite, value.Deserialize(f.FieldType, compact));
        }

        static void FieldsOnly(JsonTypeInfo info)
        {
            // Collections and dictionaries keep System.Text.Json's own handling, so a Dictionary
            // field is written and read here, while Unity's serializer skips it.
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            ConstructorInfo ctor = info.Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            info.CreateObject = ctor != null ? () => ctor.Invoke(null) : () => RuntimeHelpers.GetUninitializedObject(info.Type);
            foreach (FieldInfo f in SerializedFields(info.Type))
            {
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var types = new Stack<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) types.Push(t);
            foreach (Type t in types)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }
    }
}
