using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Text;
using System.Xml;

namespace RenriLix.Data
{
	/// <summary>
	/// The pages a filter finds, in order, handed out in blocks, with a selection. Filter text, one
	/// segment per search, segments joined by "|" (tokens apart by white space):
	///   *  ?Links  ?Recent  ?Favorites  ?Old  ?PageTypes  ?Page   the source (none given: the default)
	///   (Name)                a page type of that name, else a category of that name
	///   word  "a phrase"      free words, found in any field or the page name
	///   field:value  :value   a field criterion ("" field = any single field); quote either part when
	///                         it holds spaces; the value carries its operator (=, &lt;&gt;, =abc*, &gt;= ...)
	///   #AA #DD #AD #DA       order by the first two fields of the page type, A = ascending
	/// The results live in memory; the selected pages also in SearchResults, so that the selection
	/// can be read with SQL.
	/// </summary>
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

		class PageData
		{
			public string Name;
			public Field[] Fields;
		}

		static int mLastSearchId;

		readonly PageDatabase mDatabase;
		readonly int mSearchId;
		List<Guid> mResults;
		readonly List<Guid> mSelected = new List<Guid>();
		int mBlockSize = 100;
		int mBlockIndex;

		/// <summary>
		/// SearchId 0 takes a new id; a given id is kept.
		/// </summary>
		public PageSearch( PageDatabase Database, int SearchId )
		{
			mDatabase = Database;
			if (SearchId == 0)
			{
				SearchId = ++mLastSearchId;
			}
			else if (SearchId > mLastSearchId)
			{
				mLastSearchId = SearchId;
			}
			mSearchId = SearchId;
		}

		public int SearchId
		{
			get { return mSearchId; }
		}

		public bool IsInited
		{
			get { return mResults != null; }
		}

		/// <summary>
		/// Zero based; a block past the end is empty.
		/// </summary>
		public int BlockIndex
		{
			get { return mBlockIndex; }
			set { mBlockIndex = value; }
		}

		public int BlockCount
		{
			get { return (PageCount + mBlockSize - 1) / mBlockSize; }
		}

		public int PageCount
		{
			get { return mResults == null ? 0 : mResults.Count; }
		}

		#region Searching

		public void Init( SetSource Source, Page ActivePage, string Filter, SetSort Sort, string SortField )
		{
			Uninit(true);
			List<Guid> Results = new List<Guid>();
			Dictionary<Guid, PageData> Data = new Dictionary<Guid, PageData>();
			OneSearchDescriptor[] Searches = null;
			try
			{
				mDatabase.Begin();
				if (ParseFilter(mDatabase, Filter, Source, ref Searches))
				{
					foreach (OneSearchDescriptor s in Searches)
					{
						foreach (Guid Id in Evaluate(s, ActivePage, Data))
						{
							if (!Results.Contains(Id))
							{
								Results.Add(Id);
							}
						}
					}
				}
				if (Sort != SetSort.Default)
				{
					string Key = SortField.ToLower();
					SortPages(Results, delegate( Guid a, Guid b )
					{
						int c = CompareFields(GetData(a, Data), GetData(b, Data), Key);
						return Sort == SetSort.NoteFieldDescending ? -c : c;
					});
				}
			}
			finally
			{
				mDatabase.End();
			}
			mResults = Results;
		}

		/// <summary>
		/// The pages of one segment: its source, narrowed by its criteria, in its order.
		/// </summary>
		List<Guid> Evaluate( OneSearchDescriptor s, Page ActivePage, Dictionary<Guid, PageData> Data )
		{
			List<Guid> Ids = GetSourcePages(s.Src, ActivePage, Data);
			if (s.TemplateCriteria != null)
			{
				Page PageType = mDatabase.GetPageType(s.TemplateCriteria);
				List<Guid> OfType = new List<Guid>();
				if (PageType != null)
				{
					ReadIds(OfType, "SELECT DataId FROM Pages WHERE PageTypeId = @PageTypeId", new SqlCeParameter("@PageTypeId", PageType.DataId));
				}
				Ids.RemoveAll(delegate( Guid Id ) { return !OfType.Contains(Id); });
			}
			if (s.CategoryCriteria != null)
			{
				Category[] Categories = mDatabase.GetCategories();
				foreach (string Name in s.CategoryCriteria)
				{
					List<Guid> InCategory = new List<Guid>();
					foreach (Category c in Categories)
					{
						if (c.Name.ToLower() == Name)
						{
							ReadIds(InCategory, "SELECT PageId FROM CategoryLinks WHERE CatId = @CatId", new SqlCeParameter("@CatId", c.DataId));
						}
					}
					Ids.RemoveAll(delegate( Guid Id ) { return !InCategory.Contains(Id); });
				}
			}
			if (s.NonSpecificFieldCriteria != null || s.SpecificFieldCriteria != null)
			{
				Ids.RemoveAll(delegate( Guid Id ) { return !Matches(GetData(Id, Data), s); });
			}
			if (s.OrderKeys != null && s.TemplateCriteria != null)
			{
				List<string> Keys = GetOrderFields(s.TemplateCriteria);
				SortPages(Ids, delegate( Guid a, Guid b )
				{
					for (int i = 0; i < Keys.Count && i < s.OrderKeys.Length; i++)
					{
						int c = CompareFields(GetData(a, Data), GetData(b, Data), Keys[i]);
						if (c != 0)
						{
							return s.OrderKeys[i] ? c : -c;
						}
					}
					return 0;
				});
			}
			return Ids;
		}

		/// <summary>
		/// In name order, but recent pages most recent first.
		/// </summary>
		List<Guid> GetSourcePages( SetSource Source, Page ActivePage, Dictionary<Guid, PageData> Data )
		{
			List<Guid> Ids = new List<Guid>();
			switch (Source)
			{
				case SetSource.Pages:
					ReadIds(Ids, "SELECT DataId FROM Pages WHERE Purpose = @Purpose", new SqlCeParameter("@Purpose", (int)PagePurpose.User));
					break;
				case SetSource.ActivePageLinks:
					if (ActivePage != null)
					{
						ReadIds(Ids, "SELECT p.DataId FROM Links l INNER JOIN Pages p ON p.DataId = l.ToId WHERE l.FromId = @PageId",
							new SqlCeParameter("@PageId", ActivePage.DataId));
					}
					break;
				case SetSource.Favorites:
					ReadIds(Ids, "SELECT p.DataId FROM Links l INNER JOIN Pages h ON h.DataId = l.FromId INNER JOIN Pages p ON p.DataId = l.ToId WHERE h.Purpose = @Purpose",
						new SqlCeParameter("@Purpose", (int)PagePurpose.Home));
					break;
				case SetSource.ArchivePages:
					ReadIds(Ids, "SELECT DataId FROM Pages WHERE Purpose = @Purpose AND Updated < @Before",
						new SqlCeParameter("@Purpose", (int)PagePurpose.User),
						new SqlCeParameter("@Before", DateTime.Now.AddDays(-mDatabase.Config.DaysAgoToArchive)));
					break;
				case SetSource.RecentPages:
					foreach (Page p in mDatabase.GetRecentPages())
					{
						Ids.Add(p.DataId);
					}
					break;
				case SetSource.PageTypes:
					foreach (Page p in mDatabase.GetPageTypes())
					{
						Ids.Add(p.DataId);
					}
					break;
				case SetSource.ActivePage:
					if (ActivePage != null)
					{
						Ids.Add(ActivePage.DataId);
					}
					break;
			}
			if (Source != SetSource.RecentPages)
			{
				SortPages(Ids, delegate( Guid a, Guid b )
				{
					return string.Compare(GetData(a, Data).Name, GetData(b, Data).Name, StringComparison.CurrentCultureIgnoreCase);
				});
			}
			return Ids;
		}

		void ReadIds( List<Guid> Ids, string Sql, params SqlCeParameter[] Parameters )
		{
			using (SqlCeDataReader Rdr = mDatabase.DbExecuteReader(Sql, Parameters))
			{
				while (Rdr.Read())
				{
					Ids.Add(Rdr.GetGuid(0));
				}
			}
		}

		/// <summary>
		/// The page's name (Page.Name) and fields, read once per Init.
		/// </summary>
		PageData GetData( Guid PageId, Dictionary<Guid, PageData> Data )
		{
			PageData Result;
			if (Data.TryGetValue(PageId, out Result))
			{
				return Result;
			}
			Page p = mDatabase.RequestPage(PageId);
			Result = new PageData();
			Result.Name = p.Name;
			Result.Fields = p.GetFields();
			Data[PageId] = Result;
			return Result;
		}

		static Field FindField( PageData Page, string Key )
		{
			foreach (Field f in Page.Fields)
			{
				if (f.Name.ToLower() == Key)
				{
					return f;
				}
			}
			return null;
		}

		/// <summary>
		/// Every free word in the name or some field, and every field criterion met.
		/// </summary>
		static bool Matches( PageData Page, OneSearchDescriptor s )
		{
			if (s.NonSpecificFieldCriteria != null)
			{
				foreach (string Word in s.NonSpecificFieldCriteria)
				{
					bool Found = Contains(Page.Name, Word);
					foreach (Field f in Page.Fields)
					{
						Found = Found || Contains(f.Value, Word);
					}
					if (!Found)
					{
						return false;
					}
				}
			}
			if (s.SpecificFieldCriteria != null)
			{
				foreach (KeyValuePair<string, List<string>> Pair in s.SpecificFieldCriteria)
				{
					foreach (string Criterion in Pair.Value)
					{
						bool Found = false;
						if (Pair.Key == "")
						{
							foreach (Field f in Page.Fields)
							{
								Found = Found || MatchValue(f.Value, f.FieldType, Criterion);
							}
						}
						else
						{
							Field f = FindField(Page, Pair.Key);
							Found = f == null ? MatchValue("", PageFieldType.None, Criterion) : MatchValue(f.Value, f.FieldType, Criterion);
						}
						if (!Found)
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		static bool Contains( string Value, string Word )
		{
			return Value.IndexOf(Word, StringComparison.CurrentCultureIgnoreCase) >= 0;
		}

		/// <summary>
		/// One field criterion: "abc" any of the words, "=abc" equals, "&lt;&gt;abc", "=abc*" begins
		/// with, "=*abc" ends with, "=*abc*" contains, "&gt;", "&gt;=", "&lt;", "&lt;=", "{today}",
		/// "{now}".
		/// </summary>
		static bool MatchValue( string Value, PageFieldType Type, string Criterion )
		{
			string Op = "";
			if (Criterion.StartsWith("<>") || Criterion.StartsWith(">=") || Criterion.StartsWith("<="))
			{
				Op = Criterion.Substring(0, 2);
			}
			else if (Criterion.StartsWith("=") || Criterion.StartsWith(">") || Criterion.StartsWith("<"))
			{
				Op = Criterion.Substring(0, 1);
			}
			string Operand = Criterion.Substring(Op.Length);
			DateTime OperandDate;
			bool Special = GetSpecialDate(Operand, out OperandDate);

			if (Op == "" && !Special)
			{
				foreach (string Word in Operand.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (Contains(Value, Word))
					{
						return true;
					}
				}
				return false;
			}
			if (Op == "")
			{
				Op = "=";
			}
			if (Op == "=" && !Special && Operand.StartsWith("*"))
			{
				if (Operand.Length > 1 && Operand.EndsWith("*"))
				{
					return Contains(Value, Operand.Substring(1, Operand.Length - 2));
				}
				return Value.EndsWith(Operand.Substring(1), StringComparison.CurrentCultureIgnoreCase);
			}
			if (Op == "=" && !Special && Operand.EndsWith("*"))
			{
				return Value.StartsWith(Operand.Substring(0, Operand.Length - 1), StringComparison.CurrentCultureIgnoreCase);
			}

			bool OperandBool;
			if ((Op == "=" || Op == "<>") && (Type == PageFieldType.Bool || Type == PageFieldType.None) && bool.TryParse(Operand, out OperandBool))
			{
				// An empty or missing check field counts as unchecked.
				bool ValueBool;
				bool.TryParse(Value, out ValueBool);
				return (ValueBool == OperandBool) == (Op == "=");
			}

			if (Value == "" && Op != "=" && Op != "<>")
			{
				// An empty or missing field is neither more nor less than anything.
				return false;
			}
			int c;
			DateTime ValueDate;
			if (Special || Type == PageFieldType.Date || Type == PageFieldType.Time || Type == PageFieldType.DateTime)
			{
				if (DateTime.TryParse(Value, out ValueDate) && (Special || DateTime.TryParse(Operand, out OperandDate)))
				{
					c = CompareDates(ValueDate, OperandDate, Type);
				}
				else if (Special)
				{
					return false;
				}
				else
				{
					c = CompareValues(Value, Operand, Type);
				}
			}
			else
			{
				c = CompareValues(Value, Operand, Type);
			}
			switch (Op)
			{
				case "=": return c == 0;
				case "<>": return c != 0;
				case ">": return c > 0;
				case ">=": return c >= 0;
				case "<": return c < 0;
				default: return c <= 0;
			}
		}

		/// <summary>
		/// "{today}" and "{now}", taken when the search runs.
		/// </summary>
		static bool GetSpecialDate( string Operand, out DateTime Date )
		{
			Date = DateTime.Now;
			if (string.Equals(Operand, "{today}", StringComparison.OrdinalIgnoreCase))
			{
				Date = DateTime.Today;
				return true;
			}
			return string.Equals(Operand, "{now}", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Times by time of day; a date without a time of day matches the whole day; else to the minute.
		/// </summary>
		static int CompareDates( DateTime Value, DateTime Operand, PageFieldType Type )
		{
			if (Type == PageFieldType.Time)
			{
				return ToMinute(Value.TimeOfDay.Ticks).CompareTo(ToMinute(Operand.TimeOfDay.Ticks));
			}
			if (Operand.TimeOfDay == TimeSpan.Zero)
			{
				return Value.Date.CompareTo(Operand);
			}
			return ToMinute(Value.Ticks).CompareTo(ToMinute(Operand.Ticks));
		}

		static long ToMinute( long Ticks )
		{
			return Ticks - Ticks % TimeSpan.TicksPerMinute;
		}

		/// <summary>
		/// As numbers, dates or times when the field type says so and both parse, else as text.
		/// </summary>
		static int CompareValues( string A, string B, PageFieldType Type )
		{
			double NumberA, NumberB;
			DateTime DateA, DateB;
			if (Type == PageFieldType.Number && double.TryParse(A, out NumberA) && double.TryParse(B, out NumberB))
			{
				return NumberA.CompareTo(NumberB);
			}
			if ((Type == PageFieldType.Date || Type == PageFieldType.DateTime) && DateTime.TryParse(A, out DateA) && DateTime.TryParse(B, out DateB))
			{
				return DateA.CompareTo(DateB);
			}
			if (Type == PageFieldType.Time && DateTime.TryParse(A, out DateA) && DateTime.TryParse(B, out DateB))
			{
				return DateA.TimeOfDay.CompareTo(DateB.TimeOfDay);
			}
			return string.Compare(A, B, StringComparison.CurrentCultureIgnoreCase);
		}

		static int CompareFields( PageData A, PageData B, string Key )
		{
			Field FieldA = FindField(A, Key);
			Field FieldB = FindField(B, Key);
			PageFieldType Type = FieldA != null ? FieldA.FieldType : FieldB != null ? FieldB.FieldType : PageFieldType.None;
			return CompareValues(FieldA != null ? FieldA.Value : "", FieldB != null ? FieldB.Value : "", Type);
		}

		/// <summary>
		/// A stable sort: equal pages keep their order.
		/// </summary>
		static void SortPages( List<Guid> Ids, Comparison<Guid> Compare )
		{
			Dictionary<Guid, int> Before = new Dictionary<Guid, int>();
			for (int i = 0; i < Ids.Count; i++)
			{
				Before[Ids[i]] = i;
			}
			Ids.Sort(delegate( Guid a, Guid b )
			{
				int c = Compare(a, b);
				return c != 0 ? c : Before[a].CompareTo(Before[b]);
			});
		}

		/// <summary>
		/// The sort keys of OrderKeys: the first two named Edit elements of the page type's layout.
		/// </summary>
		List<string> GetOrderFields( string PageTypeName )
		{
			List<string> Keys = new List<string>();
			Page PageType = mDatabase.GetPageType(PageTypeName);
			if (PageType != null)
			{
				foreach (XmlElement e in PageType.GetLayoutDocument(false).GetElementsByTagName("*"))
				{
					string Name = e.GetAttribute("Name").ToLower();
					if (e.Name.StartsWith("Edit", StringComparison.InvariantCultureIgnoreCase) && Name != "" && !Keys.Contains(Name) && Keys.Count < 2)
					{
						Keys.Add(Name);
					}
				}
			}
			return Keys;
		}

		#endregion

		#region Paging

		/// <summary>
		/// Sizes below 1 count as 1.
		/// </summary>
		public void SetBlockSize( int BlockSize )
		{
			mBlockSize = Math.Max(1, BlockSize);
		}

		public Page GetFirstPage()
		{
			return PageCount == 0 ? null : mDatabase.RequestPage(mResults[0]);
		}

		public Page[] GetBlockOfPages()
		{
			List<Page> Pages = new List<Page>();
			for (int i = mBlockIndex * mBlockSize; i < (mBlockIndex + 1) * mBlockSize && i < PageCount; i++)
			{
				if (i >= 0)
				{
					Pages.Add(mDatabase.RequestPage(mResults[i]));
				}
			}
			return Pages.ToArray();
		}

		#endregion

		#region Selection

		public bool IsPageSelected( Page Page )
		{
			return mSelected.Contains(Page.DataId);
		}

		public int GetSelectedPageCount()
		{
			return mSelected.Count;
		}

		/// <summary>
		/// Pages that are not among the results are left alone.
		/// </summary>
		public void SetPageSelected( Page Page, bool Selected )
		{
			if (mResults == null || !mResults.Contains(Page.DataId) || mSelected.Contains(Page.DataId) == Selected)
			{
				return;
			}
			try
			{
				mDatabase.Begin();
				if (Selected)
				{
					if (mSelected.Count == 0)
					{
						DeleteSelectionRows();
					}
					InsertSelectionRow(Page.DataId, mResults.IndexOf(Page.DataId));
					mSelected.Add(Page.DataId);
				}
				else
				{
					mDatabase.DbExecute("DELETE FROM SearchResults WHERE SearchId = @SearchId AND PageId = @PageId", true,
						new SqlCeParameter("@SearchId", mSearchId),
						new SqlCeParameter("@PageId", Page.DataId));
					mSelected.Remove(Page.DataId);
				}
			}
			finally
			{
				mDatabase.End();
			}
		}

		public void SetAllPagesSelected( bool Selected )
		{
			if (mResults == null || (!Selected && mSelected.Count == 0))
			{
				return;
			}
			try
			{
				mDatabase.Begin(false, true);
				DeleteSelectionRows();
				mSelected.Clear();
				if (Selected)
				{
					for (int i = 0; i < mResults.Count; i++)
					{
						InsertSelectionRow(mResults[i], i);
						mSelected.Add(mResults[i]);
					}
				}
			}
			catch
			{
				mDatabase.AbortTransaction();
				throw;
			}
			finally
			{
				mDatabase.End();
			}
		}

		void InsertSelectionRow( Guid PageId, int Position )
		{
			mDatabase.DbExecute("INSERT INTO SearchResults (SearchId, Position, PageId, Selected) VALUES (@SearchId, @Position, @PageId, @Selected)", true,
				new SqlCeParameter("@SearchId", mSearchId),
				new SqlCeParameter("@Position", Position),
				new SqlCeParameter("@PageId", PageId),
				new SqlCeParameter("@Selected", true));
		}

		void DeleteSelectionRows()
		{
			mDatabase.DbExecute("DELETE FROM SearchResults WHERE SearchId = @SearchId", true, new SqlCeParameter("@SearchId", mSearchId));
		}

		/// <summary>
		/// Column 0: the DataId of each page selected in any of the searches, once.
		/// </summary>
		public static SqlCeDataReader GetCombinedSelectedSearchResultsReader( PageDatabase Database, PageSearch[] Searches )
		{
			List<SqlCeParameter> Parameters = new List<SqlCeParameter>();
			foreach (PageSearch s in Searches)
			{
				// A search with nothing selected may still have rows left from an earlier run.
				if (s.mSelected.Count > 0)
				{
					Parameters.Add(new SqlCeParameter("@S" + Parameters.Count, s.mSearchId));
				}
			}
			if (Parameters.Count == 0)
			{
				// No search has id 0.
				Parameters.Add(new SqlCeParameter("@S0", 0));
			}
			StringBuilder Sql = new StringBuilder("SELECT DISTINCT PageId FROM SearchResults WHERE Selected <> 0 AND SearchId IN (");
			for (int i = 0; i < Parameters.Count; i++)
			{
				Sql.Append(i == 0 ? "" : ", ").Append(Parameters[i].ParameterName);
			}
			Sql.Append(")");
			try
			{
				Database.Begin();
				return Database.DbExecuteReader(Sql.ToString(), Parameters.ToArray());
			}
			finally
			{
				Database.End();
			}
		}

		#endregion

		/// <summary>
		/// Drops the results and the selection; Init may run again.
		/// </summary>
		public void Uninit( bool ReleaseResults )
		{
			if (ReleaseResults && mSelected.Count > 0)
			{
				try
				{
					mDatabase.Begin();
					DeleteSelectionRows();
				}
				finally
				{
					mDatabase.End();
				}
				mSelected.Clear();
			}
			mResults = null;
		}

		public void Dispose()
		{
			Uninit(true);
		}

		#region Filter Text

		static readonly string[] SOURCE_TOKENS = { "?Links", "?Recent", "?Favorites", "?Old", "?PageTypes", "?Page" };
		static readonly SetSource[] SOURCE_VALUES = { SetSource.ActivePageLinks, SetSource.RecentPages, SetSource.Favorites, SetSource.ArchivePages, SetSource.PageTypes, SetSource.ActivePage };

		/// <summary>
		/// False, with Searches null, for text that cannot be read; else at least one descriptor.
		/// </summary>
		public static bool ParseFilter( PageDatabase Database, string Filter, SetSource DefaultSource, ref OneSearchDescriptor[] Searches )
		{
			Searches = null;
			List<OneSearchDescriptor> Result = new List<OneSearchDescriptor>();
			OneSearchDescriptor Current = new OneSearchDescriptor();
			Current.Src = DefaultSource;
			int i = 0;
			while (true)
			{
				while (i < Filter.Length && char.IsWhiteSpace(Filter[i]))
				{
					i++;
				}
				if (i == Filter.Length || Filter[i] == '|')
				{
					Result.Add(Current);
					if (i == Filter.Length)
					{
						break;
					}
					i++;
					Current = new OneSearchDescriptor();
					Current.Src = DefaultSource;
					continue;
				}
				if (Filter[i] == '(')
				{
					int Start = i + 1;
					int Depth = 0;
					for (; i < Filter.Length; i++)
					{
						Depth += Filter[i] == '(' ? 1 : Filter[i] == ')' ? -1 : 0;
						if (Depth == 0)
						{
							break;
						}
					}
					if (i == Filter.Length)
					{
						return false;
					}
					AddKind(Database, Current, Filter.Substring(Start, i - Start).Trim());
					i++;
					continue;
				}

				string Text;
				bool Quoted;
				if (!ReadPart(Filter, ref i, true, out Text, out Quoted))
				{
					return false;
				}
				if (i < Filter.Length && Filter[i] == ':')
				{
					i++;
					string Value;
					if (!ReadPart(Filter, ref i, false, out Value, out Quoted) || Value == "")
					{
						return false;
					}
					if (Current.SpecificFieldCriteria == null)
					{
						Current.SpecificFieldCriteria = new Dictionary<string, List<string>>();
					}
					string Key = Text.ToLower();
					if (!Current.SpecificFieldCriteria.ContainsKey(Key))
					{
						Current.SpecificFieldCriteria[Key] = new List<string>();
					}
					Current.SpecificFieldCriteria[Key].Add(Value);
				}
				else if (!Quoted && Text == "*")
				{
					Current.Src = SetSource.Pages;
				}
				else if (!Quoted && Text.StartsWith("?"))
				{
					int Index = Array.FindIndex(SOURCE_TOKENS, delegate( string t ) { return string.Equals(t, Text, StringComparison.OrdinalIgnoreCase); });
					if (Index < 0)
					{
						return false;
					}
					Current.Src = SOURCE_VALUES[Index];
				}
				else if (!Quoted && Text.StartsWith("#"))
				{
					string Order = Text.ToUpper();
					if (Order.Length != 3 || "AD".IndexOf(Order[1]) < 0 || "AD".IndexOf(Order[2]) < 0)
					{
						return false;
					}
					Current.OrderKeys = new bool[] { Order[1] == 'A', Order[2] == 'A' };
				}
				else
				{
					if (Current.NonSpecificFieldCriteria == null)
					{
						Current.NonSpecificFieldCriteria = new List<string>();
					}
					Current.NonSpecificFieldCriteria.Add(Text);
				}
			}
			Searches = Result.ToArray();
			return true;
		}

		/// <summary>
		/// A quoted part, or a bare one up to white space, "|" or (StopAtColon) ":".
		/// </summary>
		static bool ReadPart( string Filter, ref int i, bool StopAtColon, out string Text, out bool Quoted )
		{
			Quoted = i < Filter.Length && Filter[i] == '"';
			if (Quoted)
			{
				int End = Filter.IndexOf('"', i + 1);
				Text = End < 0 ? null : Filter.Substring(i + 1, End - i - 1);
				i = End + 1;
				return End >= 0;
			}
			int Start = i;
			while (i < Filter.Length && !char.IsWhiteSpace(Filter[i]) && Filter[i] != '|' && !(StopAtColon && Filter[i] == ':'))
			{
				i++;
			}
			Text = Filter.Substring(Start, i - Start);
			return true;
		}

		/// <summary>
		/// (Name): the page type of exactly that name, else a category of that name in any case,
		/// else a page type that does not exist.
		/// </summary>
		static void AddKind( PageDatabase Database, OneSearchDescriptor Search, string Name )
		{
			List<string> PageTypes = new List<string>();
			Database.GetPageTypeNames(PageTypes);
			if (!PageTypes.Contains(Name))
			{
				foreach (Category c in Database.GetCategories())
				{
					if (c.Name.ToLower() == Name.ToLower())
					{
						if (Search.CategoryCriteria == null)
						{
							Search.CategoryCriteria = new List<string>();
						}
						Search.CategoryCriteria.Add(Name.ToLower());
						return;
					}
				}
			}
			Search.TemplateCriteria = Name;
		}

		/// <summary>
		/// The text ParseFilter reads back as these descriptors; "" for a lone Src = Pages.
		/// </summary>
		public static string CreateFilterString( PageDatabase Database, OneSearchDescriptor[] Searches )
		{
			StringBuilder Sb = new StringBuilder();
			for (int k = 0; k < Searches.Length; k++)
			{
				OneSearchDescriptor s = Searches[k];
				if (k > 0)
				{
					Sb.Append("| ");
				}
				bool HasCriteria = s.TemplateCriteria != null || s.CategoryCriteria != null || s.NonSpecificFieldCriteria != null
					|| s.SpecificFieldCriteria != null || s.OrderKeys != null;
				if (s.Src == SetSource.Pages && (HasCriteria || Searches.Length > 1))
				{
					Sb.Append("* ");
				}
				int Index = Array.IndexOf(SOURCE_VALUES, s.Src);
				if (Index >= 0)
				{
					Sb.Append(SOURCE_TOKENS[Index]).Append(' ');
				}
				if (s.TemplateCriteria != null)
				{
					Sb.Append('(').Append(s.TemplateCriteria).Append(") ");
				}
				if (s.CategoryCriteria != null)
				{
					foreach (string c in s.CategoryCriteria)
					{
						Sb.Append('(').Append(c).Append(") ");
					}
				}
				if (s.SpecificFieldCriteria != null)
				{
					foreach (KeyValuePair<string, List<string>> Pair in s.SpecificFieldCriteria)
					{
						foreach (string Value in Pair.Value)
						{
							Sb.Append(Pair.Key == "" || CanBeToken(Pair.Key) ? Pair.Key : "\"" + Pair.Key + "\"").Append(':');
							bool Bare = Value != "" && Value.IndexOfAny(new char[] { ' ', '\t', '\r', '\n', '|' }) < 0;
							Sb.Append(Bare ? Value : "\"" + Value + "\"").Append(' ');
						}
					}
				}
				if (s.NonSpecificFieldCriteria != null)
				{
					foreach (string Word in s.NonSpecificFieldCriteria)
					{
						Sb.Append(CanBeToken(Word) ? Word : "\"" + Word + "\"").Append(' ');
					}
				}
				if (s.OrderKeys != null)
				{
					Sb.Append('#').Append(s.OrderKeys[0] ? 'A' : 'D').Append(s.OrderKeys[1] ? 'A' : 'D').Append(' ');
				}
			}
			return Sb.ToString();
		}

		/// <summary>
		/// Whether a free word reads back as itself without quotes.
		/// </summary>
		public static bool CanBeToken( string Word )
		{
			if (Word == "" || Word == "*" || "(?#".IndexOf(Word[0]) >= 0)
			{
				return false;
			}
			foreach (char c in Word)
			{
				if (char.IsWhiteSpace(c) || c == '"' || c == '|' || c == ':')
				{
					return false;
				}
			}
			return true;
		}

		#endregion
	}
}
