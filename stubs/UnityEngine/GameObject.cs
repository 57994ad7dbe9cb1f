// Stand-in for the Unity engine: GameObject, a named holder of components with a Transform, active state and tag;
// a blank placeholder (see Placeholders) supplies the components asked of it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal string _scene;
        internal bool _inScene;
        internal bool _placeholder;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        /// <summary>An object outside every scene (a prefab asset, or a clone being built) gets no messages.</summary>
        internal GameObject(string name, bool inScene)
        {
            _name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (inScene)
            {
                EngineLoop.AddObject(this);
            }
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; (object)t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool isStatic { get; set; }

        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// A tag that is not defined just gives false here, unlike Unity, which reports an error
        /// for it.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            EngineLoop.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            // Only the first required type (m_Type0) is added here, while Unity also adds the
            // types in m_Type1 and m_Type2.
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type type = required.m_Type0;
                if (type != null && !type.IsAbstract && !type.IsInterface && GetComponent(type) == null)
                {
                    AddComponent(type);
                }
            }
            if (componentType == typeof(RectTransform))
            {
                UseRectTransform();
                return _transform;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType) || typeof(Transform).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add a component of type " + componentType);
                return null;
            }
            var component = (Component)EngineLoop.Construct(componentType);
            if ((object)component == null)
            {
                return null;
            }
            component._gameObject = this;
            _components.Add(component);
            if (_placeholder)
            {
                Placeholders.Fill(component);
            }
            EngineLoop.AddComponent(component);
            return component;
        }

        /// <summary>Swaps the plain Transform for a RectTransform in the same place of the tree.</summary>
        internal void UseRectTransform()
        {
            if (_transform is RectTransform)
            {
                return;
            }
            Transform old = _transform;
            var rect = new RectTransform();
            rect._gameObject = this;
            rect.CopyFrom(old);
            rect._parent = old._parent;
            rect._children.AddRange(old._children);
            if ((object)old._parent != null)
            {
                old._parent._children[old._parent._children.IndexOf(old)] = rect;
            }
            foreach (Transform child in rect._children)
            {
                child._parent = rect;
            }
            _components[_components.IndexOf(old)] = rect;
            _transform = rect;
            old._destroyed = true;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            // When no component matches, this falls back to Placeholders.Supply, where Unity would
            // give null.
            return Placeholders.Supply(this, type);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return (T)(object)Placeholders.Supply(this, typeof(T));
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(found, includeInactive, true);
            // With no match in the tree, this falls back to Placeholders.Supply, where Unity would
            // give null.
            return found.Count > 0 ? found[0] : (T)(object)Placeholders.Supply(this, typeof(T));
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(found, includeInactive, false);
            return found.ToArray();
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = _transform; (object)t != null; t = t._parent)
            {
                if (t._gameObject.activeInHierarchy)
                {
                    T found = t._gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        internal bool Collect<T>(List<T> found, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    found.Add(t);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in _transform._children)
            {
                if (child._gameObject.Collect(found, includeInactive, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The first active object with the name; a name with '/' is a path of names down from a root.</summary>
        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineLoop._objects)
            {
                if (!go || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go._transform;
                int i = parts.Length - 1;
                while (i >= 0 && (object)t != null && t._gameObject._name == parts[i])
                {
                    t = t._parent;
                    i--;
                }
                if (i < 0 && (!fromRoot || (object)t == null))
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined just gives null here, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineLoop._objects)
            {
                if (go && go.activeInHierarchy && go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
