/*
 * Exercises the page store of a PageDatabase opened from a TestWorkspace: each test opens a new
 * file, creates pages, fields, links, categories or layouts, and checks what is read back, often
 * after ClearPageCache so values come from the file rather than from cached Page objects. Layouts
 * go through Page.TestXmlLayout, which throws with a message naming the part it rejects. Template
 * import reads the templates on disk, flattens their dependents and imports them twice to show
 * that the second import adds nothing. Read-only behaviour is reached by setting the workspace
 * key's EvaluationStart back in time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using RenriLix.Data;
using Xunit;

namespace RenriLix.Tests
{
	/// <summary>
	/// Pages, fields, page types, links, layouts and template import, on new files made by the
	/// workspace (TestWorkspace in DatabaseTests.cs).
	/// </summary>
	public class PageTests
	{
		[Fact]
		public void NewFileHoldsHomePageAndPageTypes()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				// A new file holds exactly these three page types, returned in this order, and the
				// default type is the same object that lookup by "Note" returns.
				Assert.Equal(new[] { "Note", "Page List", "Saved Search" }, db.GetPageTypeNames());
				Assert.Same(db.GetPageType("Note"), db.DefaultPageType);
				Assert.True(db.DefaultPageType.IsPageType);
				Assert.Null(db.GetPageType("note x"));

				Page home = db.GetHomePage();
				Assert.True(home.IsHomePage);
				Assert.False(home.IsUser);
				Assert.False(home.IsPageType);
				Assert.Equal("Home", home.Name);
				// Asking for the layout with true gives a document that keeps whitespace and whose
				// root names the home page's id in SourcePage.
				XmlDocument layout = home.GetLayoutDocument(true);
				Assert.True(layout.PreserveWhitespace);
				Assert.Equal(home.DataId.ToString(), layout.DocumentElement.GetAttribute("SourcePage"));
				foreach (string action in new[] { "CreatePageMenu", "OpenRecentPageMenu", "NavigateToPageTypes" })
					Assert.Contains("Action=\"" + action + "\"", layout.OuterXml);
				Assert.Single(layout.GetElementsByTagName("SearchBox"));
				// Every page type's layout and the home page's layout must pass TestXmlLayout,
				// which throws on anything the viewer cannot render.
				foreach (Page p in db.GetPageTypes())
					Page.TestXmlLayout(db, p.GetLayoutDocument(false).OuterXml);
				Page.TestXmlLayout(db, layout.OuterXml);
			}
		}

		[Fact]
		public void PagesAreCreatedOfATypeAndNamedFromTheirFields()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				// A null page type gives a page of the default type, which is why NameAndType
				// below ends in "(Note)".
				Page note = db.CreateNewPage(PagePurpose.User, null);
				Assert.True(note.IsUser && note.CheckExists());
				// While the cache holds the page, RequestPage returns the very same object.
				Assert.Same(note, db.RequestPage(note.DataId));
				// Passing true creates the field at once; setting Subject is enough to give the
				// page its name.
				note.GetField("Subject", "", true).SetValue("Shopping", PageFieldType.Text);
				Assert.Equal("Shopping", note.Name);
				Assert.Equal("Shopping (Note)", note.NameAndType);

				// No NameFormat: the stored name, else the Subject field.
				Page list = db.CreateNewPage(PagePurpose.User, db.GetPageType("Page List"));
				list.GetField("Subject", "", true).SetValue("Reading", PageFieldType.Text);
				Assert.Equal("Reading (Page List)", list.NameAndType);
				// SetName with false stores a name, and from then on the stored name wins over the
				// Subject field.
				list.SetName("Books", false);
				Assert.Equal("Books", list.Name);

				// After the cache is cleared, RequestPage builds a new Page, so the name checked
				// next has been read from the file.
				db.ClearPageCache();
				Page again = db.RequestPage(note.DataId);
				Assert.NotSame(note, again);
				Assert.Equal("Shopping", again.Name);

				// An unknown id still yields a Page object rather than null, but it does not
				// exist, has no purpose and is not known to HasPage.
				Page missing = db.RequestPage(Guid.NewGuid());
				Assert.False(missing.CheckExists() || missing.IsPageType || missing.IsUser || missing.IsHomePage);
				Assert.False(db.HasPage(missing.DataId));
			}
		}

		/// <summary>
		/// Each field type must come back with the same value and type after a cache clear,
		/// including the CR LF inside text and a Binary value that is only a file name.
		/// </summary>
		[Theory]
		[InlineData(PageFieldType.Text, "hello\r\nworld")]
		[InlineData(PageFieldType.Date, "2024-05-06")]
		[InlineData(PageFieldType.Time, "13:45")]
		[InlineData(PageFieldType.DateTime, "2024-05-06 13:45")]
		[InlineData(PageFieldType.Number, "42")]
		[InlineData(PageFieldType.Bool, "True")]
		[InlineData(PageFieldType.Binary, "photo.png")]
		public void FieldsOfEachTypeAreStoredAndReadBack( PageFieldType type, string value )
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				Page p = db.CreateNewPage(PagePurpose.User, null);
				Field f = p.GetField("Value", "", false);
				f.SetValue(value, type);
				Assert.True(f.IsCreated);

				db.ClearPageCache();
				// "VALUE" finds the field created as "Value", so field names match without regard
				// to case.
				Field read = db.RequestPage(p.DataId).GetField("VALUE");
				Assert.Equal(value, read.Value);
				Assert.Equal(type, read.FieldType);
				Assert.Equal(f.DataId, read.DataId);
				// Field indexes count from 1: index 1 is the page's only field.
				Assert.Equal(f.DataId, db.RequestPage(p.DataId).GetField(1).DataId);
			}
		}

		[Fact]
		public void MissingFieldsArePlaceholdersUntilSet()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				Page p = db.CreateNewPage(PagePurpose.User, null);
				Assert.Null(p.GetField("Colour"));
				Assert.Null(p.GetField(1));

				// With a default and false, GetField returns a placeholder that holds the default
				// but is not created, so GetFields does not list it yet.
				Field placeholder = p.GetField("Colour", "red", false);
				Assert.False(placeholder.IsCreated);
				Assert.Equal("red", placeholder.Value);
				Assert.Empty(p.GetFields());

				Field created = p.GetField("Size", "big", true);
				Assert.True(created.IsCreated);
				// Setting the placeholder creates it after Size, and GetFields returns fields in
				// creation order: Size, then Colour, with Colour at index 2.
				placeholder.SetValue("blue", PageFieldType.Text);
				Assert.NotEqual(created.DataId, placeholder.DataId);

				Field[] fields = p.GetFields();
				Assert.Equal(new[] { "Size", "Colour" }, Array.ConvertAll(fields, f => f.Name));
				Assert.Equal(new[] { "big", "blue" }, Array.ConvertAll(fields, f => f.Value));
				Assert.Equal("Colour", p.GetField(2).Name);
				// For a field that exists, the default "x" is ignored and the stored "big" is
				// returned, even with a name in another case.
				Assert.Equal("big", p.GetField("size", "x", false).Value);
			}
		}

		[Fact]
		public void FileFieldKeepsItsLargeObjectAndInlineBytes()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				Page p = db.CreateNewPage(PagePurpose.User, null);
				string source = Path.Combine(t.Folder, "in.bin"), copy = Path.Combine(t.Folder, "out.bin");
				// The generator's fixed seed of 1 gives the same 70000 bytes on every run.
				byte[] bytes = new byte[70000];
				new Random(1).NextBytes(bytes);
				File.WriteAllBytes(source, bytes);

				// As the viewer does: the large object of a field that does not exist yet.
				Field f = p.GetField("Attachment", "", false);
				// Loading a file into the large object of a placeholder creates the field as
				// Binary, with the file's name as its value.
				Assert.False(f.GetHasAssociatedLob());
				f.GetAssociatedLob().LoadFromFile(source);
				Assert.True(f.IsCreated);
				Field read = p.GetField("Attachment");
				Assert.Equal(PageFieldType.Binary, read.FieldType);
				Assert.Equal("in.bin", read.Value);
				Assert.True(read.GetHasAssociatedLob());
				read.GetAssociatedLob().SaveToFile(copy);
				Assert.Equal(bytes, File.ReadAllBytes(copy));

				// After the large object is deleted, SetBinary keeps three bytes in the field
				// itself; SetBinary with "" and null then clears both the bytes and the value.
				read.DeleteAssociatedLob();
				Assert.False(read.GetHasAssociatedLob());
				read.SetBinary("small.bin", new byte[] { 1, 2, 3 });
				Assert.Equal(new byte[] { 1, 2, 3 }, p.GetField("Attachment").GetBinary());
				read.SetBinary("", null);
				Assert.Null(p.GetField("Attachment").GetBinary());
				Assert.Equal("", p.GetField("Attachment").Value);
			}
		}

		[Fact]
		public void LinksAndCategoriesJoinPages()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				Page a = db.CreateNewPage(PagePurpose.User, null), b = db.CreateNewPage(PagePurpose.User, null);
				// Linking b twice, by page and by id, still counts as one link, and the link runs
				// one way only: b is not linked to a.
				a.LinkPage(b);
				a.LinkPage(b.DataId);
				Assert.True(a.IsLinkedPage(b));
				Assert.False(b.IsLinkedPage(a));
				Dictionary<string, object> stats = new Dictionary<string, object>();
				db.GetStatistics(stats);
				Assert.Equal(1, stats["LinkCount"]);
				a.UnlinkPage(b.DataId);
				Assert.False(a.IsLinkedPage(b));

				Category c = db.CreateNewCategory();
				Assert.False(a.HasCategory(c));
				// Linking the same category twice needs only one unlink to remove it.
				a.LinkCategory(c);
				a.LinkCategory(c);
				Assert.True(a.HasCategory(c));
				Assert.False(b.HasCategory(c));
				a.UnlinkCategory(c);
				Assert.False(a.HasCategory(c));
			}
		}

		[Fact]
		public void RecentPagesAreMostRecentFirstBoundedAndKeptWhenReadOnly()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				// Trace: adding 22 pages keeps pages[21] down to pages[2] (the cap is 20); adding
				// pages[5] again moves it to the front, pages[21] follows, and pages[0] and
				// pages[1] stay out.
				Page[] pages = new Page[22];
				for (int i = 0; i < pages.Length; i++)
					pages[i] = db.CreateNewPage(PagePurpose.User, null);
				foreach (Page p in pages)
					db.AddRecentPage(p);
				db.AddRecentPage(pages[5]);
				Page[] recent = db.GetRecentPages();
				Assert.Equal(20, recent.Length);
				Assert.Same(pages[5], recent[0]);
				Assert.Same(pages[21], recent[1]);
				Assert.DoesNotContain(pages[0], recent);

				// A reader (evaluation over) still records what it views, but creates nothing.
				t.Key.SetValue("EvaluationStart", DateTime.Now.AddDays(-40).Ticks.ToString());
				// With evaluation started 40 days ago, both the database and its pages report
				// read-only, yet the recent list is still updated while CreateNewPage returns
				// null.
				Assert.True(db.IsReadOnly && pages[1].IsReadOnly);
				pages[1].MarkAccessed();
				db.AddRecentPage(pages[1]);
				Assert.Same(pages[1], db.GetRecentPages()[0]);
				Assert.Null(db.CreateNewPage(PagePurpose.User, null));
			}
		}

		[Fact]
		public void PageTypeRenameUpdatesLayoutReferences()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				// A page created for the PageType purpose is a page type that the user page's
				// layout can name.
				Page type = db.CreateNewPage(PagePurpose.PageType, null);
				Assert.True(type.IsPageType);
				type.SetName("Task", false);
				Page user = db.CreateNewPage(PagePurpose.User, null);
				user.SetLayout("<Page>Line one\r\n<Text IfPageType=\"Task\"/>\r\n<Link Action=\"CreateOpenPage\" PageType=\"Task\" Caption=\"Task\"/></Page>");

				// Renaming with true rewrites IfPageType and PageType attributes in other layouts,
				// leaving the Caption text "Task" and the line break in the text untouched.
				type.SetName("Job", true);
				Assert.Same(type, db.GetPageType("Job"));
				Assert.Null(db.GetPageType("Task"));
				XmlDocument doc = user.GetLayoutDocument(false);
				Assert.Equal("Job", ((XmlElement)doc.GetElementsByTagName("Text")[0]).GetAttribute("IfPageType"));
				XmlElement link = (XmlElement)doc.GetElementsByTagName("Link")[0];
				Assert.Equal("Job", link.GetAttribute("PageType"));
				Assert.Equal("Task", link.GetAttribute("Caption"));
				Assert.Matches("^Line one\r?\n", doc.DocumentElement.InnerText);

				// Renaming with false leaves other layouts alone, so the user page still refers to
				// "Job".
				type.SetName("Chore", false);
				Assert.Contains("PageType=\"Job\"", user.GetLayoutDocument(false).OuterXml);
			}
		}

		[Fact]
		public void LayoutIsTheOwnElseThePageTypes()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				Page p = db.CreateNewPage(PagePurpose.User, null);
				// Each call with true builds a new XmlDocument, and a page with no layout of its
				// own gets the inner XML of its type's layout.
				XmlDocument first = p.GetLayoutDocument(true), second = p.GetLayoutDocument(true);
				Assert.NotSame(first, second);
				Assert.Equal(db.DefaultPageType.GetLayoutDocument(false).DocumentElement.InnerXml, first.DocumentElement.InnerXml);
				// With false, the borrowed layout carries an empty SourcePage.
				Assert.Equal("", p.GetLayoutDocument(false).DocumentElement.GetAttribute("SourcePage"));

				// The page's own layout keeps its whitespace, so the root's first child is a
				// whitespace node, and the root names the page in SourcePage.
				p.SetLayout("<Page>\r\n  <Text Caption=\"own\"/>\r\n</Page>");
				XmlDocument own = p.GetLayoutDocument(true);
				Assert.True(own.PreserveWhitespace);
				Assert.Equal(XmlNodeType.Whitespace, own.DocumentElement.FirstChild.NodeType);
				Assert.Equal(p.DataId.ToString(), own.DocumentElement.GetAttribute("SourcePage"));
				Assert.True(Page.GetXmlLayout(db, "<Page> <Break/> </Page>").PreserveWhitespace);
			}
		}

		[Fact]
		public void TestXmlLayoutAcceptsTheViewersOwnLayouts()
		{
			// Collects DataViewerControl's private static string constants whose names contain
			// LAYOUT or LINK, fills {0} with a new id and {1} with text, and wraps each in a Page
			// root so a layout with two roots still parses; the count check fails if fewer than
			// eight are found.
			int count = 0;
			foreach (FieldInfo f in typeof(DataViewerControl).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			{
				if (f.IsLiteral && f.FieldType == typeof(string) && (f.Name.Contains("LAYOUT") || f.Name.Contains("LINK")))
				{
					// Formatted ones get a page id and a text; ADVANCED_SEARCH_LAYOUT has two roots.
					string layout = ((string)f.GetRawConstantValue()).Replace("{0}", Guid.NewGuid().ToString()).Replace("{1}", "text");
					Page.TestXmlLayout(null, "<Page>" + layout + "</Page>");
					count++;
				}
			}
			Assert.True(count >= 8);
		}

		[Theory]
		[InlineData("<Page><Text></Page>", "")]
		[InlineData("<Page><Bogus/></Page>", "Bogus")]
		[InlineData("<Page><Link Action=\"Fly\"/></Page>", "Fly")]
		[InlineData("<Page><Search Source=\"Nowhere\"/></Page>", "Nowhere")]
		[InlineData("<Page SourcePage=\"abc\"/>", "abc")]
		[InlineData("<Page><Link Action=\"NavigateToPageOfId\" PageId=\"12\"/></Page>", "12")]
		[InlineData("<Page><Search Block=\"x1\"/></Page>", "x1")]
		[InlineData("<Page><Search SearchId=\"1.5\"/></Page>", "1.5")]
		[InlineData("<Page><FieldText Name=\"2a\"/></Page>", "2a")]
		public void TestXmlLayoutRejectsWhatTheViewerCannotRender( string layout, string shown )
		{
			// Any exception type is accepted; its message must contain the part shown for that
			// layout, and "" accepts any message for the malformed XML.
			Exception e = Assert.ThrowsAny<Exception>(() => Page.TestXmlLayout(null, layout));
			Assert.Contains(shown, e.Message);
		}

		[Fact]
		public void ShippedTemplatesImportOnce()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				// The templates lie beside the built program, not beside xunit's shadow copy.
				t.Workspace.Init(t.Key, new Uri(typeof(AppWorkspace).Assembly.CodeBase).LocalPath);
				List<Template> all = new List<Template>();
				foreach (Template top in t.Workspace.GetOnDiskTemplates())
					AddWithDependents(top, all);
				// The list must include a template with a purpose and one with dependents, so both
				// kinds go through the import.
				Assert.Contains(all, x => x.Purpose != "");
				Assert.Contains(all, x => x.DependentTemplates != null);
				foreach (Template x in all)
					Assert.False(db.HasPage(new Guid(x.DataId)));

				// Importing creates a page under each template's DataId, along with the page
				// types, data lists and categories that the checks below read.
				db.ImportData(all.ToArray());
				foreach (Template x in all)
					Assert.True(db.HasPage(new Guid(x.DataId)));
				Page contact = db.GetPageType("Contact");
				Assert.NotNull(db.GetPageType("To Do"));
				Page jane = db.RequestPage(new Guid(all.Find(x => x.Name == "Sample contact").DataId));
				Assert.Equal("Jane Example (Contact)", jane.NameAndType);
				Assert.Contains("Work", db.GetDataList("Contact Groups").GetContentAsArray());
				Assert.Equal("High\r\nNormal\r\nLow", db.GetDataList("Priorities").Contents);
				Category people = Array.Find(db.GetCategories(), c => c.Name == "People");
				Assert.True(jane.HasCategory(people));
				foreach (Page type in db.GetPageTypes())
					Page.TestXmlLayout(db, type.GetLayoutDocument(false).OuterXml);

				// A second import of the same templates must leave all five counts unchanged; the
				// templates carry exactly one link.
				Dictionary<string, object> before = new Dictionary<string, object>(), after = new Dictionary<string, object>();
				db.GetStatistics(before);
				db.ImportData(all.ToArray());
				db.GetStatistics(after);
				foreach (string key in new[] { "PageCount", "FieldCount", "LinkCount", "CategoryCount", "ListCount" })
					Assert.Equal(before[key], after[key]);
				Assert.Equal(1, before["LinkCount"]);
			}
		}

		/// <summary>
		/// Adds t and then, recursively, each of its dependents, giving a depth-first list with
		/// each parent before its children.
		/// </summary>
		static void AddWithDependents( Template t, List<Template> all )
		{
			all.Add(t);
			if (t.DependentTemplates != null)
				foreach (Template d in t.DependentTemplates)
					AddWithDependents(d, all);
		}
	}
}
