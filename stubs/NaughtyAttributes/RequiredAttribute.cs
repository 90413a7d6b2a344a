// Stand-in for NaughtyAttributes (NaughtyAttributes.RequiredAttribute): an inspector marker for a field that must be set.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class RequiredAttribute : Attribute
    {
    }
}
