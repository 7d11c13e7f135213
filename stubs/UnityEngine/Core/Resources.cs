// Stand-in for the Unity engine: Resources.Load reads "Resources/<path>.json" beside the program into a new asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using var doc = JsonDocument.Parse(File.ReadAllText(file), options);
            var asset = (T)Read(doc.RootElement, typeof(T));
            if (asset != null)
            {
                Cloner.FillNulls(asset);
                (asset as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            }
            if (asset != null && string.IsNullOrEmpty(asset.name))
            {
                asset.name = Path.GetFileName(path);
            }
            return asset;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity frees the asset's loaded data from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        private static object Read(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (t == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (t.IsEnum || t.IsPrimitive)
            {
                return Scalar(e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText(), t);
            }
            if (typeof(Object).IsAssignableFrom(t) && e.ValueKind == JsonValueKind.String)
            {
                if (typeof(Component).IsAssignableFrom(t))
                {
                    return null;
                }
                var placeholder = (Object)Cloner.NewInstance(t);
                placeholder.name = e.GetString();
                return placeholder;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var itemType = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (var item in e.EnumerateArray())
                {
                    items.Add(Read(item, itemType));
                }
                var list = t.IsArray ? (IList)Array.CreateInstance(itemType, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    if (t.IsArray)
                    {
                        list[i] = items[i];
                    }
                    else
                    {
                        list.Add(items[i]);
                    }
                }
                return list;
            }
            var obj = Cloner.NewInstance(t);
            var dictType = Cloner.DictionaryBase(t);
            if (dictType != null)
            {
                var args = dictType.GetGenericArguments();
                foreach (var p in e.EnumerateObject())
                {
                    ((IDictionary)obj)[Scalar(p.Name, args[0])] = Read(p.Value, args[1]);
                }
                return obj;
            }
            foreach (var p in e.EnumerateObject())
            {
                var f = FindField(t, p.Name);
                if (f != null)
                {
                    f.SetValue(obj, Read(p.Value, f.FieldType));
                }
            }
            if (!(obj is Object))
            {
                (obj as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            }
            return obj;
        }

        private static object Scalar(string s, Type t)
        {
            if (t.IsEnum)
            {
                return long.TryParse(s, out long n) ? Enum.ToObject(t, n) : Enum.Parse(t, s, true);
            }
            return t == typeof(string) ? s : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        private static FieldInfo FindField(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // Unity also leaves out readonly fields and fields marked NonSerialized; this stub
                // checks neither, so such fields are still filled from the file.
                if (f != null && !f.IsStatic && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                {
                    return f;
                }
            }
            return null;
        }
    }
}
