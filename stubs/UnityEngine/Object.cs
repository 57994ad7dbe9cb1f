// Stand-in for the Unity engine: Object, with Unity's null test for destroyed objects, Destroy, Instantiate and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private int _id;
        internal string _name;
        internal bool _destroyed;
        internal bool _dying;

        public string name
        {
            get { return this is Component component ? component._gameObject?._name : _name; }
            set
            {
                if (this is Component component)
                {
                    if ((object)component._gameObject != null)
                    {
                        component._gameObject._name = value;
                    }
                }
                else
                {
                    _name = value;
                }
            }
        }

        public static implicit operator bool(Object exists)
        {
            return (object)exists != null && !exists._destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == null)
            {
                return !y;
            }
            if ((object)y == null)
            {
                return !x;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if ((object)o == null && other != null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            if (_id == 0)
            {
                _id = ++_nextId;
            }
            return _id;
        }

        public override string ToString()
        {
            return this ? name + " (" + GetType().FullName + ")" : "null";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?._gameObject;
            if (go)
            {
                // The whole root hierarchy moves to the kept scene even when target sits under a
                // parent; Unity acts only on root objects and their components and warns
                // otherwise.
                go._transform.Root._gameObject._scene = SceneManagement.SceneManager.DontDestroyScene;
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (ScriptableObject so in EngineLoop._scriptables)
            {
                if (so && type.IsInstanceOfType(so))
                {
                    found.Add(so);
                }
            }
            foreach (GameObject go in EngineLoop._objects)
            {
                if (!go || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go._components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            Array result = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, position, rotation);
        }

        private static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?._gameObject;
            if ((object)source == null)
            {
                Object copy;
                if (original is ScriptableObject)
                {
                    copy = (Object)EngineLoop.Construct(original.GetType());
                    CopyFields(original, copy, map);
                }
                else
                {
                    copy = (Object)original.MemberwiseClone();
                    copy._id = 0;
                }
                copy._name = original._name + "(Clone)";
                if (copy is ScriptableObject so)
                {
                    EngineLoop.AddScriptable(so);
                }
                return copy;
            }

            GameObject clone = CloneTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Behaviour b)
                {
                    ((Behaviour)pair.Value)._enabled = b._enabled;
                }
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                }
            }
            clone._name = source._name + "(Clone)";
            if (position.HasValue)
            {
                clone._transform.position = position.Value;
                clone._transform.rotation = rotation.Value;
            }
            EngineLoop.Spawn(clone);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source._name, false);
            if (source._transform is RectTransform)
            {
                go.UseRectTransform();
            }
            go._transform.CopyFrom(source._transform);
            go._activeSelf = source._activeSelf;
            go._placeholder = source._placeholder;
            go.tag = source.tag;
            go.isStatic = source.isStatic;
            map[source] = go;
            map[source._transform] = go._transform;
            if ((object)parent != null)
            {
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }
            foreach (Component c in source._components)
            {
                if (!(c is Transform))
                {
                    var copy = (Component)EngineLoop.Construct(c.GetType());
                    copy._gameObject = go;
                    go._components.Add(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in source._transform._children)
            {
                CloneTree(child._gameObject, go._transform, map);
            }
            return go;
        }

        /// <summary>
        /// Copies what Unity serializes: public or [SerializeField] fields of the game's types (all fields of the
        /// engine's own types), with references into the cloned hierarchy pointing at the clones.
        /// </summary>
        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), f.GetValue(target), map, engineType, 0));
                }
            }
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        private static object CopyValue(object value, object current, Dictionary<object, object> map, bool engineType, int depth)
        {
            // A null stays null, also for a field whose type is a [Serializable] class of the
            // game; Unity's serializer cannot hold null there and gives the clone a new default
            // instance.
            if (value == null || value is string)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type type = value.GetType();
            // A struct is returned whole, so Object references inside a serializable struct still
            // point at the original hierarchy, whereas Unity remaps them to the clones like any
            // other serialized reference.
            if (type.IsValueType || depth > 8)
            {
                return value;
            }
            if (value is Array array && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), null, map, engineType, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, null, map, engineType, depth + 1));
                }
                return copy;
            }
            if (!engineType && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = current ?? Activator.CreateInstance(type);
                CopyFields(value, copy, map);
                return copy;
            }
            return engineType ? current ?? value : current;
        }
    }
}
