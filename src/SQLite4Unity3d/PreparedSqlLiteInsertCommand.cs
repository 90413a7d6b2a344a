/*
 * Runs one SQL statement against a connection, preparing it on the first ExecuteNonQuery and
 * reusing it after that. Each call binds the given values to numbered parameters, steps once and
 * resets the statement. It then returns the changed-row count or throws. Dispose or the finalizer
 * releases the native statement once.
 */
using System;

namespace SQLite4Unity3d
{
	public class PreparedSqlLiteInsertCommand : IDisposable
	{
		internal static readonly IntPtr NullStatement = default(IntPtr);
		public bool Initialized { get; set; }
		protected SQLiteConnection Connection { get; set; }
		public string CommandText { get; set; }
		protected IntPtr Statement { get; set; }
		internal PreparedSqlLiteInsertCommand(SQLiteConnection conn)
		{
			Connection = conn;
		}
		public int ExecuteNonQuery(Object[] source)
		{
			if (Connection.Trace)
			{
			}
			var r = SQLite3.Result.OK;
			// CommandText must be set before the first call. Once prepared, the statement is
			// reused, so later changes to CommandText have no effect.
			if (!Initialized)
			{
				Statement = Prepare();
				Initialized = true;
			}
			//bind the values.
			if (source != null)
			{
				for (int i = 0; i < source.Length; i++)
				{
					// SQLite parameter indexes start at 1, so source[0] binds to ?1. A null source
					// leaves earlier bindings in place.
					SQLiteCommand.BindParameter(Statement, i + 1, source[i], Connection.StoreDateTimeAsTicks);
				}
			}
			r = SQLite3.Step(Statement);
			if (r == SQLite3.Result.Done)
			{
				int rowsAffected = SQLite3.Changes(Connection.Handle);
				// Every outcome resets the statement so the next call can bind values and step
				// again.
				SQLite3.Reset(Statement);
				return rowsAffected;
			}
			else if (r == SQLite3.Result.Error)
			{
				string msg = SQLite3.GetErrmsg(Connection.Handle);
				SQLite3.Reset(Statement);
				throw SQLiteException.New(r, msg);
			}
			else if (r == SQLite3.Result.Constraint && SQLite3.ExtendedErrCode(Connection.Handle) == SQLite3.ExtendedResult.ConstraintNotNull)
			{
				SQLite3.Reset(Statement);
				throw NotNullConstraintViolationException.New(r, SQLite3.GetErrmsg(Connection.Handle));
			}
			SQLite3.Reset(Statement);
			throw SQLiteException.New(r, r.ToString());
		}

		protected virtual IntPtr Prepare()
		{
			var stmt = SQLite3.Prepare2(Connection.Handle, CommandText);
			return stmt;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Statement is set to NullStatement after the first release, so later Dispose or
			// finalizer calls do nothing.
			if (Statement != NullStatement)
			{
				try
				{
					SQLite3.Finalize(Statement);
				}
				finally
				{
					Statement = NullStatement;
					Connection = null;
				}
			}
		}

		~PreparedSqlLiteInsertCommand()
		{
			Dispose(false);
		}
	}
}
