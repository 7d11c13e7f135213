// Stand-in for the Unity engine: Instantiate's copy of serialized state (the engine's serializer, in plain reflection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Assembly Engine = typeof(Object).Assembly;

        internal static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            GameObject clone;
            EngineHost._suspend++;
            try
            {
                clone = CloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                if (parent != null)
                {
                    clone.transform.SetParent(parent, false);
                }
                if (placed)
                {
                    clone.transform.position = position;
                    clone.transform.rotation = rotation;
                }
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        (pair.Key as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                        CopyFields(pair.Key, pair.Value, map);
                    }
                }
            }
            finally
            {
                EngineHost._suspend--;
            }
            EngineHost.Instantiated(map.Values.OfType<Component>().ToList(), clone);
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var st = src.transform;
            // Only the name, tag, active flag, local position, rotation and scale, and a
            // RectTransform's size and pivot reach the new object here, while Unity's Instantiate
            // copies all the serialized state of the GameObject and its Transform, its layer and a
            // RectTransform's anchors included.
            var go = new GameObject(src.name, st is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            var dt = go.transform;
            go.tag = src.tag;
            go._activeSelf = src._activeSelf;
            dt._localPosition = st._localPosition;
            dt._localRotation = st._localRotation;
            dt._localScale = st._localScale;
            if (st is RectTransform sr && dt is RectTransform dr)
            {
                dr._sizeDelta = sr._sizeDelta;
                dr._pivot = sr._pivot;
            }
            map[src] = go;
            map[st] = dt;
            foreach (var c in src._components)
            {
                if (!(c is Transform))
                {
                    var d = EngineHost.AddComponent(go, c.GetType(), false);
                    map[c] = d;
                    if (c is Behaviour b)
                    {
                        ((Behaviour)d)._enabled = b._enabled;
                    }
                }
            }
            foreach (var child in st._children)
            {
                CloneTree(child._gameObject, map).transform.SetParent(dt, false);
            }
            return go;
        }

        private static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) ||
            t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && !IsCore(t); t = t.BaseType)
            {
                bool engine = t.Assembly == Engine;
                foreach (var f in t.GetFields(Fields))
                {
                    if (engine ? !typeof(Delegate).IsAssignableFrom(f.FieldType) && (f.Attributes & FieldAttributes.NotSerialized) == 0 : IsSerialized(f))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), f.GetValue(dst), map, engine));
                    }
                }
            }
        }

        // As after the engine deserializes: serialized strings, arrays, lists and [Serializable] objects are never null.
        internal static void FillNulls(object obj, int depth = 0)
        {
            for (var t = obj.GetType(); depth < 8 && t != null && t.Assembly != Engine && t.Assembly != typeof(object).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(Fields))
                {
                    if (!IsSerialized(f) || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType)
                    {
                        continue;
                    }
                    var value = f.GetValue(obj);
                    if (value == null)
                    {
                        var ft = f.FieldType;
                        value = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : NewInstance(ft);
                        f.SetValue(obj, value);
                    }
                    if (!(value is string) && !(value is IEnumerable) && !(value is UnityEventBase))
                    {
                        FillNulls(value, depth + 1);
                    }
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0 &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType);

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            // Unlike Unity, whose serializer skips nested collections, this accepts an array or
            // List whose elements are themselves arrays or Lists, e.g. int[][] or List<List<int>>,
            // so such fields are copied and filled here although Unity leaves them out.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface &&
                t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object value, object existing, Dictionary<Object, Object> map, bool engine)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && t.Assembly == Engine))
            {
                return value;
            }
            if (value is UnityEventBase ev)
            {
                var copy = (UnityEventBase)NewInstance(t);
                copy._persistent = ev._persistent.Select(p => ((Object)CopyValue(p.target, null, map, engine), p.method, p.argument)).ToList();
                return copy;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), null, map, engine), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value)
                {
                    copy.Add(CopyValue(item, null, map, engine));
                }
                return copy;
            }
            if (value is IDictionary dict && DictionaryBase(t) != null)
            {
                var copy = (IDictionary)NewInstance(t);
                foreach (DictionaryEntry e in dict)
                {
                    copy[CopyValue(e.Key, null, map, engine)] = CopyValue(e.Value, null, map, engine);
                }
                return copy;
            }
            if ((engine && t.Assembly == Engine && !typeof(Delegate).IsAssignableFrom(t)) || IsSerializable(t))
            {
                (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                var copy = NewInstance(t);
                CopyFields(value, copy, map);
                (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                return copy;
            }
            return existing;
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            var obj = RuntimeHelpers.GetUninitializedObject(t);
            for (var b = t.BaseType; b != null; b = b.BaseType)
            {
                var ctor = b.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null)
                {
                    ctor.Invoke(obj, null);
                    break;
                }
            }
            return obj;
        }

        internal static Type DictionaryBase(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(RotaryHeart.Lib.SerializableDictionary.SerializableDictionaryBase<,>))
                {
                    return t;
                }
            }
            return null;
        }
    }
}
