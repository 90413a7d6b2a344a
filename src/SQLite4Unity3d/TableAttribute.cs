/*
 * Puts a table name on a class. Name can also be changed after construction.
 */
using System;

namespace SQLite4Unity3d
{
	[AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public string Name { get; set; }

        public TableAttribute(string name)
        {
            this.Name = name;
        }        
    }
}
