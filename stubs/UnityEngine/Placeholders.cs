// Stand-in for the Unity engine's scenes and prefabs, which are not in the repo (not a Unity API): a blank placeholder
// object (a prefab from Resources, its clones, an object that the host puts in a scene) answers GetComponent for a
// component it lacks (a script of the game or of a library, or the engine's, as a button's Image) by adding a blank
// one; a script (not the engine's) added to it gets its null serialized references (components, GameObject,
// Transform, also inside its [Serializable] classes) as blank placeholder children named after the fields, before
// its Awake; a field named as a prefab gets the prefab that Resources loads by the field's name (one asset per name).
// Empty serialized arrays stay empty unless the host sets ArrayLength; types in RuntimeOnly are never filled in nor
// supplied.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholders
    {
        private const int MaxDepth = 4;
        private static readonly List<Component> _filling = new List<Component>();

        /// <summary>Types that no scene holds (the game makes them at run time): references to them stay null.</summary>
        public static readonly HashSet<Type> RuntimeOnly = new HashSet<Type>();

        /// <summary>How many elements the empty serialized arrays of what is filled get while the host builds a view.</summary>
        public static int ArrayLength { get; set; }

        /// <summary>A blank placeholder object in the active scene, under the parent if one is given.</summary>
        public static GameObject Create(string name, Transform parent = null)
        {
            var go = new GameObject(name, false) { _placeholder = true };
            if ((object)parent != null)
            {
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }
            EngineLoop.Spawn(go);
            return go;
        }

        /// <summary>The component that a placeholder lacks, added blank (a RectTransform takes its Transform's place); null for other types.</summary>
        internal static Component Supply(GameObject go, Type type)
        {
            bool component = typeof(Component).IsAssignableFrom(type) && (!typeof(Transform).IsAssignableFrom(type) || type == typeof(RectTransform)) && !type.IsAbstract
                && !type.ContainsGenericParameters && !RuntimeOnly.Contains(type);
            return go._placeholder && !go._dying && component ? go.AddComponent(type) : null;
        }

        /// <summary>Not one of the engine's or the runtime's own types.</summary>
        private static bool IsScript(Type type)
        {
            string ns = type.Namespace ?? "";
            return !ns.StartsWith("UnityEngine", StringComparison.Ordinal) && !ns.StartsWith("System", StringComparison.Ordinal);
        }

        /// <summary>Fills the serialized references of a script just added to a placeholder.</summary>
        internal static void Fill(Component component)
        {
            if (!IsScript(component.GetType()) || _filling.Count >= MaxDepth)
            {
                return;
            }
            bool outermost = _filling.Count == 0;
            var made = new List<GameObject>();
            _filling.Add(component);
            try
            {
                FillFields(component, component._gameObject, made);
            }
            finally
            {
                _filling.Remove(component);
            }
            if (outermost && component._gameObject._inScene)
            {
                made.FindAll(go => ReferenceEquals(go._transform._parent, component.transform)).ForEach(EngineLoop.Spawn);
            }
        }

        private static void FillFields(object target, GameObject owner, List<GameObject> made)
        {
            for (Type t = target.GetType(); t != typeof(object) && IsScript(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    object value = f.GetValue(target);
                    if (value == null)
                    {
                        f.SetValue(target, Reference(owner, f.Name, f.FieldType, made));
                    }
                    else if (value is Array array && array.Length == 0 && ArrayLength > 0)
                    {
                        Type element = f.FieldType.GetElementType();
                        Array elements = Array.CreateInstance(element, ArrayLength);
                        for (int i = 0; i < ArrayLength; i++)
                        {
                            elements.SetValue(IsPlain(element) ? Plain(owner, f.Name + i, element, made) : Reference(owner, f.Name + i, element, made), i);
                        }
                        f.SetValue(target, elements);
                    }
                    else if (IsPlain(f.FieldType))
                    {
                        FillFields(value, owner, made);
                    }
                }
            }
        }

        /// <summary>A [Serializable] class of the game: Unity's serializer makes it; its references go under a holder.</summary>
        private static bool IsPlain(Type type)
        {
            return type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
                && IsScript(type) && type.GetConstructor(Type.EmptyTypes) != null;
        }

        private static object Plain(GameObject owner, string name, Type type, List<GameObject> made)
        {
            object value = EngineLoop.Construct(type);
            FillFields(value, (GameObject)Reference(owner, name, typeof(GameObject), made), made);
            return value;
        }

        /// <summary>A component of a type being filled further up the chain is that one (no cycles); the component being filled gets its own.</summary>
        private static object Reference(GameObject owner, string name, Type type, List<GameObject> made)
        {
            bool component = typeof(Component).IsAssignableFrom(type) && !typeof(Transform).IsAssignableFrom(type)
                && !type.IsAbstract && !type.ContainsGenericParameters;
            if (type != typeof(GameObject) && type != typeof(Transform) && type != typeof(RectTransform) && !component || RuntimeOnly.Contains(type))
            {
                return null;
            }
            Component filling = _filling.Find(c => type.IsInstanceOfType(c) && !ReferenceEquals(c, _filling[_filling.Count - 1]));
            if (component && (object)filling != null)
            {
                return filling;
            }
            GameObject go;
            if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                go = (GameObject)Resources.Load(name, typeof(GameObject));
                return type == typeof(GameObject) ? go : component ? go.GetComponent(type) : (object)go._transform;
            }
            go = new GameObject(name, false) { _placeholder = true };
            go._transform._parent = owner._transform;
            owner._transform._children.Add(go._transform);
            made.Add(go);
            if (type == typeof(RectTransform))
            {
                go.UseRectTransform();
            }
            return type == typeof(GameObject) ? go : component ? go.AddComponent(type) : (object)go._transform;
        }
    }
}
