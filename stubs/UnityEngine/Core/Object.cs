// Stand-in for the Unity engine: UnityEngine.Object, ScriptableObject, the serialization attributes and callbacks.
using System;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        private string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed, bNull = b is null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o._destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj, float t = 0f) => EngineHost.ScheduleDestroy(obj, t);

        public static void DontDestroyOnLoad(Object target) => EngineHost.KeepOnLoad(target);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Cloner.Clone(original, null, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in EngineHost.SceneObjects(false))
            {
                if (o is T t)
                {
                    return t;
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new System.Collections.Generic.List<T>();
            foreach (var o in EngineHost.SceneObjects(false))
            {
                if (o is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }
    }

    /// <summary>
    /// This empty class has no CreateInstance, which Unity's ScriptableObject provides.
    /// </summary>
    public class ScriptableObject : Object { }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The header text is dropped here, while Unity keeps it in the attribute's header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        /// <summary>
        /// Unity's SpaceAttribute also has a constructor that takes a height, and a height field;
        /// this stub has neither.
        /// </summary>
        public SpaceAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only the one-type constructor exists here; Unity's RequireComponent also accepts two or
        /// three types, kept in m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.Serialization
{
    // The scripts import this namespace; the engine keeps its field-rename attribute here.
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// oldName is discarded here, whereas Unity exposes it through the attribute's oldName
        /// property.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
