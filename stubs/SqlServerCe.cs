// Replacement for System.Data.SqlServerCe (SQL Server Compact), which is not available here:
// only the members RenriLix calls, handing the work to Mono.Data.Sqlite. A .gb file is an SQLite database.
//
// Values: a Guid is stored as its lower case "D" text (Mono.Data.Sqlite would bind it as a 16 byte blob),
// a DateTime as Mono.Data.Sqlite's default ISO8601 text, a bool as integer 0/1 (Mono.Data.Sqlite's own
// binding for these two).

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public enum RepairOption
	{
		RecoverCorruptedRows
	}

	public class SqlCeException : Exception
	{
		public SqlCeException(string message) : base(message)
		{
		}
	}

	internal static class SqlCeFile
	{
		// The "Data Source" of a SQL Server Compact connection string; other keys are ignored.
		public static string DataSource(string connectionString)
		{
			DbConnectionStringBuilder b = new DbConnectionStringBuilder();
			b.ConnectionString = connectionString;
			object path;
			return b.TryGetValue("Data Source", out path) ? Convert.ToString(path) : null;
		}

		public static SqliteConnection Create(string path, bool failIfMissing)
		{
			DbConnectionStringBuilder b = new DbConnectionStringBuilder();
			b["Data Source"] = path;
			if (failIfMissing)
				b["FailIfMissing"] = "True";
			return new SqliteConnection(b.ConnectionString);
		}

		// Opens an existing database file; throws SqlCeException when it is missing or not a database.
		public static SqliteConnection Open(string path)
		{
			SqliteConnection c = Create(path, true);
			try
			{
				c.Open();
				Execute(c, "SELECT count(*) FROM sqlite_master");
				return c;
			}
			catch (SqliteException e)
			{
				c.Dispose();
				throw new SqlCeException(e.Message);
			}
		}

		public static object Execute(SqliteConnection c, string sql)
		{
			using (SqliteCommand cmd = new SqliteCommand(sql, c))
				return cmd.ExecuteScalar();
		}

		public static string Quote(string name)
		{
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		// SQL Server Compact reports every engine error as a SqlCeException, which the callers catch.
		public static T Run<T>(Func<T> action)
		{
			try
			{
				return action();
			}
			catch (SqliteException e)
			{
				throw new SqlCeException(e.Message);
			}
		}
	}

	public class SqlCeConnection : IDisposable
	{
		readonly string dataSource;
		SqliteConnection inner;

		public SqlCeConnection(string connectionString)
		{
			dataSource = SqlCeFile.DataSource(connectionString);
		}

		internal SqliteConnection Inner
		{
			get { return inner; }
		}

		public void Open()
		{
			inner = SqlCeFile.Open(dataSource);
		}

		public void Dispose()
		{
			if (inner != null)
			{
				inner.Dispose();
				inner = null;
			}
		}

		public SqlCeTransaction BeginTransaction()
		{
			return new SqlCeTransaction(inner.BeginTransaction());
		}
	}

	public class SqlCeTransaction : IDisposable
	{
		internal readonly SqliteTransaction Inner;

		internal SqlCeTransaction(SqliteTransaction inner)
		{
			Inner = inner;
		}

		public void Commit()
		{
			Inner.Commit();
		}

		public void Rollback()
		{
			Inner.Rollback();
		}

		public void Dispose()
		{
			Inner.Dispose();
		}
	}

	public class SqlCeParameter
	{
		public SqlCeParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		public string ParameterName { get; set; }
		public object Value { get; set; }

		// The value as it is handed to SQLite.
		internal object SqliteValue
		{
			get
			{
				if (Value == null)
					return DBNull.Value;
				if (Value is Guid)
					return ((Guid)Value).ToString("D");
				return Value;
			}
		}
	}

	public class SqlCeParameterCollection
	{
		internal readonly List<SqlCeParameter> Items = new List<SqlCeParameter>();

		public void AddRange(SqlCeParameter[] values)
		{
			Items.AddRange(values);
		}
	}

	public class SqlCeCommand : IDisposable
	{
		static readonly Regex DeleteWithoutFrom = new Regex(@"^\s*DELETE(?>\s+)(?!FROM\b)", RegexOptions.IgnoreCase);

		readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();
		SqliteCommand readerCommand;

		public SqlCeCommand(string text, SqlCeConnection conn) : this(text, conn, null)
		{
		}

		public SqlCeCommand(string text, SqlCeConnection conn, SqlCeTransaction tx)
		{
			CommandType = CommandType.Text;
			CommandText = text;
			Connection = conn;
			Transaction = tx;
		}

		public string CommandText { get; set; }
		public CommandType CommandType { get; set; }
		public string IndexName { get; set; }
		public SqlCeConnection Connection { get; set; }
		public SqlCeTransaction Transaction { get; set; }

		public SqlCeParameterCollection Parameters
		{
			get { return parameters; }
		}

		public int ExecuteNonQuery()
		{
			return SqlCeFile.Run(() =>
			{
				using (SqliteCommand cmd = Prepare())
					return cmd.ExecuteNonQuery();
			});
		}

		public object ExecuteScalar()
		{
			return SqlCeFile.Run(() =>
			{
				using (SqliteCommand cmd = Prepare())
					return cmd.ExecuteScalar();
			});
		}

		public SqlCeDataReader ExecuteReader()
		{
			if (readerCommand != null)
				readerCommand.Dispose();
			return SqlCeFile.Run(() =>
			{
				readerCommand = Prepare();
				return new SqlCeDataReader(readerCommand.ExecuteReader(), this);
			});
		}

		public void Dispose()
		{
			if (readerCommand != null)
			{
				readerCommand.Dispose();
				readerCommand = null;
			}
		}

		SqliteCommand Prepare()
		{
			SqliteCommand cmd = new SqliteCommand(Sql(), Connection.Inner);
			if (Transaction != null)
				cmd.Transaction = Transaction.Inner;
			foreach (SqlCeParameter p in parameters.Items)
				cmd.Parameters.Add(new SqliteParameter(p.ParameterName, p.SqliteValue));
			return cmd;
		}

		string Sql()
		{
			if (CommandType != CommandType.TableDirect)
				return DeleteWithoutFrom.Replace(CommandText, "DELETE FROM ");

			// TableDirect: the whole table, ordered by the columns of the index IndexName (else by rowid).
			List<string> order = new List<string>();
			if (!string.IsNullOrEmpty(IndexName))
			{
				using (SqliteCommand cmd = new SqliteCommand("PRAGMA index_info(" + SqlCeFile.Quote(IndexName) + ")", Connection.Inner))
				using (SqliteDataReader r = cmd.ExecuteReader())
				{
					while (r.Read())
						order.Add(SqlCeFile.Quote(r.GetString(2)));
				}
				if (order.Count == 0)
					throw new SqlCeException("The index " + IndexName + " does not exist.");
			}
			else
				order.Add("rowid");
			return "SELECT * FROM " + SqlCeFile.Quote(CommandText) + " ORDER BY " + string.Join(", ", order);
		}
	}

	public class SqlCeDataReader : IDisposable
	{
		readonly SqliteDataReader inner;
		readonly SqlCeCommand command;

		internal SqlCeDataReader(SqliteDataReader inner, SqlCeCommand command)
		{
			this.inner = inner;
			this.command = command;
		}

		public bool Read()
		{
			return SqlCeFile.Run(() => inner.Read());
		}

		public bool IsDBNull(int i)
		{
			return inner.IsDBNull(i);
		}

		public Guid GetGuid(int i)
		{
			// Mono.Data.Sqlite already turns the value into a Guid when the column is declared as one.
			object value = inner.GetValue(i);
			if (value is Guid)
				return (Guid)value;
			return new Guid((string)value);
		}

		public string GetString(int i)
		{
			return inner.GetString(i);
		}

		public int GetInt32(int i)
		{
			return inner.GetInt32(i);
		}

		public void Dispose()
		{
			inner.Dispose();
			command.Dispose();
		}
	}

	public class SqlCeEngine : IDisposable
	{
		readonly string dataSource;

		public SqlCeEngine(string connectionString)
		{
			dataSource = SqlCeFile.DataSource(connectionString);
		}

		public void CreateDatabase()
		{
			if (File.Exists(dataSource))
				throw new SqlCeException("The database file already exists: " + dataSource);
			SqliteConnection.CreateFile(dataSource);
		}

		public bool Verify()
		{
			try
			{
				using (SqliteConnection c = SqlCeFile.Open(dataSource))
					return IntegrityOk(c);
			}
			catch (SqlCeException)
			{
				return false;
			}
		}

		// Repairs the file in place (the callers pass no connection string): REINDEX, and if that is
		// not enough, copy what can still be read into a fresh file.
		public void Repair(string connectionString, RepairOption option)
		{
			string path = dataSource;
			using (SqliteConnection c = SqlCeFile.Open(path))
			{
				try
				{
					SqlCeFile.Execute(c, "REINDEX");
				}
				catch (SqliteException)
				{
				}
				if (IntegrityOk(c))
					return;
			}

			string fresh = path + ".repair";
			File.Delete(fresh);
			try
			{
				Rebuild(path, fresh);
				SqliteConnection.ClearAllPools();
				File.Copy(fresh, path, true);
			}
			finally
			{
				File.Delete(fresh);
			}
		}

		// Compacts the file in place (the callers pass no destination).
		public void Compact(string destConnectionString)
		{
			using (SqliteConnection c = SqlCeFile.Open(dataSource))
				SqlCeFile.Execute(c, "VACUUM");
		}

		public void Dispose()
		{
		}

		static bool IntegrityOk(SqliteConnection c)
		{
			try
			{
				using (SqliteCommand cmd = new SqliteCommand("PRAGMA integrity_check", c))
				using (SqliteDataReader r = cmd.ExecuteReader())
				{
					return r.Read() && r.GetString(0) == "ok" && !r.Read();
				}
			}
			catch (SqliteException)
			{
				return false;
			}
		}

		// Recreates the schema of the damaged file in a fresh one (tables, then indexes), copies
		// every row that can still be read, then adds views and triggers.
		static void Rebuild(string damaged, string fresh)
		{
			using (SqliteConnection c = SqlCeFile.Create(fresh, false))
			{
				c.Open();
				SqlCeFile.Execute(c, "PRAGMA journal_mode=OFF");
				SqlCeFile.Execute(c, "PRAGMA synchronous=OFF");
				using (SqliteCommand attach = new SqliteCommand("ATTACH DATABASE @path AS damaged", c))
				{
					attach.Parameters.Add(new SqliteParameter("@path", damaged));
					attach.ExecuteNonQuery();
				}

				List<string[]> schema = new List<string[]>();
				try
				{
					using (SqliteCommand cmd = new SqliteCommand("SELECT type, name, sql FROM damaged.sqlite_master WHERE sql IS NOT NULL AND name NOT LIKE 'sqlite!_%' ESCAPE '!'", c))
					using (SqliteDataReader r = cmd.ExecuteReader())
					{
						while (r.Read())
							schema.Add(new string[] { r.GetString(0), r.GetString(1), r.GetString(2) });
					}
				}
				catch (SqliteException e)
				{
					throw new SqlCeException("The database cannot be repaired: " + e.Message);
				}

				foreach (string type in new string[] { "table", "index" })
					foreach (string[] item in schema)
						if (item[0] == type)
							SqlCeFile.Execute(c, item[2]);
				foreach (string[] item in schema)
					if (item[0] == "table")
						CopyRows(c, SqlCeFile.Quote(item[1]));
				foreach (string[] item in schema)
					if (item[0] != "table" && item[0] != "index")
						SqlCeFile.Execute(c, item[2]);
			}
		}

		// Copies row by row; where a damaged page stops the forward scan, reads on backwards from the end.
		static void CopyRows(SqliteConnection c, string table)
		{
			List<long> rowids = new List<long>();
			if (!ReadRowids(c, "SELECT rowid FROM damaged." + table + " NOT INDEXED ORDER BY rowid", rowids))
			{
				long after = rowids.Count > 0 ? rowids[rowids.Count - 1] : long.MinValue;
				ReadRowids(c, "SELECT rowid FROM damaged." + table + " NOT INDEXED WHERE rowid > " + after + " ORDER BY rowid DESC", rowids);
			}

			using (SqliteCommand cmd = new SqliteCommand("INSERT OR IGNORE INTO main." + table + " SELECT * FROM damaged." + table + " WHERE rowid = @rowid", c))
			{
				SqliteParameter rowid = new SqliteParameter("@rowid", 0L);
				cmd.Parameters.Add(rowid);
				foreach (long id in rowids)
				{
					rowid.Value = id;
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SqliteException)
					{
					}
				}
			}
		}

		// Adds the rowids read to the list; false when a read error stopped the scan.
		static bool ReadRowids(SqliteConnection c, string sql, List<long> rowids)
		{
			try
			{
				using (SqliteCommand cmd = new SqliteCommand(sql, c))
				using (SqliteDataReader r = cmd.ExecuteReader())
				{
					while (r.Read())
						rowids.Add(r.GetInt64(0));
				}
				return true;
			}
			catch (SqliteException)
			{
				return false;
			}
		}
	}
}
