using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace RenriLix.Data
{
	/// <summary>
	/// The program's settings (kept under its registry key), its evaluation state and the
	/// database that is open.
	/// </summary>
	public class AppWorkspace
	{
		const int EVALUATION_DAYS = 25;

		readonly bool mIsDesktop;
		RegistryKey mRootKey;
		string mAppPath;
		string mTempDir;
		PageDatabase mPageDatabase;

		public AppWorkspace( bool IsDesktop )
		{
			mIsDesktop = IsDesktop;
		}

		public void Init( RegistryKey RootKey, string AppPath )
		{
			mRootKey = RootKey;
			mAppPath = AppPath;
			mTempDir = Path.Combine(Path.GetTempPath(), "RenriLix");
			Directory.CreateDirectory(mTempDir);
			// The evaluation starts at the first run.
			if (mRootKey.GetValue("EvaluationStart") == null)
			{
				mRootKey.SetValue("EvaluationStart", DateTime.Now.Ticks.ToString());
			}
		}

		public void Uninit()
		{
			if (mPageDatabase != null)
			{
				mPageDatabase.Close(true);
			}
			mRootKey.Flush();
		}

		public bool IsDesktop
		{
			get { return mIsDesktop; }
		}

		#region Settings

		bool GetBool( string Name, bool Default )
		{
			object Value = mRootKey.GetValue(Name);
			return Value == null ? Default : bool.Parse(Value.ToString());
		}

		void SetValue( string Name, object Value )
		{
			mRootKey.SetValue(Name, Value.ToString());
			mRootKey.Flush();
		}

		public bool AutomaticallyOpenLastFile
		{
			get { return GetBool("AutomaticallyOpenLastFile", false); }
			set { SetValue("AutomaticallyOpenLastFile", value); }
		}

		/// <summary>
		/// Null until a file was opened.
		/// </summary>
		public string LastFileOpened
		{
			get { return (string)mRootKey.GetValue("LastFileOpened"); }
		}

		public bool VerifyOnOpen
		{
			get { return GetBool("VerifyOnOpen", false); }
			set { SetValue("VerifyOnOpen", value); }
		}

		public string BackupDir
		{
			get { return (string)mRootKey.GetValue("BackupDir", Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Backup"); }
			set { SetValue("BackupDir", value); }
		}

		public string TempDir
		{
			get { return mTempDir; }
		}

		public bool WarnedEvaluationExpired
		{
			get { return GetBool("WarnedEvaluationExpired", false); }
			set { SetValue("WarnedEvaluationExpired", value); }
		}

		public bool WarnedEvaluationExpiring
		{
			get { return GetBool("WarnedEvaluationExpiring", false); }
			set { SetValue("WarnedEvaluationExpiring", value); }
		}

		public bool OfferedToLetRegister
		{
			get { return GetBool("OfferedToLetRegister", false); }
			set { SetValue("OfferedToLetRegister", value); }
		}

		#endregion

		#region Registration

		/// <summary>
		/// Full function during the evaluation, a reader after it. The check of a registration
		/// code is not part of this program, so no state becomes Registered.
		/// </summary>
		public RegistrationStatusEnum RegistrationStatus
		{
			get { return EvaluationDaysLeft > 0 ? RegistrationStatusEnum.Unregistered : RegistrationStatusEnum.Reader; }
		}

		public int EvaluationDaysLeft
		{
			get
			{
				DateTime Start = new DateTime(long.Parse((string)mRootKey.GetValue("EvaluationStart")));
				return Math.Max(0, EVALUATION_DAYS - (int)(DateTime.Now - Start).TotalDays);
			}
		}

		/// <summary>
		/// Refuses every name and code: the code that would accept one is not here.
		/// </summary>
		public bool RegisterProduct( string UserName, string RegistrationCode )
		{
			return false;
		}

		#endregion

		#region Databases

		public PageDatabase PageDatabase
		{
			get { return mPageDatabase; }
		}

		internal void DatabaseClosed( PageDatabase Database )
		{
			if (mPageDatabase == Database)
			{
				mPageDatabase = null;
			}
		}

		public OpenDatabaseResult OpenDatabase( string FileName, string Password, bool DoStartupActions )
		{
			if (mPageDatabase != null)
			{
				mPageDatabase.Close(true);
			}
			PageDatabase Database;
			OpenDatabaseResult Result = PageDatabase.OpenAndInitDatabase(this, FileName, Password, DoStartupActions, out Database);
			if (Result == OpenDatabaseResult.Success)
			{
				mPageDatabase = Database;
				SetValue("LastFileOpened", FileName);
			}
			return Result;
		}

		public void RepairDatabase( string FileName )
		{
			using (SqlCeEngine Engine = new SqlCeEngine(PageDatabase.ConnectionString(FileName)))
			{
				Engine.Repair(null, RepairOption.RecoverCorruptedRows);
			}
		}

		/// <summary>
		/// True when damage was found and repaired; otherwise the file is compacted.
		/// </summary>
		public bool CompactOrRepairDatabase( string FileName )
		{
			if (!PageDatabase.Verify(FileName))
			{
				RepairDatabase(FileName);
				return true;
			}
			using (SqlCeEngine Engine = new SqlCeEngine(PageDatabase.ConnectionString(FileName)))
			{
				Engine.Compact(null);
			}
			return false;
		}

		/// <summary>
		/// Writes an empty database (the schema in the resource NewFileBytes and the system pages)
		/// to FileName, replacing a file that is there. It is left closed.
		/// </summary>
		public void CreateNewDatabase( string FileName )
		{
			if (File.Exists(FileName))
			{
				File.Delete(FileName);
			}
			using (SqlCeEngine Engine = new SqlCeEngine(PageDatabase.ConnectionString(FileName)))
			{
				Engine.CreateDatabase();
			}
			using (SqlCeConnection Connection = new SqlCeConnection(PageDatabase.ConnectionString(FileName)))
			{
				Connection.Open();
				foreach (string Sql in Encoding.UTF8.GetString(Properties.Resources.NewFileBytes).Split(';'))
				{
					if (Sql.Trim() != "")
					{
						using (SqlCeCommand Command = new SqlCeCommand(Sql, Connection))
						{
							Command.ExecuteNonQuery();
						}
					}
				}
			}
			PageDatabase Database;
			PageDatabase.OpenAndInitDatabase(this, FileName, "", false, out Database);
			try
			{
				Database.CreateSystemPages();
			}
			finally
			{
				Database.Close(true);
			}
		}

		/// <summary>
		/// The templates in the Templates folder beside the program.
		/// </summary>
		public Template[] GetOnDiskTemplates()
		{
			List<Template> Templates = new List<Template>();
			string Folder = Path.Combine(Path.GetDirectoryName(mAppPath), "Templates");
			if (Directory.Exists(Folder))
			{
				foreach (string File in Directory.GetFiles(Folder, "*.xml"))
				{
					Template.Read(File, this, Templates);
				}
			}
			return Templates.ToArray();
		}

		#endregion
	}
}
