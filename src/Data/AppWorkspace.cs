using System;
using Microsoft.Win32;

namespace RenriLix.Data
{
	public class AppWorkspace
	{
		public AppWorkspace( bool IsDesktop ) { }
		public void Init( RegistryKey RootKey, string AppPath ) { throw new NotImplementedException(); }
		public void Uninit() { throw new NotImplementedException(); }
		public RegistrationStatusEnum RegistrationStatus { get { throw new NotImplementedException(); } }
		public int EvaluationDaysLeft { get { throw new NotImplementedException(); } }
		public bool WarnedEvaluationExpired { get { throw new NotImplementedException(); } set { } }
		public bool WarnedEvaluationExpiring { get { throw new NotImplementedException(); } set { } }
		public bool OfferedToLetRegister { get { throw new NotImplementedException(); } set { } }
		public bool RegisterProduct( string UserName, string RegistrationCode ) { throw new NotImplementedException(); }
		public bool AutomaticallyOpenLastFile { get { throw new NotImplementedException(); } set { } }
		public string LastFileOpened { get { throw new NotImplementedException(); } }
		public bool VerifyOnOpen { get { throw new NotImplementedException(); } set { } }
		public string BackupDir { get { throw new NotImplementedException(); } set { } }
		public string TempDir { get { throw new NotImplementedException(); } }
		public PageDatabase PageDatabase { get { throw new NotImplementedException(); } }
		public OpenDatabaseResult OpenDatabase( string FileName, string Password, bool DoStartupActions ) { throw new NotImplementedException(); }
		public void RepairDatabase( string FileName ) { throw new NotImplementedException(); }
		public bool CompactOrRepairDatabase( string FileName ) { throw new NotImplementedException(); }
		public void CreateNewDatabase( string FileName ) { throw new NotImplementedException(); }
		public Template[] GetOnDiskTemplates() { throw new NotImplementedException(); }
	}
}
