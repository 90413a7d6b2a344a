/*
 * An index attribute whose Unique always reads true. Assigning Unique is ignored.
 */
using System;

namespace SQLite4Unity3d
{
	[AttributeUsage(AttributeTargets.Property)]
    public class UniqueAttribute : IndexedAttribute
    {
        public UniqueAttribute()
        {
        }

        public override bool Unique
        {
            get { return true; }
            set { }
        }
    }
}
