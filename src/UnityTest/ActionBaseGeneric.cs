using System;

namespace UnityTest
{
    /// <summary>
    /// Typed base for assertion actions. It casts the untyped value to T and forwards it to the
    /// typed Compare, reports T as the only accepted type and turns caching on. A value that is not
    /// a T makes the cast throw.
    /// </summary>
    public abstract class ActionBaseGeneric<T> : ActionBase
    {
        protected abstract bool Compare(T objVal);

        protected override bool Compare(object objVal)
        {
            return Compare((T)objVal);
        }

        public override Type[] GetAccepatbleTypesForA()
        {
            return new[] { typeof(T) };
        }

        public override Type GetParameterType()
        {
            return typeof(T);
        }

        protected override bool UseCache
        {
            get { return true; }
        }
    }
}
