/*
 * Base for table queries. It holds a column name and a sort direction for ordering.
 */
using SQLite4Unity3d;

namespace SQLite4Unity3d
{
    public abstract class BaseTableQuery
	{
		protected class Ordering
		{
			public string ColumnName { get; set; }
			public bool Ascending { get; set; }
		}
	}
}
