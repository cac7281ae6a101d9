using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;

namespace RenriLix.Data
{
	public class PageSearch : IDisposable
	{
		public class OneSearchDescriptor
		{
			public SetSource Src;
			public string TemplateCriteria;
			public List<string> CategoryCriteria;
			public List<string> NonSpecificFieldCriteria;
			public Dictionary<string, List<string>> SpecificFieldCriteria;
			public bool[] OrderKeys;
		}

		public PageSearch( PageDatabase Database, int SearchId ) { throw new NotImplementedException(); }
		public int SearchId { get { throw new NotImplementedException(); } }
		public bool IsInited { get { throw new NotImplementedException(); } }
		public int BlockIndex { get { throw new NotImplementedException(); } set { } }
		public int BlockCount { get { throw new NotImplementedException(); } }
		public int PageCount { get { throw new NotImplementedException(); } }
		public void Init( SetSource Source, Page ActivePage, string Filter, SetSort Sort, string SortField ) { throw new NotImplementedException(); }
		public void SetBlockSize( int BlockSize ) { throw new NotImplementedException(); }
		public Page GetFirstPage() { throw new NotImplementedException(); }
		public Page[] GetBlockOfPages() { throw new NotImplementedException(); }
		public int GetSelectedPageCount() { throw new NotImplementedException(); }
		public void Uninit( bool ReleaseResults ) { throw new NotImplementedException(); }
		public void Dispose() { throw new NotImplementedException(); }
		public static SqlCeDataReader GetCombinedSelectedSearchResultsReader( PageDatabase Database, PageSearch[] Searches ) { throw new NotImplementedException(); }
		public static bool ParseFilter( PageDatabase Database, string Filter, SetSource DefaultSource, ref OneSearchDescriptor[] Searches ) { throw new NotImplementedException(); }
		public static string CreateFilterString( PageDatabase Database, OneSearchDescriptor[] Searches ) { throw new NotImplementedException(); }
		public static bool CanBeToken( string Word ) { throw new NotImplementedException(); }
	}
}
