/*
 * Marker attribute for properties. It carries no data, so only its presence matters.
 */
using System;

namespace SQLite4Unity3d
{
	[AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
        public IgnoreAttribute()
        {
        }
    }
}
