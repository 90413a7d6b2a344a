/*
 * Marker attribute for properties. It has no members, so only its presence counts.
 */
using System;

namespace SQLite4Unity3d
{
	[AttributeUsage(AttributeTargets.Property)]
    public class NotNullAttribute : Attribute
    {
    }
}
