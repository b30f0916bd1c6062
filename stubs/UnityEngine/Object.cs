// Stand-in for UnityEngine.Object and ScriptableObject, written from their callers: Unity's null and bool
// semantics for destroyed objects, Instantiate (serialised fields only, references into the copy remapped)
// and Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public int GetInstanceID() => _id;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aLive = a, bLive = b;
            if (!aLive || !bLive) return !aLive && !bLive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public override int GetHashCode() => _id;

        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj)
        {
            if (obj) EngineLoop.ScheduleDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // The flag goes on the root of whatever hierarchy the target is in; Unity documents
            // DontDestroyOnLoad as working only for root objects and warns when given any other.
            if (go) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        /// <summary>
        /// Only GameObjects can be instantiated here; Unity's Instantiate also copies components,
        /// ScriptableObjects and other objects.
        /// </summary>
        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, original.transform.rotation, null);

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var clone = Clone(original);
            clone.transform.SetParent(parent, false);
            return EngineLoop.Created(clone);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Instantiate(original, position, rotation, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var clone = Clone(original);
            clone.transform.SetParent(parent, false);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return EngineLoop.Created(clone);
        }

        // Copies the hierarchy: new objects and component instances first, then the serialised fields.
        private static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var root = CloneObject(original, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && from is not Transform)
                    CopyFields(from, pair.Value, from.GetType(), map);
            }
            return root;
        }

        private static GameObject CloneObject(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name, original.transform is RectTransform ? typeof(RectTransform) : null)
            {
                activeSelf = original.activeSelf,
                layer = original.layer
            };
            var t = copy.transform;
            t.localPosition = original.transform.localPosition;
            t.localRotation = original.transform.localRotation;
            t.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = t;

            foreach (var component in original.components)
            {
                if (component is Transform) continue;
                var c = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(c);
                map[component] = c;
            }

            foreach (var child in original.transform.children)
                CloneObject(child.gameObject, map).transform.SetParent(t, false);

            return copy;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (; type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!Serialisable(field.FieldType)) continue;
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }

                // Unity's own components serialise their settings, which these stand-ins keep in properties.
                if (type.Assembly != typeof(Object).Assembly) continue;
                foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (property.SetMethod is not { IsPublic: true } || property.GetIndexParameters().Length > 0) continue;
                    if (property.Name == "name" || !Serialisable(property.PropertyType)) continue;
                    property.SetValue(to, CopyValue(property.GetValue(from), map));
                }
            }
        }

        private static bool Serialisable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return Serialisable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serialisable(type.GetGenericArguments()[0]);
            return type.Namespace == "UnityEngine" && type.IsValueType || type.IsDefined(typeof(SerializableAttribute));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }

            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type.Namespace == "UnityEngine") return value;
            var copy = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
            CopyFields(value, copy, type, map);
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // No Awake or OnEnable is sent to the new instance, unlike Unity's CreateInstance,
            // which calls both.
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            instance.name = typeof(T).Name;
            return instance;
        }
    }
}
