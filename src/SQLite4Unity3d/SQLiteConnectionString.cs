/*
 * Holds the options for opening a connection: the database path, stored as both ConnectionString
 * and DatabasePath, and whether DateTime values are saved as ticks.
 */
namespace SQLite4Unity3d
{
	internal class SQLiteConnectionString
	{
		public SQLiteConnectionString(string databasePath, bool storeDateTimeAsTicks)
		{
			ConnectionString = databasePath;
			StoreDateTimeAsTicks = storeDateTimeAsTicks;
            DatabasePath = databasePath;
		}

	    public string ConnectionString
	    {
	        get; private set;
	    }

	    public string DatabasePath { get; private set; }

        public bool StoreDateTimeAsTicks
	    {
	        get; private set;
	    }
	}
}
