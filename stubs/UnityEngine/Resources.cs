// Stand-in for the Unity engine: Resources (the game's Resources folder, copied beside the build),
// ScriptableObject, TextAsset and JsonUtility (Unity's rules: public and [SerializeField] fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Clear() { loaded.Clear(); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object cached) && cached != null) return cached;
            string file = Path.Combine(Folder, path);
            string json = File.Exists(file + ".json") ? File.ReadAllText(file + ".json") : null;
            Object result = null;
            if (type == typeof(TextAsset))
            {
                string text = File.Exists(file + ".txt") ? File.ReadAllText(file + ".txt") : json;
                if (text != null) result = new TextAsset(text) { name = Path.GetFileName(path) };
            }
            else if (Player.Art.Any(a => a.IsAssignableFrom(type)))
            {
                // Art types give a blank asset named after the path even when no file exists
                // there. Unity's Resources.Load returns null for a path it cannot find.
                result = (Object)Activator.CreateInstance(type, true);
                result.name = Path.GetFileName(path);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (json != null)
                {
                    result = (Object)Activator.CreateInstance(type, true);
                    JsonUtility.FromJsonOverwrite(json, result);
                    result.name = Path.GetFileName(path);
                }
            }
            else if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                // A component or GameObject request always builds a fresh prefab named after the
                // path, whether or not a file exists; a component's fields are filled only when a
                // .json file is there. Unity returns null for a missing path.
                GameObject prefab = Player.Prefab(Path.GetFileName(path));
                if (typeof(Component).IsAssignableFrom(type))
                {
                    Component c = prefab.AddComponent(type);
                    if (json != null) JsonUtility.FromJsonOverwrite(json, c);
                    result = c;
                }
                else result = prefab;
            }
            if (result != null) loaded[key] = result;
            return result;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type) { return Read(JsonNode.Parse(json), type, null); }
        public static void FromJsonOverwrite(string json, object target) { Fill(JsonNode.Parse(json) as JsonObject, target); }
        public static string ToJson(object o, bool pretty = false) { return Write(o).ToJsonString(new JsonSerializerOptions { WriteIndented = pretty }); }

        static readonly Type[] Bases = { typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            var list = new List<FieldInfo>();
            for (; t != null && !Bases.Contains(t); t = t.BaseType)
            {
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly));
            }
            return list;
        }

        static void Fill(JsonObject obj, object target)
        {
            if (obj == null) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (obj.TryGetPropertyValue(f.Name, out JsonNode node) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(target, Read(node, f.FieldType, f.GetValue(target)));
            }
        }

        static object Read(JsonNode node, Type type, object existing)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node.GetValue<object>().ToString();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<long>());
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type == typeof(float) || type == typeof(double)) return Convert.ChangeType(node.GetValue<double>(), type);
            if (type.IsPrimitive) return Convert.ChangeType(long.Parse(node.ToJsonString()), type);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = ((JsonArray)node).Select(n => Read(n, element, null)).ToList();
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            object o = existing ?? Activator.CreateInstance(type, true);
            Fill(node as JsonObject, o);
            return o;
        }

        static JsonNode Write(object o)
        {
            switch (o)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case bool b: return JsonValue.Create(b);
                case IList list:
                    var array = new JsonArray();
                    foreach (object item in list) array.Add(Write(item));
                    return array;
            }
            if (o.GetType().IsPrimitive) return JsonValue.Create(Convert.ToDouble(o));
            var obj = new JsonObject();
            // Fields holding Unity objects are left out of the JSON. Unity's ToJson writes such a
            // reference as its instance ID.
            foreach (FieldInfo f in Fields(o.GetType())) if (!typeof(Object).IsAssignableFrom(f.FieldType)) obj[f.Name] = Write(f.GetValue(o));
            return obj;
        }
    }
}
