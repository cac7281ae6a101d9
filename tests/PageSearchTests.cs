/*
 * Checks PageSearch's filter language and its results against the pages SearchFixture builds once
 * for the whole class, since xunit shares a class fixture across its tests. Filter text parses
 * into OneSearchDescriptor segments split by "|". Each segment holds a source, free words, field
 * criteria, a page type, categories and order keys, and CreateFilterString writes them back as
 * text. Search runs Init with Apple pie as the active page and Due as the sort field;
 * GetBlockOfPages returns the pages found.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using RenriLix.Data;
using Xunit;

namespace RenriLix.Tests
{
	/// <summary>
	/// A file with a page type Task (fields Cost, Subject, Due, Done) and four user pages:
	/// Apple pie (Task, cost 10, due today, done, category Food, links to Cherry, recent),
	/// Banana (Task, cost 9, due 2008-01-02, not done, old, a favorite), Cherry (Task, cost 10,
	/// due tomorrow, no Done field, recent) and Notebook (Note, notes "apple tree").
	/// </summary>
	public class SearchFixture : IDisposable
	{
		/// <summary>
		/// The fixture owns the workspace, so disposing it removes the database file and the
		/// registry key.
		/// </summary>
		public readonly TestWorkspace Test = new TestWorkspace();
		public readonly PageDatabase Db;
		public readonly Page Apple, Banana, Cherry, Notebook;

		public SearchFixture()
		{
			Db = Test.Open();
			Page Task = Db.CreateNewPage(PagePurpose.PageType, null);
			Task.SetName("Task", false);
			// The search results show Task pages named from their Subject field. Cost and Subject
			// come first in the layout, and these are the fields that #DA and #AD order by.
			Task.SetLayout("<Page NameFormat=\"{subject}\">Cost <EditNumber Name=\"Cost\"/> <EditText Name=\"Subject\"/> <EditDate Name=\"Due\"/> <EditCheck Name=\"Done\"/></Page>");
			Apple = NewTask(Task, "Apple pie", "10", DateTime.Today, "True");
			Banana = NewTask(Task, "Banana", "9", new DateTime(2008, 1, 2), "False");
			// Cherry gets no Done field, yet "(Task) done:=False" still finds it alongside Banana.
			Cherry = NewTask(Task, "Cherry", "10", DateTime.Today.AddDays(1), null);
			Notebook = Db.CreateNewPage(PagePurpose.User, null);
			Notebook.GetField("Subject", "", false).SetValue("Notebook", PageFieldType.Text);
			Notebook.GetField("Notes", "", false).SetValue("an apple tree", PageFieldType.Text);

			Category Food = Db.CreateNewCategory();
			Food.Name = "Food";
			Apple.LinkCategory(Food);
			Apple.LinkPage(Cherry);
			Db.GetHomePage().LinkPage(Banana);
			// Cherry is added before Apple pie, so the recent list reads Apple pie, Cherry, most
			// recent first.
			Db.AddRecentPage(Cherry);
			Db.AddRecentPage(Apple);
			// Banana's Updated time is set one day past DaysAgoToArchive, so ?Old finds Banana and
			// only Banana.
			Db.DbExecute("UPDATE Pages SET Updated = @Updated WHERE DataId = @DataId", true,
				new SqlCeParameter("@Updated", DateTime.Now.AddDays(-Db.Config.DaysAgoToArchive - 1)),
				new SqlCeParameter("@DataId", Banana.DataId));
		}

		Page NewTask( Page Task, string Subject, string Cost, DateTime Due, string Done )
		{
			Page p = Db.CreateNewPage(PagePurpose.User, Task);
			p.GetField("Subject", "", false).SetValue(Subject, PageFieldType.Text);
			p.GetField("Cost", "", false).SetValue(Cost, PageFieldType.Number);
			// Dates are stored as current-culture short dates; this is why SearchFindsPages
			// rewrites 1/1/2000 in that same form.
			p.GetField("Due", "", false).SetValue(Due.ToShortDateString(), PageFieldType.Date);
			if (Done != null)
			{
				p.GetField("Done", "", false).SetValue(Done, PageFieldType.Bool);
			}
			return p;
		}

		public PageSearch Search( string Filter, SetSort Sort = SetSort.Default )
		{
			// Id 0 lets PageSearch pick an id of its own, as PagesComeInBlocks checks.
			PageSearch s = new PageSearch(Db, 0);
			s.Init(SetSource.Pages, Apple, Filter, Sort, "Due");
			return s;
		}

		public static string Names( Page[] Pages )
		{
			List<string> Names = new List<string>();
			foreach (Page p in Pages)
			{
				Names.Add(p.Name);
			}
			return string.Join(",", Names.ToArray());
		}

		public void Dispose()
		{
			Test.Dispose();
		}
	}

	public class PageSearchTests : IClassFixture<SearchFixture>
	{
		readonly SearchFixture F;

		public PageSearchTests( SearchFixture Fixture )
		{
			F = Fixture;
		}

		static PageSearch.OneSearchDescriptor[] Parse( PageDatabase Db, string Filter, SetSource Default )
		{
			PageSearch.OneSearchDescriptor[] Searches = null;
			// ParseFilter returns false and leaves Searches null on text it cannot read, so this
			// helper fails the test with the filter as its message.
			Assert.True(PageSearch.ParseFilter(Db, Filter, Default, ref Searches), Filter);
			Assert.NotEmpty(Searches);
			return Searches;
		}

		[Theory]
		// sources
		[InlineData("?Links ")]
		[InlineData("?Recent ")]
		[InlineData("?Favorites ")]
		[InlineData("?Old ")]
		[InlineData("?PageTypes ")]
		[InlineData("?Page ")]
		[InlineData("* dog ")]
		// free words and phrases
		[InlineData("dog \"big cat\" \"a:b\" \"?x\" ")]
		// field criteria, operators as the menus write them
		[InlineData("subject:=abc* subject:=*abc :{today} \"due date\":>=1/2/2008 notes:\"=big dog\" done:=True ")]
		// order
		[InlineData("#AD ")]
		// segments
		[InlineData("?Recent dog | * #DA | ")]
		public void FilterTextRoundTrips( string Filter )
		{
			// Parsing with a null database and no default source, each filter must be written back
			// exactly, including the space after every token.
			Assert.Equal(Filter, PageSearch.CreateFilterString(null, Parse(null, Filter, SetSource.None)));
		}

		[Fact]
		public void ParseFillsDescriptors()
		{
			// Keywords are read regardless of case and field names are lowercased. Both subject
			// values collect under one key in order. #da gives the order keys false, true. The
			// trailing | opens a second, empty segment.
			PageSearch.OneSearchDescriptor[] s = Parse(null, " ?links  dog  Subject:\"=big dog\" subject:<>x #da|", SetSource.Pages);
			Assert.Equal(2, s.Length);
			Assert.Equal(SetSource.ActivePageLinks, s[0].Src);
			Assert.Equal(new[] { "dog" }, s[0].NonSpecificFieldCriteria);
			Assert.Equal(new[] { "=big dog", "<>x" }, s[0].SpecificFieldCriteria["subject"]);
			Assert.Equal(new[] { false, true }, s[0].OrderKeys);
			Assert.Null(s[0].TemplateCriteria);
			Assert.Null(s[0].CategoryCriteria);
			// An empty segment takes the default source and has no criteria.
			Assert.Equal(SetSource.Pages, s[1].Src);
			Assert.True(s[1].NonSpecificFieldCriteria == null && s[1].SpecificFieldCriteria == null && s[1].OrderKeys == null);

			Assert.Equal(SetSource.None, Parse(null, "", SetSource.None)[0].Src);
			// "* " is all pages even with no default, and a lone all-pages writes nothing.
			PageSearch.OneSearchDescriptor[] All = Parse(null, "* ", SetSource.None);
			Assert.Equal(SetSource.Pages, All[0].Src);
			Assert.Equal("", PageSearch.CreateFilterString(null, All));
		}

		[Theory]
		[InlineData("\"open")]
		[InlineData("(Task")]
		[InlineData("?Nowhere")]
		[InlineData("#XY")]
		[InlineData("subject:")]
		public void UnreadableFilterFails( string Filter )
		{
			PageSearch.OneSearchDescriptor[] Searches = null;
			// An open quote, an unclosed parenthesis, an unknown source, unknown order letters and
			// a field with no value each fail.
			Assert.False(PageSearch.ParseFilter(null, Filter, SetSource.Pages, ref Searches));
			Assert.Null(Searches);
		}

		[Theory]
		[InlineData("dog", true)]
		[InlineData("big dog", false)]
		[InlineData("", false)]
		[InlineData("*", false)]
		[InlineData("(x)", false)]
		[InlineData("?x", false)]
		[InlineData("a:b", false)]
		[InlineData("a|b", false)]
		public void CanBeToken( string Word, bool Expected )
		{
			// Only a single bare word qualifies. A space, emptiness, *, parentheses, ?, a colon or
			// | each rule it out.
			Assert.Equal(Expected, PageSearch.CanBeToken(Word));
		}

		[Fact]
		public void NamesInParenthesesArePageTypesOrCategories()
		{
			// With a database, FOOD matches the Food category and is kept lowercased, while the
			// page-type slot ends up holding Nothing, not Task. Writing it back puts the * source
			// first.
			PageSearch.OneSearchDescriptor s = Parse(F.Db, "(Task) (FOOD) (Nothing)", SetSource.Pages)[0];
			Assert.Equal("Nothing", s.TemplateCriteria);
			Assert.Equal(new[] { "food" }, s.CategoryCriteria);
			s.TemplateCriteria = "Task";
			Assert.Equal("* (Task) (food) ", PageSearch.CreateFilterString(F.Db, new[] { s }));
		}

		[Theory]
		// sources, in name order (recent pages most recent first); the active page is Apple pie
		[InlineData("", "Apple pie,Banana,Cherry,Notebook")]
		[InlineData("?Links", "Cherry")]
		[InlineData("?Favorites", "Banana")]
		[InlineData("?Recent", "Apple pie,Cherry")]
		[InlineData("?Old", "Banana")]
		[InlineData("?PageTypes task", "Task")]
		[InlineData("?Page", "Apple pie")]
		[InlineData("?Favorites | ?Recent | (food)", "Banana,Apple pie,Cherry")]
		// page type, category, free words
		[InlineData("(Task)", "Apple pie,Banana,Cherry")]
		[InlineData("(food)", "Apple pie")]
		[InlineData("(Nothing)", "")]
		[InlineData("APPLE", "Apple pie,Notebook")]
		[InlineData("\"apple tree\"", "Notebook")]
		[InlineData("apple pie", "Apple pie")]
		// field criteria
		[InlineData("subject:\"kiwi pie\"", "Apple pie")]
		[InlineData("subject:=banana", "Banana")]
		[InlineData("(Task) subject:<>banana", "Apple pie,Cherry")]
		[InlineData("subject:=ban*", "Banana")]
		[InlineData("subject:=*rry", "Cherry")]
		[InlineData("subject:=*PLE*", "Apple pie")]
		[InlineData(":=banana", "Banana")]
		[InlineData("cost:>9", "Apple pie,Cherry")]
		[InlineData("cost:<=9.5", "Banana")]
		[InlineData("done:=True", "Apple pie")]
		[InlineData("(Task) done:=False", "Banana,Cherry")]
		[InlineData("due:{today}", "Apple pie")]
		[InlineData("due:>{today}", "Cherry")]
		[InlineData("due:<{today} due:>=1/1/2000", "Banana")]
		// order by the page type's first two fields (Cost, Subject)
		[InlineData("(Task) #DA", "Apple pie,Cherry,Banana")]
		[InlineData("(Task) #AD", "Banana,Cherry,Apple pie")]
		public void SearchFindsPages( string Filter, string Expected )
		{
			// The date is rewritten in current-culture form, so it parses the same way as the
			// dates NewTask stored.
			if (Filter.Contains("1/1/2000"))
			{
				Filter = Filter.Replace("1/1/2000", new DateTime(2000, 1, 1).ToShortDateString());
			}
			using (PageSearch s = F.Search(Filter))
			{
				Assert.Equal(Expected, SearchFixture.Names(s.GetBlockOfPages()));
			}
		}

		[Fact]
		public void SortFieldOrdersAllSegments()
		{
			// The sort field is Due. Descending gives Cherry (tomorrow), Apple pie (today), then
			// Banana (2008). Ascending orders the pages of all three segments together: Banana,
			// Apple pie, Cherry.
			Assert.Equal("Cherry,Apple pie,Banana", SearchFixture.Names(F.Search("(Task)", SetSort.NoteFieldDescending).GetBlockOfPages()));
			Assert.Equal("Banana,Apple pie,Cherry", SearchFixture.Names(F.Search("?Links | ?Favorites | ?Page", SetSort.NoteFieldAscending).GetBlockOfPages()));
		}

		[Fact]
		public void PagesComeInBlocks()
		{
			PageSearch s = new PageSearch(F.Db, 0);
			Assert.NotEqual(0, s.SearchId);
			Assert.Equal(4242, new PageSearch(F.Db, 4242).SearchId);
			Assert.False(s.IsInited);
			s.Init(SetSource.Pages, null, "", SetSort.Default, null);
			Assert.True(s.IsInited);
			// A block size of 3 over 4 pages gives 2 blocks, holding 3 pages and 1; index 2 is
			// past the end and returns no pages. Here, size 0 gives 4 blocks.
			s.SetBlockSize(3);
			Assert.Equal(4, s.PageCount);
			Assert.Equal(2, s.BlockCount);
			Assert.Equal("Apple pie", s.GetFirstPage().Name);
			Assert.Equal(3, s.GetBlockOfPages().Length);
			s.BlockIndex = 1;
			Assert.Equal("Notebook", SearchFixture.Names(s.GetBlockOfPages()));
			s.BlockIndex = 2;
			Assert.Empty(s.GetBlockOfPages());
			s.SetBlockSize(0);
			Assert.Equal(4, s.BlockCount);

			// Disposed, it is empty and can be set up again.
			s.Dispose();
			Assert.False(s.IsInited);
			Assert.Equal(0, s.BlockCount);
			Assert.Null(s.GetFirstPage());
			// After Dispose, Init accepts the unknown source ?Nowhere and ends inited with zero
			// pages, rather than failing as ParseFilter does.
			s.Init(SetSource.Pages, null, "?Nowhere", SetSort.Default, null);
			Assert.True(s.IsInited);
			Assert.Equal(0, s.PageCount);
		}

		static string ReadSelected( PageDatabase Db, params PageSearch[] Searches )
		{
			List<string> Names = new List<string>();
			// Each row holds a page Guid in column 0. The names are sorted, so the result does not
			// depend on the order in which the reader returns rows.
			using (SqlCeDataReader Rdr = PageSearch.GetCombinedSelectedSearchResultsReader(Db, Searches))
			{
				while (Rdr.Read())
				{
					Names.Add(Db.RequestPage(Rdr.GetGuid(0)).Name);
				}
			}
			Names.Sort();
			return string.Join(",", Names.ToArray());
		}

		[Fact]
		public void SelectionIsReadOnceAcrossSearches()
		{
			PageSearch All = F.Search("");
			PageSearch Tasks = F.Search("(Task)");
			All.SetPageSelected(F.Apple, true);
			All.SetPageSelected(F.Notebook, true);
			All.SetPageSelected(F.Banana, true);
			All.SetPageSelected(F.Banana, false);
			Tasks.SetAllPagesSelected(true);
			Tasks.SetPageSelected(F.Notebook, true);
			Assert.True(All.IsPageSelected(F.Notebook));
			Assert.False(All.IsPageSelected(F.Banana));
			Assert.Equal(2, All.GetSelectedPageCount());
			Assert.Equal(3, Tasks.GetSelectedPageCount());
			// All has Apple pie and Notebook selected; Tasks has its 3 task pages, and its call on
			// Notebook, which is not a task, is not counted. Apple pie appears once although both
			// searches selected it.
			Assert.Equal("Apple pie,Banana,Cherry,Notebook", ReadSelected(F.Db, All, Tasks));

			// Uninit(true) drops the selection of Tasks. After All is cleared nothing is read, and
			// with no searches at all the result is also empty.
			Tasks.Uninit(true);
			Assert.Equal(0, Tasks.GetSelectedPageCount());
			Assert.Equal("Apple pie,Notebook", ReadSelected(F.Db, All, Tasks));
			All.SetAllPagesSelected(false);
			Assert.Equal("", ReadSelected(F.Db, All, Tasks));
			Assert.Equal("", ReadSelected(F.Db));
		}
	}
}
