using System;
using System.Linq.Expressions;

#pragma warning disable 1591 // XML doc comments

namespace SQLite4Unity3d
{
	[Flags]
	public enum CreateFlags
	{
		None = 0,
		ImplicitPK = 1,    // create a primary key for field called 'Id' (Orm.ImplicitPkName)
		ImplicitIndex = 2, // create an index for fields ending in 'Id' (Orm.ImplicitIndexSuffix)
		/// <summary>
		/// 3 is ImplicitPK | ImplicitIndex; AutoIncPK (4) is not part of it.
		/// </summary>
		AllImplicit = 3,  // do both above

		AutoIncPK = 4 // force PK field to be auto inc
	}
}
