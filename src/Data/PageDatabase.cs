/*
 * Opens a SQL Server Compact file and prepares it for use, then serves as the gateway through
 * which other code runs SQL against it. OpenAndInit verifies the file, opens it with at most one
 * repair, and reads the Configuration. It then checks the password and may back up or compact the
 * file. Begin/End keep a nesting count that Close never resets. The single transaction they may
 * open is attached by CreateCommand to every command until End at the matching depth commits it.
 * Category, list and statistics helpers build on the same command methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;

namespace RenriLix.Data
{
	public enum DatabaseType
	{
		Standard = 0,
		Publish = 1
	}

	public enum OpenDatabaseResult
	{
		Success,
		FailedVerify,
		FailedRepair,
		BadPassword
	}

	/// <summary>
	/// One open .gb file. Begin()/End() nest; Begin(true, ...) counts a change towards periodic
	/// compaction, and Begin(..., true) opens a transaction that the End balancing it commits unless
	/// AbortTransaction rolled it back first.
	/// </summary>
	public partial class PageDatabase : IDisposable
	{
		/// <summary>
		/// Changes counted since the last compaction before the next open compacts the file.
		/// </summary>
		const int COMPACT_AFTER_TRANSACTIONS = 500;

		readonly AppWorkspace mWorkspace;
		readonly string mFileName;
		Configuration mConfig;
		SqlCeConnection mConnection;
		/// <summary>
		/// The one open transaction; every command made while it is set joins it.
		/// </summary>
		SqlCeTransaction mTransaction;
		/// <summary>
		/// Current Begin nesting depth.
		/// </summary>
		int mBeginCount;
		/// <summary>
		/// Depth at which mTransaction began. For example Begin() makes depth 1, Begin(false, true)
		/// makes depth 2 and level 2, and Begin() makes depth 3; the End at depth 3 only
		/// decrements, and the End at depth 2 commits.
		/// </summary>
		int mTransactionLevel;

		PageDatabase( AppWorkspace Workspace, string FileName )
		{
			mWorkspace = Workspace;
			mFileName = FileName;
		}

		#region Opening and Closing

		/// <summary>
		/// Database is set whatever the result; after any non-Success result its connection is
		/// already closed, or was never opened.
		/// </summary>
		public static OpenDatabaseResult OpenAndInitDatabase( AppWorkspace Workspace, string FileName, string Password, bool AllowStartupActions, out PageDatabase Database )
		{
			Database = new PageDatabase(Workspace, FileName);
			return Database.OpenAndInit(Password, AllowStartupActions);
		}

		OpenDatabaseResult OpenAndInit( string Password, bool AllowStartupActions )
		{
			// Verify works on the file itself, before any connection is opened.
			if (AllowStartupActions && mWorkspace.VerifyOnOpen && !Verify(mFileName))
			{
				return OpenDatabaseResult.FailedVerify;
			}
			try
			{
				Open();
			}
			catch (SqlCeException)
			{
				// Drops the half-opened connection without writing configuration; Close ignores a
				// null connection.
				Close(false);
				if (!AllowStartupActions)
				{
					// Without startup actions the open failure goes to the caller unchanged.
					throw;
				}
				// The file could not be read: one repair is tried before giving up.
				try
				{
					Repair();
					Open();
				}
				catch
				{
					Close(false);
					return OpenDatabaseResult.FailedRepair;
				}
			}
			// The stored password lives in the configuration, so it can only be checked after
			// opening.
			if (mConfig.Password != "" && mConfig.Password != Password)
			{
				Close(false);
				return OpenDatabaseResult.BadPassword;
			}
			// Backup and compaction rewrite the file and configuration, so read-only databases
			// skip them.
			if (AllowStartupActions && !IsReadOnly)
			{
				DoStartupActions();
			}
			return OpenDatabaseResult.Success;
		}

		void Open()
		{
			mConnection = new SqlCeConnection(ConnectionString(mFileName));
			mConnection.Open();
			mConfig = new Configuration();
			mConfig.Read(this);
		}

		void DoStartupActions()
		{
			// A backup happens at most once per calendar day, when the last backup's date is
			// before today.
			bool AutoBackup = mWorkspace.IsDesktop ? mConfig.DesktopAutoBackup : mConfig.MobileAutoBackup;
			bool Backup = AutoBackup && !string.IsNullOrEmpty(mWorkspace.BackupDir) && mConfig.LastBackupTimestamp.Date < DateTime.Today;
			// For example TransactionCount 1520 and LastCompactionTransactionCount 1000 give 520,
			// which is at least 500, so the file is compacted.
			bool Compact = mConfig.PeriodicallyCompactDatabase && mConfig.TransactionCount - mConfig.LastCompactionTransactionCount >= COMPACT_AFTER_TRANSACTIONS;
			if (!Backup && !Compact)
			{
				return;
			}
			// The file is released before the engine compacts it and before it is copied.
			mConnection.Dispose();
			mConnection = null;
			if (Compact)
			{
				using (SqlCeEngine Engine = new SqlCeEngine(ConnectionString(mFileName)))
				{
					Engine.Compact(null);
				}
				// Resets the baseline, so the next compaction waits for another
				// COMPACT_AFTER_TRANSACTIONS counted changes.
				mConfig.LastCompactionTransactionCount = mConfig.TransactionCount;
				mConfig.LastCompactionTimestamp = DateTime.Now;
			}
			if (Backup)
			{
				Directory.CreateDirectory(mWorkspace.BackupDir);
				// Copies after any compaction and overwrites the earlier backup of the same file
				// name.
				File.Copy(mFileName, BackupFileName, true);
				mConfig.LastBackupTimestamp = DateTime.Now;
			}
			mConnection = new SqlCeConnection(ConnectionString(mFileName));
			mConnection.Open();
			// Reopens the file so that the new timestamps are written into it.
			mConfig.Write(this);
		}

		string BackupFileName
		{
			get { return Path.Combine(mWorkspace.BackupDir, Path.GetFileName(mFileName)); }
		}

		internal static string ConnectionString( string FileName )
		{
			return "Data Source=" + FileName;
		}

		internal static bool Verify( string FileName )
		{
			using (SqlCeEngine Engine = new SqlCeEngine(ConnectionString(FileName)))
			{
				return Engine.Verify();
			}
		}

		/// <summary>
		/// Repairs the file of this database, which must not be open; throws when it cannot.
		/// </summary>
		public void Repair()
		{
			mWorkspace.RepairDatabase(mFileName);
		}

		/// <summary>
		/// Closes the file, writing the configuration first when SaveConfiguration is set.
		/// </summary>
		public void Close( bool SaveConfiguration )
		{
			// A second Close does nothing, so DatabaseClosed is reported once per open.
			if (mConnection == null)
			{
				return;
			}
			try
			{
				if (SaveConfiguration && !IsReadOnly)
				{
					mConfig.Write(this);
				}
			}
			finally
			{
				// Runs even when writing the configuration throws, so the connection is always
				// released and the workspace told.
				if (mTransaction != null)
				{
					mTransaction.Dispose();
					mTransaction = null;
				}
				mConnection.Dispose();
				mConnection = null;
				mWorkspace.DatabaseClosed(this);
			}
		}

		public void Dispose()
		{
			Close(false);
		}

		#endregion

		public AppWorkspace Workspace
		{
			get { return mWorkspace; }
		}

		public Configuration Config
		{
			get { return mConfig; }
		}

		public string FileName
		{
			get { return mFileName; }
		}

		/// <summary>
		/// The file name without folder and extension, shown for the layout field @filename.
		/// </summary>
		public string RootFileName
		{
			get { return Path.GetFileNameWithoutExtension(mFileName); }
		}

		/// <summary>
		/// A reader (evaluation over, not registered) or a file marked read-only changes nothing.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				// File attributes are read anew on each access.
				return mWorkspace.RegistrationStatus == RegistrationStatusEnum.Reader
					|| (File.GetAttributes(mFileName) & FileAttributes.ReadOnly) != 0;
			}
		}

		#region Units of Work

		public void Begin()
		{
			mBeginCount++;
		}

		public void Begin( bool Write, bool UseTransaction )
		{
			mBeginCount++;
			if (Write)
			{
				// Only the in-memory counter changes; it reaches the file when the configuration
				// is written.
				mConfig.TransactionCount++;
			}
			// Only the outermost request opens a transaction; nested requests join it.
			if (UseTransaction && mTransaction == null)
			{
				mTransaction = mConnection.BeginTransaction();
				mTransactionLevel = mBeginCount;
			}
		}

		public void End()
		{
			// Commits only when leaving the depth that began the transaction.
			if (mTransaction != null && mBeginCount == mTransactionLevel)
			{
				mTransaction.Commit();
				mTransaction.Dispose();
				mTransaction = null;
			}
			mBeginCount--;
		}

		public void AbortTransaction()
		{
			// Clears mTransaction, so the End at that depth does not commit and later commands run
			// outside a transaction.
			if (mTransaction != null)
			{
				mTransaction.Rollback();
				mTransaction.Dispose();
				mTransaction = null;
			}
		}

		SqlCeCommand CreateCommand( string Sql, SqlCeParameter[] Parameters )
		{
			SqlCeCommand Command = new SqlCeCommand(Sql, mConnection, mTransaction);
			if (Parameters != null)
			{
				Command.Parameters.AddRange(Parameters);
			}
			return Command;
		}

		public int DbExecute( string Sql, bool Write, params SqlCeParameter[] Parameters )
		{
			using (SqlCeCommand Command = CreateCommand(Sql, Parameters))
			{
				return Command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Null for no row and for a NULL value.
		/// </summary>
		public object DbExecuteScalar( string Sql, params SqlCeParameter[] Parameters )
		{
			using (SqlCeCommand Command = CreateCommand(Sql, Parameters))
			{
				object Result = Command.ExecuteScalar();
				// Maps DBNull to null, so both a missing row and a NULL value give null.
				return Result is DBNull ? null : Result;
			}
		}

		public SqlCeDataReader DbExecuteReader( string Sql, params SqlCeParameter[] Parameters )
		{
			// The caller must dispose the returned reader.
			return CreateCommand(Sql, Parameters).ExecuteReader();
		}

		/// <summary>
		/// Reads a whole table in the order of the named index.
		/// </summary>
		public SqlCeDataReader DbExecuteDirectReader( string TableName, string IndexName, object[] Range )
		{
			SqlCeCommand Command = CreateCommand(TableName, null);
			// With TableDirect the command text is the table name, and IndexName sets the row
			// order.
			Command.CommandType = CommandType.TableDirect;
			Command.IndexName = IndexName;
			return Command.ExecuteReader();
		}

		#endregion

		#region Categories and Lists

		public Category[] GetCategories()
		{
			List<Category> Categories = new List<Category>();
			try
			{
				Begin();
				using (SqlCeDataReader Rdr = DbExecuteReader("SELECT DataId FROM Categories ORDER BY Description"))
				{
					while (Rdr.Read())
					{
						// Only the id is read here; Category reads its other columns itself.
						Categories.Add(new Category(this, Rdr.GetGuid(0)));
					}
				}
			}
			finally
			{
				End();
			}
			return Categories.ToArray();
		}

		public Category CreateNewCategory()
		{
			Guid DataId = Guid.NewGuid();
			DbExecute("INSERT INTO Categories (DataId, Description) VALUES (@DataId, @Description)", true,
				new SqlCeParameter("@DataId", DataId),
				new SqlCeParameter("@Description", "New Category"));
			return new Category(this, DataId);
		}

		public void GetCategoryNames( List<string> Names )
		{
			foreach (Category c in GetCategories())
			{
				Names.Add(c.Name);
			}
		}

		/// <summary>
		/// Null when no list has that name.
		/// </summary>
		public DataList GetDataList( string Name )
		{
			object DataId = DbExecuteScalar("SELECT DataId FROM Lists WHERE (Name = @Name)", new SqlCeParameter("@Name", Name));
			if (DataId == null)
			{
				return null;
			}
			// The Lists.DataId column holds a Guid.
			return new DataList(this, (Guid)DataId);
		}

		#endregion

		public void GetStatistics( Dictionary<string, object> Stats )
		{
			Stats["DatabaseType"] = mConfig.DatabaseType;
			Stats["PageCount"] = Count("SELECT COUNT(*) FROM Pages");
			Stats["FieldCount"] = Count("SELECT COUNT(*) FROM Fields");
			Stats["LinkCount"] = Count("SELECT COUNT(*) FROM Links");
			Stats["CategoryCount"] = Count("SELECT COUNT(*) FROM Categories");
			Stats["ListCount"] = Count("SELECT COUNT(*) FROM Lists");
			Stats["TransactionCount"] = mConfig.TransactionCount;
			Stats["LastCompactionTimestamp"] = mConfig.LastCompactionTimestamp;
			Stats["FileSize"] = new FileInfo(mFileName).Length;
			Stats["LastBackupTimestamp"] = mConfig.LastBackupTimestamp;
			if (!string.IsNullOrEmpty(mWorkspace.BackupDir) && File.Exists(BackupFileName))
			{
				Stats["BackupFile"] = BackupFileName;
			}
			long Total = 0, Available = 0;
			// Lines look like "MemTotal: 8000000 kB"; values are in kB, so multiplying by 1024
			// gives bytes.
			foreach (string Line in File.ReadAllLines("/proc/meminfo"))
			{
				string[] Parts = Line.Split(new char[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
				if (Parts[0] == "MemTotal")
				{
					Total = long.Parse(Parts[1]) * 1024;
				}
				else if (Parts[0] == "MemAvailable")
				{
					Available = long.Parse(Parts[1]) * 1024;
				}
			}
			// For example a total of 8000000 kB and 2000000 kB available give 100 - 25 = 75
			// percent; the check for zero guards the division.
			Stats["MemoryLoad"] = Total == 0 ? 0 : (int)(100 - Available * 100 / Total);
			// Bytes, capped so that the value fits in an int.
			Stats["AvailablePhysicalMemory"] = (int)Math.Min(Available, int.MaxValue);
		}

		int Count( string Sql )
		{
			// COUNT(*) returns a single value, which is converted to int.
			return Convert.ToInt32(DbExecuteScalar(Sql));
		}
	}
}
