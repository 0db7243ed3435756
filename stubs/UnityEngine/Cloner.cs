// Plain stand-in of the Unity engine, written for the CosmicIntern scripts: Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies a hierarchy as Unity's Instantiate does: serialized fields (public or [SerializeField],
    /// not [NonSerialized]) are copied, references into the copied hierarchy point at the copies, and
    /// listeners added at run time are not copied.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                return (T)(Object)copy;
            }
            var source = original is Component c ? c.gameObject : original as GameObject;
            // An object that is neither a ScriptableObject, a GameObject nor a Component throws
            // here, unlike Unity, which also instantiates other Objects such as materials.
            if (source == null) throw new ArgumentException("Instantiate: unsupported object " + original);
            var root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            var pairs = map.Where(kv => kv.Key is Component).ToList();
            foreach (var kv in pairs) CopyFields(kv.Key, kv.Value, map);
            var t = root.transform;
            if (parent != null) t.SetParent(parent, false);
            else
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            if (!Engine.loading && root.activeInHierarchy) Engine.Activate(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var rect = source.transform is RectTransform;
            var copy = new GameObject(source.name, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = source.tag, layer = source.layer, selfActive = source.selfActive,
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Skip(1))
                map[component] = copy.AddRaw((Component)Activator.CreateInstance(component.GetType(), true));
            foreach (Transform child in source.transform)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static bool Serialized(FieldInfo f, bool engine) =>
            (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (engine || f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                var engine = type.Assembly == typeof(Object).Assembly;
                foreach (var f in type.GetFields(Fields))
                    if (Serialized(f, engine) && Copy(f.GetValue(from), map) is var v && v != Skip) f.SetValue(to, v);
            }
        }

        static readonly object Skip = new object();

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                // A copied UnityEvent is always a fresh, empty event in this stub, unlike Unity,
                // whose copy keeps the persistent listeners set in the inspector.
                case Events.UnityEvent _: return Activator.CreateInstance(value.GetType());
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Copy(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            if (type.Assembly == typeof(object).Assembly && !type.IsValueType) return Skip;
            if ((type.Attributes & TypeAttributes.Serializable) == 0 && type.Assembly != typeof(Object).Assembly) return Skip;
            var clone = type.IsValueType ? value : Activator.CreateInstance(type, true);
            if (!type.IsValueType) CopyFields(value, clone, map);
            return clone;
        }
    }
}
