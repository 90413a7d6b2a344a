// Stand-in replacement for the JsonFx library: the reflection over public fields and properties shared by reader and writer.
using System;
using System.Collections.Generic;
using System.Reflection;
using JsonFx.Serialization;

namespace JsonFx.Json
{
    /// <summary>
    /// One public instance field or property as the resolver names it.
    /// </summary>
    internal sealed class JsonMember
    {
        private JsonMember(string name, MemberInfo member)
        {
            Name = name;
            Member = member;
        }

        public string Name { get; private set; }

        public MemberInfo Member { get; private set; }

        public Type MemberType
        {
            get
            {
                var fieldInfo = Member as FieldInfo;
                return fieldInfo != null ? fieldInfo.FieldType : ((PropertyInfo)Member).PropertyType;
            }
        }

        public object GetValue(object target)
        {
            var fieldInfo = Member as FieldInfo;
            return fieldInfo != null ? fieldInfo.GetValue(target) : ((PropertyInfo)Member).GetValue(target);
        }

        public void SetValue(object target, object value)
        {
            var fieldInfo = Member as FieldInfo;
            if (fieldInfo != null)
            {
                fieldInfo.SetValue(target, value);
            }
            else
            {
                ((PropertyInfo)Member).SetValue(target, value);
            }
        }

        /// <summary>
        /// Readable members for writing, or writable ones for reading; indexers and ignored members
        /// are left out.
        /// </summary>
        public static List<JsonMember> GetMembers(Type type, IResolverStrategy resolver, bool forWriting)
        {
            var members = new List<JsonMember>();
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if ((forWriting || !field.IsInitOnly) && !resolver.IsIgnored(field))
                {
                    members.Add(new JsonMember(resolver.GetName(field), field));
                }
            }

            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var accessor = forWriting ? property.GetGetMethod() : property.GetSetMethod();
                if (accessor != null && property.GetIndexParameters().Length == 0 && !resolver.IsIgnored(property))
                {
                    members.Add(new JsonMember(resolver.GetName(property), property));
                }
            }

            return members;
        }
    }
}
