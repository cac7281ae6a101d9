using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;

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

	public class PageDatabase : IDisposable
	{
		public AppWorkspace Workspace { get { throw new NotImplementedException(); } }
		public Configuration Config { get { throw new NotImplementedException(); } }
		public string FileName { get { throw new NotImplementedException(); } }
		public string RootFileName { get { throw new NotImplementedException(); } }
		public bool IsReadOnly { get { throw new NotImplementedException(); } }
		public Page DefaultPageType { get { throw new NotImplementedException(); } }

		public static OpenDatabaseResult OpenAndInitDatabase( AppWorkspace Workspace, string FileName, string Password, bool AllowStartupActions, out PageDatabase Database ) { throw new NotImplementedException(); }
		public void Repair() { throw new NotImplementedException(); }
		public void Close( bool SaveConfiguration ) { throw new NotImplementedException(); }
		public void Dispose() { throw new NotImplementedException(); }

		public void Begin() { throw new NotImplementedException(); }
		public void Begin( bool Write, bool UseTransaction ) { throw new NotImplementedException(); }
		public void End() { throw new NotImplementedException(); }
		public void AbortTransaction() { throw new NotImplementedException(); }

		public int DbExecute( string Sql, bool Write, params SqlCeParameter[] Parameters ) { throw new NotImplementedException(); }
		public object DbExecuteScalar( string Sql, params SqlCeParameter[] Parameters ) { throw new NotImplementedException(); }
		public SqlCeDataReader DbExecuteReader( string Sql, params SqlCeParameter[] Parameters ) { throw new NotImplementedException(); }
		public SqlCeDataReader DbExecuteDirectReader( string TableName, string IndexName, object[] Range ) { throw new NotImplementedException(); }

		public Page RequestPage( Guid DataId ) { throw new NotImplementedException(); }
		public bool HasPage( Guid DataId ) { throw new NotImplementedException(); }
		public Page CreateNewPage( PagePurpose Purpose, Page PageType ) { throw new NotImplementedException(); }
		public Page GetPageType( string Name ) { throw new NotImplementedException(); }
		public Page[] GetPageTypes() { throw new NotImplementedException(); }
		public string[] GetPageTypeNames() { throw new NotImplementedException(); }
		public void GetPageTypeNames( List<string> Names ) { throw new NotImplementedException(); }
		public Page[] GetRecentPages() { throw new NotImplementedException(); }
		public void AddRecentPage( Page Page ) { throw new NotImplementedException(); }
		public void ClearPageCache() { throw new NotImplementedException(); }
		public void UpdatePagesWithLayoutAttribute( string AttributeName, string OldValue, string NewValue ) { throw new NotImplementedException(); }

		public Category[] GetCategories() { throw new NotImplementedException(); }
		public Category CreateNewCategory() { throw new NotImplementedException(); }
		public void GetCategoryNames( List<string> Names ) { throw new NotImplementedException(); }
		public DataList GetDataList( string Name ) { throw new NotImplementedException(); }

		public void ImportData( Template[] Templates ) { throw new NotImplementedException(); }
		public void GetStatistics( Dictionary<string, object> Stats ) { throw new NotImplementedException(); }
	}
}
