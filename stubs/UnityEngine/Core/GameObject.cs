// Stand-in for the Unity engine: GameObject (components, activation, lookup by name and tag, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true, _prefab, _keep;
        private readonly Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t));
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            EngineHost.AddRoot(this, null);
            foreach (var t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined in the
        /// tag manager is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (_transform._parent == null || _transform._parent._gameObject.activeInHierarchy);

        public void SetActive(bool value) => EngineHost.SetActive(this, value);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => EngineHost.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        // The object itself is always searched, active or not; its children only while active unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go._components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            foreach (var child in go._transform._children)
            {
                Collect(child._gameObject, includeInactive, list);
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (var c in _components.ToArray())
            {
                if (c is MonoBehaviour mb && mb)
                {
                    EngineHost.CallMessage(mb, methodName, value);
                }
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (var root in EngineHost.SceneRoots())
                {
                    if (root.name == first)
                    {
                        var t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy)
                        {
                            return t.gameObject;
                        }
                    }
                }
                return null;
            }
            foreach (var o in EngineHost.SceneObjects(false))
            {
                if (o is GameObject go && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined just yields an empty array in this stub, whereas Unity throws
        /// a UnityException for it; FindWithTag and FindGameObjectWithTag go through this method,
        /// so they return null instead.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var o in EngineHost.SceneObjects(false))
            {
                if (o is GameObject go && go.tag == tag)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }
}
