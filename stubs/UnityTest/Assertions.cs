// Stand-in for Unity Test Tools (UnityTest): the assertion component and the base classes of its checks, which the
// vendored src/UnityTest files (ActionBaseGeneric, BoolComparer, Assertions) build on.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityTest
{
    /// <summary>A check run against a value read from a GameObject by a property path ("Component.member.member").</summary>
    public abstract class ActionBase : ScriptableObject
    {
        public GameObject go;
        public string thisPropertyPath = string.Empty;

        protected virtual bool UseCache
        {
            get { return false; }
        }

        public virtual Type[] GetAccepatbleTypesForA()
        {
            return null;
        }

        public virtual Type GetParameterType()
        {
            return typeof(object);
        }

        protected abstract bool Compare(object objVal);

        public bool Compare()
        {
            return Compare(ReadValue(go, thisPropertyPath));
        }

        public virtual void Fail(AssertionComponent assertion)
        {
            Debug.LogError("Assertion failed: " + GetType().Name + " on " + (go == null ? "(none)" : go.name) + "." + thisPropertyPath);
        }

        /// <summary>Reads the value at path: the first part may name a component of the object, the rest its fields or properties.</summary>
        protected static object ReadValue(GameObject gameObject, string path)
        {
            object value = gameObject;
            var parts = string.IsNullOrEmpty(path) ? new string[0] : path.Split('.');
            var first = 0;
            if (parts.Length > 0 && gameObject != null)
            {
                var component = gameObject.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == parts[0]);
                if (component != null)
                {
                    value = component;
                    first = 1;
                }
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var i = first; i < parts.Length && value != null; i++)
            {
                var type = value.GetType();
                var property = type.GetProperty(parts[i], flags);
                var field = property == null ? type.GetField(parts[i], flags) : null;
                value = property != null ? property.GetValue(value) : field?.GetValue(value);
            }
            return value;
        }
    }

    /// <summary>A check comparing the read value with constantValueGeneric.</summary>
    public abstract class ComparerBaseGeneric<T> : ActionBase
    {
        public T constantValueGeneric;

        protected abstract bool Compare(T a, T b);

        protected override bool Compare(object objVal)
        {
            return Compare((T)objVal, constantValueGeneric);
        }

        public override Type[] GetAccepatbleTypesForA()
        {
            return new[] { typeof(T) };
        }

        public override Type GetParameterType()
        {
            return typeof(T);
        }
    }

    public class AssertionComponent : MonoBehaviour
    {
        public int checksPerformed;
        public bool hasFailed;
        public ActionBase Action;
    }
}
