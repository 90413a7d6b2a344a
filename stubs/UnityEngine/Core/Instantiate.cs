// Stand-in for Unity's engine: Object.Instantiate. A GameObject is cloned with its children and new
// component instances whose serialized fields are copied; references into the cloned hierarchy are
// remapped to the clone; the clone then gets Awake/OnEnable. A ScriptableObject is copied likewise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            return Instantiate(original, parent, worldPositionStays, null);
        }

        internal static Object Instantiate(Object original, Transform parent, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, parent, false, t =>
            {
                t.position = position;
                // The rotation is set as local here, while Unity applies both position and
                // rotation in world space, so they differ under a rotated parent.
                t.localRotation = rotation;
            });
        }

        static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            switch (original)
            {
                case GameObject go:
                    return CloneGameObject(go, parent, worldPositionStays, place);
                case Component component:
                    var index = component.owner.components.IndexOf(component);
                    return CloneGameObject(component.owner, parent, worldPositionStays, place).components[index];
                case ScriptableObject asset:
                    var copy = (ScriptableObject)Activator.CreateInstance(asset.GetType(), true);
                    CopySerializedFields(asset, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                    copy.name = asset.name + "(Clone)";
                    return copy;
                default:
                    var clone = original.CloneMemberwise();
                    clone.name = original.name + "(Clone)";
                    return clone;
            }
        }

        static GameObject CloneGameObject(GameObject original, Transform parent, bool worldPositionStays, Action<Transform> place)
        {
            // Build the copy as a template first (no messages), copy the fields, then bring it to life.
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(original, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Transform from && pair.Value is Transform to)
                {
                    to.CopyFrom(from);
                    if (from is RectTransform fromRect && to is RectTransform toRect)
                    {
                        toRect.CopyRectFrom(fromRect);
                    }
                }
                else if (pair.Key is Component source && pair.Value is Component target)
                {
                    if (source is Behaviour b)
                    {
                        ((Behaviour)target).enabledFlag = b.enabledFlag;
                    }
                    CopySerializedFields(source, target, map);
                }
            }
            clone.name = original.name + "(Clone)";
            if (parent != null)
            {
                var world = original.transform.position;
                clone.transform.SetParentField(parent);
                parent.children.Add(clone.transform);
                if (worldPositionStays)
                {
                    // Only the world position is kept here, while Unity keeps the world rotation
                    // as well.
                    clone.transform.position = world;
                }
            }
            place?.Invoke(clone.transform);
            var scene = parent != null ? parent.root.gameObject.sceneHandle : SceneManagement.SceneManager.SceneForNewObjects();
            GoLive(clone, scene);
            if (clone.activeInHierarchy)
            {
                Activate(clone);
            }
            return clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, true);
            go.activeSelfFlag = source.activeSelfFlag;
            go.tag = source.tag;
            if (source.transform is RectTransform)
            {
                EnsureRectTransform(go);
            }
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Skip(1))
            {
                if (c.destroyed)
                {
                    continue;
                }
                try
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.owner = go;
                    go.components.Add(copy);
                    map[c] = copy;
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentField(go.transform);
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static void GoLive(GameObject go, int scene)
        {
            go.isTemplate = false;
            gameObjects.Add(go);
            go.sceneHandle = scene;
            foreach (var c in go.components)
            {
                if (c is Behaviour b)
                {
                    behaviours.Add(b);
                }
            }
            foreach (var child in go.transform.children)
            {
                GoLive(child.gameObject, scene);
            }
        }

        // Copies what Unity serializes: public and [SerializeField] fields of the game's classes, base
        // classes included; for the stand-ins' own classes (this assembly) every field, since they keep
        // their state in plain fields and auto-properties.
        internal static void CopySerializedFields(object source, object target, Dictionary<object, object> map)
        {
            for (var t = target.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                var engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var field in t.GetFields(InstanceFields))
                {
                    if (field.IsInitOnly || field.IsNotSerialized)
                    {
                        continue;
                    }
                    if (!engineType && !(IsSerializedField(field) && IsSerializableType(field.FieldType)))
                    {
                        continue;
                    }
                    field.SetValue(target, CopyValue(field.GetValue(source), map));
                }
            }
        }

        internal static bool IsSerializedField(FieldInfo field)
        {
            return field.IsPublic || field.GetCustomAttributesData().Any(a => a.AttributeType.Name == "SerializeField");
        }

        internal static bool IsSerializableType(Type t)
        {
            // decimal counts as serializable here, though Unity's serializer does not store it.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType)
            {
                return false;
            }
            return t.Assembly == typeof(Object).Assembly || t.IsSerializable;
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null field of a plain serializable class stays null here, while Unity's serializer
            // fills it with a new instance.
            if (value == null)
            {
                return null;
            }
            if (value is Object asObject)
            {
                return map.TryGetValue(asObject, out var mapped) ? mapped : value;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is Delegate || type.IsValueType)
            {
                return value;
            }
            // A plain object met twice maps to one shared copy here, while Unity's serializer,
            // without [SerializeReference], gives each field its own copy.
            if (map.TryGetValue(value, out var done))
            {
                return done;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (var item in (IList)value)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            if (!type.IsGenericType && (type.Assembly == typeof(Object).Assembly || type.IsSerializable))
            {
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                var copy = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopySerializedFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
