using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Xml;

namespace RenriLix.Data
{
	public partial class PageDatabase
	{
		/// <summary>
		/// How many pages GetRecentPages remembers.
		/// </summary>
		const int MAX_RECENT_PAGES = 20;

		/// <summary>
		/// Page types are the pages whose Purpose has the PageType bit (PageType, SystemPageType);
		/// Unknown has every bit and is excluded.
		/// </summary>
		const string PAGE_TYPE_CONDITION = "(Purpose <> @Unknown) AND ((Purpose & @PageTypeBit) <> 0)";

		#region Layouts of a new file

		/// <summary>
		/// The default page type (PagePurpose.SystemPageType): a subject and notes.
		/// </summary>
		const string DEFAULT_PAGE_TYPE_NAME = "Note";
		const string DEFAULT_PAGE_TYPE_LAYOUT = "<Page NameFormat=\"{subject}\">Subject: <EditText Name=\"Subject\" />\r\nNotes:\r\n<EditTextLinesBig Name=\"Notes\" />\r\n</Page>";

		/// <summary>
		/// The start page: create a page, open a recent one, the page types, and a search.
		/// </summary>
		const string HOME_PAGE_NAME = "Home";
		const string HOME_PAGE_LAYOUT = "<Page>\r\n<Link Action=\"CreatePageMenu\" Caption=\"Create a new page\" />\r\n<Link Action=\"OpenRecentPageMenu\" Caption=\"Open a recent page\" />\r\n<Link Action=\"NavigateToPageTypes\" Caption=\"Page types\" />\r\n<Divider />Search for pages:\r\n<SearchBox />\r\n<Search BlockSize=\"10\">\r\n-> <FieldLink Name=\"@NameAndType\" Action=\"OpenActivePage\" />\r\n</Search>\r\n</Page>";

		/// <summary>
		/// The page types the viewer asks for by name for new page lists and saved searches, with
		/// the viewer's own layouts for them (LAYOUT_FOR_PAGE_LIST formatted, as its doubled braces
		/// ask, and LAYOUT_FOR_SAVED_SEARCH as it stands).
		/// </summary>
		const string PAGE_LIST_NAME = "Page List";
		const string SAVED_SEARCH_NAME = "Saved Search";

		#endregion

		/// <summary>
		/// One Page per DataId, so that pages compare by reference.
		/// </summary>
		readonly Dictionary<Guid, Page> mPageCache = new Dictionary<Guid, Page>();

		/// <summary>
		/// The cached handle, also for a page that does not exist (CheckExists tells).
		/// </summary>
		public Page RequestPage( Guid DataId )
		{
			Page Result;
			if (!mPageCache.TryGetValue(DataId, out Result))
			{
				Result = new Page(this, DataId);
				mPageCache[DataId] = Result;
			}
			return Result;
		}

		public bool HasPage( Guid DataId )
		{
			return DbExecuteScalar("SELECT Purpose FROM Pages WHERE (DataId = @DataId)",
				new SqlCeParameter("@DataId", DataId)) != null;
		}

		/// <summary>
		/// Drops the cached pages, so the next request reads them again.
		/// </summary>
		public void ClearPageCache()
		{
			mPageCache.Clear();
		}

		/// <summary>
		/// Null in a read-only database. A page that is not a page type gets DefaultPageType when
		/// PageType is null.
		/// </summary>
		public Page CreateNewPage( PagePurpose Purpose, Page PageType )
		{
			if (IsReadOnly)
			{
				return null;
			}
			if (PageType == null && (Purpose & PagePurpose.PageType) == 0)
			{
				PageType = DefaultPageType;
			}
			Guid DataId = Guid.NewGuid();
			InsertPage(DataId, "", Purpose, PageType == null ? Guid.Empty : PageType.DataId, "", PageFlags.None);
			return RequestPage(DataId);
		}

		void InsertPage( Guid DataId, string Name, PagePurpose Purpose, Guid PageTypeId, string Layout, PageFlags Flags )
		{
			DateTime Now = DateTime.Now;
			DbExecute("INSERT INTO Pages (DataId, Name, Purpose, PageTypeId, Layout, Flags, Created, Updated) VALUES (@DataId, @Name, @Purpose, @PageTypeId, @Layout, @Flags, @Created, @Updated)", true,
				new SqlCeParameter("@DataId", DataId),
				new SqlCeParameter("@Name", Name),
				new SqlCeParameter("@Purpose", (int)Purpose),
				new SqlCeParameter("@PageTypeId", PageTypeId == Guid.Empty ? (object)DBNull.Value : PageTypeId),
				new SqlCeParameter("@Layout", Layout),
				new SqlCeParameter("@Flags", (int)Flags),
				new SqlCeParameter("@Created", Now),
				new SqlCeParameter("@Updated", Now));
		}

		/// <summary>
		/// The pages of a query whose first column is a page DataId, in its order.
		/// </summary>
		Page[] ReadPages( string Sql, params SqlCeParameter[] Parameters )
		{
			List<Page> Pages = new List<Page>();
			try
			{
				Begin();
				using (SqlCeDataReader Rdr = DbExecuteReader(Sql, Parameters))
				{
					while (Rdr.Read())
					{
						Pages.Add(RequestPage(Rdr.GetGuid(0)));
					}
				}
			}
			finally
			{
				End();
			}
			return Pages.ToArray();
		}

		SqlCeParameter[] PageTypeParameters()
		{
			return new SqlCeParameter[] {
				new SqlCeParameter("@Unknown", (int)PagePurpose.Unknown),
				new SqlCeParameter("@PageTypeBit", (int)PagePurpose.PageType)
			};
		}

		/// <summary>
		/// The page type of exactly that name, or null.
		/// </summary>
		public Page GetPageType( string Name )
		{
			List<SqlCeParameter> Parameters = new List<SqlCeParameter>(PageTypeParameters());
			Parameters.Add(new SqlCeParameter("@Name", Name));
			Page[] Pages = ReadPages("SELECT DataId FROM Pages WHERE (Name = @Name) AND " + PAGE_TYPE_CONDITION, Parameters.ToArray());
			return Pages.Length > 0 ? Pages[0] : null;
		}

		/// <summary>
		/// By name.
		/// </summary>
		public Page[] GetPageTypes()
		{
			return ReadPages("SELECT DataId FROM Pages WHERE " + PAGE_TYPE_CONDITION + " ORDER BY Name", PageTypeParameters());
		}

		public string[] GetPageTypeNames()
		{
			List<string> Names = new List<string>();
			GetPageTypeNames(Names);
			return Names.ToArray();
		}

		/// <summary>
		/// Appends the names, sorted, to Names.
		/// </summary>
		public void GetPageTypeNames( List<string> Names )
		{
			foreach (Page PageType in GetPageTypes())
			{
				Names.Add(PageType.Name);
			}
		}

		/// <summary>
		/// The page type with PagePurpose.SystemPageType, which a new file holds.
		/// </summary>
		public Page DefaultPageType
		{
			get
			{
				Page[] Pages = ReadPages("SELECT DataId FROM Pages WHERE (Purpose = @Purpose)",
					new SqlCeParameter("@Purpose", (int)PagePurpose.SystemPageType));
				return Pages.Length > 0 ? Pages[0] : null;
			}
		}

		/// <summary>
		/// The page with PagePurpose.Home, or null.
		/// </summary>
		public Page GetHomePage()
		{
			Page[] Pages = ReadPages("SELECT DataId FROM Pages WHERE (Purpose = @Purpose)",
				new SqlCeParameter("@Purpose", (int)PagePurpose.Home));
			return Pages.Length > 0 ? Pages[0] : null;
		}

		#region Recent Pages

		/// <summary>
		/// Most recent first; pages deleted since are left out.
		/// </summary>
		public Page[] GetRecentPages()
		{
			return ReadPages("SELECT RecentPages.PageId FROM RecentPages INNER JOIN Pages ON (Pages.DataId = RecentPages.PageId) ORDER BY RecentPages.Accessed DESC");
		}

		/// <summary>
		/// Puts Page first in the recent pages, keeping the newest MAX_RECENT_PAGES. Called when a
		/// page is viewed, read-only databases included.
		/// </summary>
		public void AddRecentPage( Page Page )
		{
			try
			{
				Begin();
				DbExecute("DELETE FROM RecentPages WHERE (PageId = @PageId)", true,
					new SqlCeParameter("@PageId", Page.DataId));
				DbExecute("INSERT INTO RecentPages (PageId, Accessed) VALUES (@PageId, @Accessed)", true,
					new SqlCeParameter("@PageId", Page.DataId),
					new SqlCeParameter("@Accessed", DateTime.Now));

				List<Guid> Older = new List<Guid>();
				using (SqlCeDataReader Rdr = DbExecuteReader("SELECT PageId FROM RecentPages ORDER BY Accessed DESC"))
				{
					for (int Count = 0; Rdr.Read(); Count++)
					{
						if (Count >= MAX_RECENT_PAGES)
						{
							Older.Add(Rdr.GetGuid(0));
						}
					}
				}
				foreach (Guid PageId in Older)
				{
					DbExecute("DELETE FROM RecentPages WHERE (PageId = @PageId)", true,
						new SqlCeParameter("@PageId", PageId));
				}
			}
			finally
			{
				End();
			}
		}

		#endregion

		/// <summary>
		/// In every stored layout, sets each element attribute AttributeName that is OldValue to
		/// NewValue. Runs in the caller's transaction and throws on failure.
		/// </summary>
		public void UpdatePagesWithLayoutAttribute( string AttributeName, string OldValue, string NewValue )
		{
			try
			{
				Begin();
				Dictionary<Guid, string> Layouts = new Dictionary<Guid, string>();
				using (SqlCeDataReader Rdr = DbExecuteReader("SELECT DataId, Layout FROM Pages"))
				{
					while (Rdr.Read())
					{
						if (!Rdr.IsDBNull(1) && Rdr.GetString(1) != "")
						{
							Layouts[Rdr.GetGuid(0)] = Rdr.GetString(1);
						}
					}
				}
				foreach (KeyValuePair<Guid, string> Layout in Layouts)
				{
					XmlDocument Doc = Page.GetXmlLayout(this, Layout.Value);
					bool Changed = false;
					foreach (XmlElement Element in Doc.GetElementsByTagName("*"))
					{
						if (Element.HasAttribute(AttributeName) && Element.GetAttribute(AttributeName) == OldValue)
						{
							Element.SetAttribute(AttributeName, NewValue);
							Changed = true;
						}
					}
					if (Changed)
					{
						DbExecute("UPDATE Pages SET Layout = @Layout WHERE (DataId = @DataId)", true,
							new SqlCeParameter("@Layout", Doc.OuterXml),
							new SqlCeParameter("@DataId", Layout.Key));
						Page Cached;
						if (mPageCache.TryGetValue(Layout.Key, out Cached))
						{
							Cached.Unload();
						}
					}
				}
			}
			finally
			{
				End();
			}
		}

		/// <summary>
		/// Writes what a new file holds: the default page type, the page types Page List and Saved
		/// Search, and the home page. Called once on a new, open database.
		/// </summary>
		internal void CreateSystemPages()
		{
			try
			{
				Begin(true, true);
				InsertPage(Guid.NewGuid(), DEFAULT_PAGE_TYPE_NAME, PagePurpose.SystemPageType, Guid.Empty, DEFAULT_PAGE_TYPE_LAYOUT, PageFlags.DeleteProtected);
				InsertPage(Guid.NewGuid(), PAGE_LIST_NAME, PagePurpose.PageType, Guid.Empty, string.Format(DataViewerControl.LAYOUT_FOR_PAGE_LIST), PageFlags.None);
				InsertPage(Guid.NewGuid(), SAVED_SEARCH_NAME, PagePurpose.PageType, Guid.Empty, DataViewerControl.LAYOUT_FOR_SAVED_SEARCH, PageFlags.None);
				InsertPage(Guid.NewGuid(), HOME_PAGE_NAME, PagePurpose.Home, Guid.Empty, HOME_PAGE_LAYOUT, PageFlags.DeleteProtected);
			}
			catch (Exception)
			{
				AbortTransaction();
				throw;
			}
			finally
			{
				End();
			}
		}

		#region Import

		/// <summary>
		/// Imports each template's own content (not its nested templates, which come as entries of
		/// their own), in the order given, so parents come before children. All or nothing.
		/// </summary>
		public void ImportData( Template[] Templates )
		{
			// Template keeps only its file name, so each file is read again, once.
			Dictionary<string, XmlDocument> Files = new Dictionary<string, XmlDocument>();
			try
			{
				Begin(true, true);
				foreach (Template NextTemplate in Templates)
				{
					XmlDocument Doc;
					if (!Files.TryGetValue(NextTemplate.Filename, out Doc))
					{
						Doc = new XmlDocument();
						Doc.PreserveWhitespace = true;
						Doc.Load(NextTemplate.Filename);
						Files[NextTemplate.Filename] = Doc;
					}
					XmlElement Element = FindTemplateElement(Doc, NextTemplate);
					if (Element != null)
					{
						ImportTemplateElement(Element);
					}
				}
			}
			catch (Exception)
			{
				AbortTransaction();
				throw;
			}
			finally
			{
				End();
				ClearPageCache();
			}
		}

		/// <summary>
		/// The Template element of that Name and DataId.
		/// </summary>
		static XmlElement FindTemplateElement( XmlDocument Doc, Template Template )
		{
			string DataId = Template.DataId == null ? "" : Template.DataId;
			foreach (XmlElement Element in Doc.GetElementsByTagName("Template"))
			{
				if (Element.GetAttribute("Name") == Template.Name && Element.GetAttribute("DataId") == DataId)
				{
					return Element;
				}
			}
			return null;
		}

		/// <summary>
		/// The Category, List and PageData children of a Template element.
		/// </summary>
		void ImportTemplateElement( XmlElement TemplateElement )
		{
			foreach (XmlNode Child in TemplateElement.ChildNodes)
			{
				XmlElement Element = Child as XmlElement;
				if (Element == null)
				{
					continue;
				}
				// Category.Import and DataList.Import read from a reader on the element.
				XmlNodeReader Reader = new XmlNodeReader(Element);
				Reader.Read();
				switch (Element.Name)
				{
					case "Category":
						Category.Import(this, Reader);
						break;
					case "List":
						DataList.Import(this, Reader);
						break;
					case "PageData":
						ImportPage(Element);
						break;
				}
			}
		}

		/// <summary>
		/// A PageData element: attributes DataId, Name, Purpose (a PagePurpose name, default User)
		/// and PageType (the page type's DataId); children Layout (holding the layout's root
		/// element), Field (Name, Type (a PageFieldType name, default Text), the value as text),
		/// Link (ToId) and CategoryLink (CatId). A page that already exists is left as it is, so
		/// importing again adds no page twice.
		/// </summary>
		void ImportPage( XmlElement PageElement )
		{
			Guid DataId = new Guid(PageElement.GetAttribute("DataId"));
			if (HasPage(DataId))
			{
				return;
			}
			PagePurpose Purpose = PagePurpose.User;
			if (PageElement.GetAttribute("Purpose") != "")
			{
				Purpose = (PagePurpose)Enum.Parse(typeof(PagePurpose), PageElement.GetAttribute("Purpose"), true);
			}
			Guid PageTypeId = Guid.Empty;
			if (PageElement.GetAttribute("PageType") != "")
			{
				PageTypeId = new Guid(PageElement.GetAttribute("PageType"));
			}
			string Layout = "";
			XmlElement LayoutElement = PageElement["Layout"];
			if (LayoutElement != null)
			{
				foreach (XmlNode Child in LayoutElement.ChildNodes)
				{
					if (Child is XmlElement)
					{
						Layout = Child.OuterXml;
						break;
					}
				}
			}
			InsertPage(DataId, PageElement.GetAttribute("Name"), Purpose, PageTypeId, Layout, PageFlags.None);

			Page NewPage = RequestPage(DataId);
			foreach (XmlNode Child in PageElement.ChildNodes)
			{
				XmlElement Element = Child as XmlElement;
				if (Element == null)
				{
					continue;
				}
				switch (Element.Name)
				{
					case "Field":
						PageFieldType Type = PageFieldType.Text;
						if (Element.GetAttribute("Type") != "")
						{
							Type = (PageFieldType)Enum.Parse(typeof(PageFieldType), Element.GetAttribute("Type"), true);
						}
						// Stored text has CRLF line breaks, as DataList.Import does.
						NewPage.GetField(Element.GetAttribute("Name"), "", false).SetValue(Element.InnerText.Replace("\n", "\r\n"), Type);
						break;
					case "Link":
						NewPage.LinkPage(new Guid(Element.GetAttribute("ToId")));
						break;
					case "CategoryLink":
						NewPage.LinkCategory(new Category(this, new Guid(Element.GetAttribute("CatId"))));
						break;
				}
			}
		}

		#endregion
	}
}
