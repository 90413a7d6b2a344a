// Stand-in for SQLite4Unity3d (the Unity port of sqlite-net): IndexedAttribute, the base of the vendored UniqueAttribute.
using System;

namespace SQLite4Unity3d
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IndexedAttribute : Attribute
    {
        public virtual bool Unique { get; set; }
    }
}
