using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using RenriLix.Data;

namespace RenriLix
{
	partial class DataViewerControl
	{
		List<HistoryItem> mHistory = new List<HistoryItem>();
		int mCurrentHistoryIndex = -1;
		string mTargetElement;
		string mTitle;
		List<Guid> mReferencedPages = new List<Guid>();
		bool mAllowPageEditing = true;
		Dictionary<MenuItem, Page> mTargetMenuTags = new Dictionary<MenuItem, Page>();
		Dictionary<MenuItem, Category> mCategoryMenuTags = new Dictionary<MenuItem, Category>();
		int CONTROL_WIDTH, MULTILINE_EDIT_HEIGHT, MULTILINE_EDIT_HEIGHT_BIG;

		public DataViewerControl()
		{
			InitializeComponent();
			this.Disposed += new EventHandler(DataViewerControl_Disposed);
		}

		public void Init(PageDatabase Database, Font TextFont)
		{
			mDatabase = Database;
			Display.TextFont = TextFont;

			// Widths fit sample text in the display font plus two characters for the box edges.
			// 12/28/2000 23:58 is about the widest date and time.
			DateTime Sample = new DateTime(2000, 12, 28, 23, 58, 0);
			using (Graphics G = Display.CreateGraphics())
			{
				int Margin = (int)G.MeasureString("XX", TextFont).Width;
				NUMBER_CONTROL_WIDTH = (int)G.MeasureString("-0000000000.00", TextFont).Width + Margin;
				DATE_CONTROL_WIDTH = (int)G.MeasureString(Sample.ToShortDateString(), TextFont).Width + Margin;
				TIME_CONTROL_WIDTH = (int)G.MeasureString(Sample.ToShortTimeString(), TextFont).Width + Margin;
				DATETIME_CONTROL_WIDTH = (int)G.MeasureString(Sample.ToShortDateString() + " " + Sample.ToShortTimeString(), TextFont).Width + Margin;
				CONTROL_WIDTH = (int)G.MeasureString(new string('X', 20), TextFont).Width + Margin;
				EDIT_TEXT_ONELINE_CONTROL_WIDTH = CONTROL_WIDTH;
				EDIT_TEXT_MULTILINE_CONTROL_WIDTH = CONTROL_WIDTH;
				int LineHeight = (int)Math.Ceiling(TextFont.GetHeight(G));
				MULTILINE_EDIT_HEIGHT = LineHeight * 4 + Margin / 2;
				MULTILINE_EDIT_HEIGHT_BIG = LineHeight * 10 + Margin / 2;
			}
		}

		#region Saving

		/// <summary>
		/// Writes every element marked changed: Edit elements into their fields, the search box and
		/// search options into the Filter of their Search element. Returns false when a value is
		/// invalid or writing failed; the message has been shown then.
		/// </summary>
		public bool SaveData()
		{
			List<WikiPageDisplayControl.PageElement> FieldElements = new List<WikiPageDisplayControl.PageElement>();
			// Search elements in the order their changes were met, each with its changed elements.
			List<XmlElement> Searches = new List<XmlElement>();
			Dictionary<XmlElement, List<WikiPageDisplayControl.PageElement>> SearchElements = new Dictionary<XmlElement, List<WikiPageDisplayControl.PageElement>>();
			foreach (WikiPageDisplayControl.PageElement Element in Display.GetPageElements())
			{
				DisplayElementTagInfo Info = Element.Tag as DisplayElementTagInfo;
				if (!Element.Changed || Info == null)
				{
					continue;
				}
				switch (Element.ElementType)
				{
					case WikiPageDisplayControl.PageElementType.CheckBox:
					case WikiPageDisplayControl.PageElementType.ComboBox:
					case WikiPageDisplayControl.PageElementType.OneLineEditBox:
					case WikiPageDisplayControl.PageElementType.MultiLineEditBox:
					case WikiPageDisplayControl.PageElementType.FillEditBox:
						break;
					default:
						continue;
				}
				if (Info.Field != null && GetFieldType(Info.XmlElement) != PageFieldType.None)
				{
					// Defaults marked at load are written too, but never into a page that cannot
					// be edited here.
					if (!mDatabase.IsReadOnly && AllowPageEditing && !Info.Page.IsReadOnly)
					{
						FieldElements.Add(Element);
					}
				}
				else if (Info.XmlElement.Name.ToLower().StartsWith("search"))
				{
					XmlElement Search = GetSearchElement(Info.XmlElement);
					if (Search != null)
					{
						if (!SearchElements.ContainsKey(Search))
						{
							Searches.Add(Search);
							SearchElements[Search] = new List<WikiPageDisplayControl.PageElement>();
						}
						SearchElements[Search].Add(Element);
					}
				}
			}

			// Values are checked and put in the standard form before anything is written.
			foreach (WikiPageDisplayControl.PageElement Element in FieldElements)
			{
				DisplayElementTagInfo Info = (DisplayElementTagInfo)Element.Tag;
				bool Valid = true;
				switch (GetFieldType(Info.XmlElement))
				{
					case PageFieldType.Date:
					case PageFieldType.DateTime:
						Valid = ValidateDateField(Element.Name, Info.Page, true, true, false);
						break;
					case PageFieldType.Time:
						Valid = ValidateTimeField(Element.Name, Info.Page, true, true, false);
						break;
					case PageFieldType.Number:
						Valid = ValidateNumberField(Element.Name, Info.Page, true, true, false);
						break;
				}
				if (!Valid)
				{
					Display.SetElementFocus(Element.Name);
					return false;
				}
			}

			if (FieldElements.Count > 0)
			{
				List<Page> UpdatedPages = new List<Page>();
				try
				{
					mDatabase.Begin(true, true);
					try
					{
						foreach (WikiPageDisplayControl.PageElement Element in FieldElements)
						{
							DisplayElementTagInfo Info = (DisplayElementTagInfo)Element.Tag;
							Info.Field.SetValue(Display.GetPageElementValue(Element.Name), GetFieldType(Info.XmlElement));
							Element.Changed = false;
							if (!UpdatedPages.Contains(Info.Page))
							{
								UpdatedPages.Add(Info.Page);
							}
						}
						foreach (Page p in UpdatedPages)
						{
							p.MarkUpdated();
						}
					}
					catch
					{
						mDatabase.AbortTransaction();
						throw;
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "The changes could not be saved");
					return false;
				}
				finally
				{
					mDatabase.End();
				}
				CallViewerNofication(ViewerAction.UpdatedPages, UpdatedPages.ToArray());
			}

			foreach (XmlElement Search in Searches)
			{
				if (!SaveSearchFilter(Search, SearchElements[Search]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The type an Edit element stores its field with; None for other elements.
		/// </summary>
		PageFieldType GetFieldType(XmlElement Element)
		{
			switch (Element.Name.ToLower())
			{
				case "edittext":
				case "edittextlines":
				case "edittextlinesbig":
				case "edittextlinesfill":
				case "editchoice":
					return PageFieldType.Text;
				case "editdate":
					return PageFieldType.Date;
				case "edittime":
					return PageFieldType.Time;
				case "editdatetime":
					return PageFieldType.DateTime;
				case "editnumber":
					return PageFieldType.Number;
				case "editcheck":
					return PageFieldType.Bool;
			}
			return PageFieldType.None;
		}

		/// <summary>
		/// Folds a changed search box and changed search options into the Filter of their Search
		/// element, where the box and the options read it from on the next load. The options edit
		/// the last part of the filter, as the search box options menu does.
		/// </summary>
		bool SaveSearchFilter(XmlElement Search, List<WikiPageDisplayControl.PageElement> Elements)
		{
			string Filter = null;
			bool HasOptions = false;
			foreach (WikiPageDisplayControl.PageElement Element in Elements)
			{
				DisplayElementTagInfo Info = (DisplayElementTagInfo)Element.Tag;
				if (Info.XmlElement.Name.ToLower() == "searchbox")
				{
					Filter = Display.GetPageElementValue(Element.Name);
				}
				else
				{
					HasOptions = true;
				}
			}
			bool BoxChanged = Filter != null;
			if (!BoxChanged)
			{
				Filter = GetFieldFillableString(((DisplayElementTagInfo)Elements[0].Tag).Page, Search.GetAttribute("Filter"));
			}

			if (HasOptions)
			{
				PageSearch.OneSearchDescriptor[] Descriptors = null;
				if (!PageSearch.ParseFilter(mDatabase, Filter, SetSource.None, ref Descriptors))
				{
					MessageBox.Show("Search box filter could not be interpreted.  Check it for errors.", "Check search box");
					return false;
				}
				PageSearch.OneSearchDescriptor Descriptor = Descriptors[Descriptors.Length - 1];
				foreach (WikiPageDisplayControl.PageElement Element in Elements)
				{
					DisplayElementTagInfo Info = (DisplayElementTagInfo)Element.Tag;
					string Value = Display.GetPageElementValue(Element.Name);
					switch (Info.XmlElement.Name.ToLower())
					{
						case "searchoptionsource":
							switch (Value)
							{
								case SEARCHOPTIONS_SOURCE_ALLPAGES: Descriptor.Src = SetSource.Pages; break;
								case SEARCHOPTIONS_SOURCE_RECENTPAGES: Descriptor.Src = SetSource.RecentPages; break;
								case SEARCHOPTIONS_SOURCE_FAVORITES: Descriptor.Src = SetSource.Favorites; break;
								case SEARCHOPTIONS_SOURCE_LINKS: Descriptor.Src = SetSource.ActivePageLinks; break;
								case SEARCHOPTIONS_SOURCE_OLDPAGES: Descriptor.Src = SetSource.ArchivePages; break;
								default: Descriptor.Src = SetSource.None; break;
							}
							break;
						case "searchoptionpagetype":
							Descriptor.TemplateCriteria = Value == "" ? null : Value;
							break;
						case "searchoptiononecategory":
							Descriptor.CategoryCriteria = null;
							if (Value != "")
							{
								Descriptor.CategoryCriteria = new List<string>();
								Descriptor.CategoryCriteria.Add(Value.ToLower());
							}
							break;
						case "searchoptionkind":
							// One list holds page type and category names.
							if (Value != "" && mDatabase.GetPageType(Value) != null)
							{
								Descriptor.TemplateCriteria = Value;
							}
							else if (Value != "")
							{
								Descriptor.CategoryCriteria = new List<string>();
								Descriptor.CategoryCriteria.Add(Value.ToLower());
							}
							break;
						case "searchoptionextrasearchwords":
							// Read as a filter, so "big dog" in quotes stays one phrase.
							PageSearch.OneSearchDescriptor[] Words = null;
							PageSearch.ParseFilter(mDatabase, Value, SetSource.None, ref Words);
							Descriptor.NonSpecificFieldCriteria = Words == null ? null : Words[0].NonSpecificFieldCriteria;
							break;
						case "searchoptionorder":
							switch (Value)
							{
								case SEARCHOPTIONS_SORT_ASCENDING: Descriptor.OrderKeys = new bool[] { true, true }; break;
								case SEARCHOPTIONS_SORT_DESCENDING: Descriptor.OrderKeys = new bool[] { false, false }; break;
								case SEARCHOPTIONS_SORT_ASCENDINGDESCENDING: Descriptor.OrderKeys = new bool[] { true, false }; break;
								case SEARCHOPTIONS_SORT_DESCENDINGASCENDING: Descriptor.OrderKeys = new bool[] { false, true }; break;
								default: Descriptor.OrderKeys = null; break;
							}
							break;
						case "searchoptionvalue":
							string Name = Info.XmlElement.GetAttribute("Name");
							string Type = Info.XmlElement.GetAttribute("Type");
							if (Type == "Category")
							{
								if (Descriptor.CategoryCriteria == null)
								{
									Descriptor.CategoryCriteria = new List<string>();
								}
								Descriptor.CategoryCriteria.Remove(Name);
								if (Value.ToLower() == "true")
								{
									Descriptor.CategoryCriteria.Add(Name);
								}
								if (Descriptor.CategoryCriteria.Count == 0)
								{
									Descriptor.CategoryCriteria = null;
								}
								break;
							}
							// Check fields are searched as "=True" or "=False".
							if (Type == PageElementType.EditCheck.ToString())
							{
								if (Value == SEARCHOPTIONS_FIELDCHECK_CHECKED)
								{
									Value = "=" + bool.TrueString;
								}
								else if (Value == SEARCHOPTIONS_FIELDCHECK_UNCHECKED)
								{
									Value = "=" + bool.FalseString;
								}
							}
							Value = Value.Trim();
							if (Descriptor.SpecificFieldCriteria == null)
							{
								Descriptor.SpecificFieldCriteria = new Dictionary<string, List<string>>();
							}
							Descriptor.SpecificFieldCriteria.Remove(Name);
							if (Value != "")
							{
								Descriptor.SpecificFieldCriteria[Name] = new List<string>();
								Descriptor.SpecificFieldCriteria[Name].Add(Value);
							}
							if (Descriptor.SpecificFieldCriteria.Count == 0)
							{
								Descriptor.SpecificFieldCriteria = null;
							}
							break;
					}
				}
				Filter = PageSearch.CreateFilterString(mDatabase, Descriptors);
			}

			Search.SetAttribute("Filter", Filter);
			foreach (WikiPageDisplayControl.PageElement Element in Elements)
			{
				Element.Changed = false;
			}

			// The search box list offers the latest searches first, each once.
			if (BoxChanged && Filter.Trim() != "")
			{
				LinkedList<string> PreviousSearches = (LinkedList<string>)GetExtraLifetimeValue("Search", "PreviousSearches", null);
				if (PreviousSearches == null)
				{
					PreviousSearches = new LinkedList<string>();
					SetExtraLifetimeValue("Search", "PreviousSearches", PreviousSearches);
				}
				PreviousSearches.Remove(Filter);
				PreviousSearches.AddFirst(Filter);
				while (PreviousSearches.Count > MaxHistoryCount)
				{
					PreviousSearches.RemoveLast();
				}
			}
			return true;
		}

		#endregion

		void SetTopmostPage(Page p)
		{
			mTopmostPage = p;
		}
		void ClearTopmostPage()
		{
			SetTopmostPage(null);
		}

		#region Selection

		// The selection is kept by the stored searches of the view.
		bool IsPageSelected(Page p)
		{
			foreach (PageSearch Search in GetPageSearches())
			{
				if (Search.IsPageSelected(p))
				{
					return true;
				}
			}
			return false;
		}
		void SetPageSelection(Page p, bool Selected, bool UpdateDisplay)
		{
			foreach (PageSearch Search in GetPageSearches())
			{
				Search.SetPageSelected(p, Selected);
			}
			if (UpdateDisplay)
			{
				// Only elements showing the selection change colour.
				foreach (WikiPageDisplayControl.PageElement Element in Display.GetPageElements())
				{
					DisplayElementTagInfo Info = Element.Tag as DisplayElementTagInfo;
					if (Info != null && Info.Page != null && Info.Page.DataId == p.DataId
						&& Info.XmlElement.GetAttribute("ShowSelection").ToLower() == "true")
					{
						Display.SetPageElementColor(Element.Name, Selected ? Color.Gainsboro : Display.BackColor);
					}
				}
			}
		}
		void SetAllPagesSelection(bool Selected)
		{
			foreach (PageSearch Search in GetPageSearches())
			{
				Search.SetAllPagesSelected(Selected);
			}
		}
		void SetAllPagesSelection(string SearchName, bool Selected)
		{
			XmlElement Element = GetSearchElement(SearchName);
			if (Element != null && Element.GetAttribute("SearchId") != "")
			{
				PageSearch Search = GetPageSearch(int.Parse(Element.GetAttribute("SearchId")), false);
				if (Search != null)
				{
					Search.SetAllPagesSelected(Selected);
				}
			}
		}

		#endregion

		#region Field Values

		/// <summary>
		/// Shows the date picker for the date, time or date and time box ElementName, starting at
		/// its value, and puts the picked value into the box.
		/// </summary>
		void BrowseDateTime(string ElementName, PickDateDlg.PickTypeEnum PickType)
		{
			string OldValue = Display.GetPageElementValue(ElementName);
			PickDateDlg Dlg = new PickDateDlg();
			Dlg.PickType = PickType;
			DateTime Date;
			if (DateTime.TryParse(OldValue.Trim(), out Date))
			{
				Dlg.Date = Date;
			}
			// The dialog has no cancel: its value is taken however it closes.
			Dlg.ShowDialog();
			Date = Dlg.Date;
			Dlg.Dispose();

			string NewValue;
			switch (PickType)
			{
				case PickDateDlg.PickTypeEnum.Date:
					NewValue = Date.ToShortDateString();
					break;
				case PickDateDlg.PickTypeEnum.Time:
					NewValue = Date.ToShortTimeString();
					break;
				default:
					NewValue = Date.ToShortDateString() + " " + Date.ToShortTimeString();
					break;
			}
			if (NewValue != OldValue)
			{
				Display.SetPageElementValue(ElementName, NewValue);
				Display.MarkElementChanged(ElementName, true);
			}
		}

		// Each Validate method checks the box ElementName. Reformat rewrites a valid value in the
		// standard form, AllowEmpty accepts an empty box, and Silent shows no message.

		bool ValidateDateField(string ElementName, Page ActivePage, bool Reformat, bool AllowEmpty, bool Silent)
		{
			string Value = Display.GetPageElementValue(ElementName).Trim();
			if (Value == "")
			{
				return AllowEmpty;
			}
			DateTime Date;
			if (!DateTime.TryParse(Value, out Date))
			{
				if (!Silent)
				{
					MessageBox.Show(string.Format("\"{0}\" is not a valid date.", Value), "Invalid date");
				}
				return false;
			}
			if (Reformat)
			{
				// A date and time box shares this check and keeps its time.
				DisplayElementTagInfo Info = Display.GetPageElementTag(ElementName) as DisplayElementTagInfo;
				if (Info != null && Info.XmlElement.Name.ToLower() == "editdatetime")
				{
					Value = Date.ToShortDateString() + " " + Date.ToShortTimeString();
				}
				else
				{
					Value = Date.ToShortDateString();
				}
				if (Value != Display.GetPageElementValue(ElementName))
				{
					Display.SetPageElementValue(ElementName, Value);
				}
			}
			return true;
		}
		bool ValidateTimeField(string ElementName, Page ActivePage, bool Reformat, bool AllowEmpty, bool Silent)
		{
			string Value = Display.GetPageElementValue(ElementName).Trim();
			if (Value == "")
			{
				return AllowEmpty;
			}
			DateTime Time;
			if (!DateTime.TryParse(Value, out Time))
			{
				if (!Silent)
				{
					MessageBox.Show(string.Format("\"{0}\" is not a valid time.", Value), "Invalid time");
				}
				return false;
			}
			if (Reformat && Time.ToShortTimeString() != Display.GetPageElementValue(ElementName))
			{
				Display.SetPageElementValue(ElementName, Time.ToShortTimeString());
			}
			return true;
		}
		bool ValidateNumberField(string ElementName, Page ActivePage, bool Reformat, bool AllowEmpty, bool Silent)
		{
			string Value = Display.GetPageElementValue(ElementName).Trim();
			if (Value == "")
			{
				return AllowEmpty;
			}
			double Number;
			if (!double.TryParse(Value, out Number))
			{
				if (!Silent)
				{
					MessageBox.Show(string.Format("\"{0}\" is not a valid number.", Value), "Invalid number");
				}
				return false;
			}
			if (Reformat && Number.ToString() != Display.GetPageElementValue(ElementName))
			{
				Display.SetPageElementValue(ElementName, Number.ToString());
			}
			return true;
		}

		void SignalChange(string ElementName, Field Field, Page ActivePage, XmlElement Element)
		{
			// SaveData writes what is marked.
			Display.MarkElementChanged(ElementName, true);
		}
		void SignalFocusChange(string ElementName, Field Field, Page ActivePage, XmlElement Element, bool Entering)
		{
			// A value typed into a date, time or number box is put in the standard form on leaving;
			// a wrong one is reported when saving.
			if (Entering || Field == null || Display.GetPageElement(ElementName).ElementType != WikiPageDisplayControl.PageElementType.OneLineEditBox)
			{
				return;
			}
			switch (Element.Name.ToLower())
			{
				case "editdate":
				case "editdatetime":
					ValidateDateField(ElementName, ActivePage, true, true, true);
					break;
				case "edittime":
					ValidateTimeField(ElementName, ActivePage, true, true, true);
					break;
				case "editnumber":
					ValidateNumberField(ElementName, ActivePage, true, true, true);
					break;
			}
		}

		#endregion

		#region Page Type and Categories

		/// <summary>
		/// The Categories menu: "Choose Categories" and then every category, checked where the page
		/// has it; a click on one adds or removes it.
		/// </summary>
		void CategoryLink_Click(object sender, EventArgs e)
		{
			if (mTopmostPage == null)
			{
				return;
			}
			while (CategoriesMenu.MenuItems.Count > 2)
			{
				MenuItem Item = CategoriesMenu.MenuItems[2];
				CategoriesMenu.MenuItems.Remove(Item);
				Item.Dispose();
			}
			mCategoryMenuTags.Clear();
			bool CanEdit = !mDatabase.IsReadOnly && AllowPageEditing && !mTopmostPage.IsReadOnly;
			try
			{
				mDatabase.Begin();
				foreach (Category Cat in mDatabase.GetCategories())
				{
					MenuItem Item = new MenuItem();
					Item.Text = Cat.Name;
					Item.Checked = mTopmostPage.HasCategory(Cat);
					Item.Enabled = CanEdit;
					Item.Click += new EventHandler(CategoryMenuItem_Click);
					mCategoryMenuTags[Item] = Cat;
					CategoriesMenu.MenuItems.Add(Item);
				}
			}
			finally
			{
				mDatabase.End();
			}
			CategoriesMenu.Show(CategoryLink, new Point(0, CategoryLink.Height));
		}
		void CategoryMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem Item = (MenuItem)sender;
			try
			{
				mDatabase.Begin(true, false);
				if (Item.Checked)
				{
					mTopmostPage.UnlinkCategory(mCategoryMenuTags[Item]);
				}
				else
				{
					mTopmostPage.LinkCategory(mCategoryMenuTags[Item]);
				}
			}
			finally
			{
				mDatabase.End();
			}
			RefreshCategoriesButtonText();
		}

		/// <summary>
		/// Opens the page type of the topmost page, where its name and layout can be edited.
		/// </summary>
		void PageTypeLink_Click(object sender, EventArgs e)
		{
			if (mTopmostPage == null)
			{
				return;
			}
			try
			{
				mDatabase.Begin();
				Page PageType = mTopmostPage.PageType;
				if (PageType != null)
				{
					OpenNewOrNavigate(true, PageType);
				}
			}
			finally
			{
				mDatabase.End();
			}
		}

		/// <summary>
		/// Shows the category chooser for the topmost page in a small dialog and saves it on OK.
		/// </summary>
		void CategoriesChooserMenu_Click(object sender, EventArgs e)
		{
			if (mTopmostPage == null)
			{
				return;
			}
			if (mDatabase.IsReadOnly)
			{
				MessageBox.Show("This Database is Read Only.", "Read Only");
				return;
			}
			if (!AllowPageEditing)
			{
				MessageBox.Show("Editing is not currently allowed", "Editing not allowed");
				return;
			}
			CategoryChooserControl Chooser = new CategoryChooserControl();
			Chooser.Init(mTopmostPage);
			if (MainForm.ShowInDialog("Choose Categories", Chooser))
			{
				Chooser.Save();
				RefreshCategoriesButtonText();
			}
		}

		/// <summary>
		/// The Page Type link names the page type of a user page, and is hidden otherwise.
		/// </summary>
		void RefreshTemplateButtonText()
		{
			if (mTopmostPage == null || !mTopmostPage.IsUser)
			{
				PageTypeLink.Visible = false;
				return;
			}
			try
			{
				mDatabase.Begin();
				Page PageType = mTopmostPage.PageType;
				PageTypeLink.Text = PageType == null ? "No Page Type" : PageType.Name;
			}
			finally
			{
				mDatabase.End();
			}
			PageTypeLink.Visible = true;
		}

		/// <summary>
		/// The Categories link lists the categories of a user page, and is hidden otherwise.
		/// </summary>
		void RefreshCategoriesButtonText()
		{
			if (mTopmostPage == null || !mTopmostPage.IsUser)
			{
				CategoryLink.Visible = false;
				return;
			}
			List<string> Names = new List<string>();
			try
			{
				mDatabase.Begin();
				foreach (Category Cat in mDatabase.GetCategories())
				{
					if (mTopmostPage.HasCategory(Cat))
					{
						Names.Add(Cat.Name);
					}
				}
			}
			finally
			{
				mDatabase.End();
			}
			CategoryLink.Text = Names.Count == 0 ? "No Categories" : string.Join(", ", Names.ToArray());
			CategoryLink.Visible = true;
		}

		/// <summary>
		/// The page type and category links show below the display for user pages only; the
		/// display takes their strip otherwise.
		/// </summary>
		void SetupView(List<string> Views)
		{
			int LinksHeight = mTopmostPage != null && mTopmostPage.IsUser ? PageTypeLink.Height + 1 : 0;
			Display.Height = BrowserPanel.ClientSize.Height - LinksHeight - Display.Top;
			PageTypeLink.Top = Display.Bottom + 1;
			CategoryLink.Top = PageTypeLink.Top;
		}

		/// <summary>
		/// Enables the viewer's own editing commands from the topmost page, the database and
		/// AllowPageEditing, which it leaves as the owner set it.
		/// </summary>
		void SetPermissions()
		{
			bool CanEdit = mTopmostPage != null && !mTopmostPage.IsReadOnly && !mDatabase.IsReadOnly && AllowPageEditing;
			CategoriesChooserMenu.Enabled = CanEdit;
			SaveBt.Enabled = CanEdit;
			TemplateNameCtr.ReadOnly = !CanEdit;
		}

		#endregion

		#region Recent Pages

		void OpenPageMenu_Click(object sender, EventArgs e)
		{
			Page p;
			if (mTargetMenuTags.TryGetValue((MenuItem)sender, out p))
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					mDatabase.Begin();
					OpenNewOrNavigate(true, p);
				}
				finally
				{
					mDatabase.End();
					Cursor.Current = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Shows the recent pages under the element; the chosen one is linked from the topmost page.
		/// </summary>
		void ShowLinkRecentPageMenu(string PageElementId, XmlElement Element)
		{
			if (mTopmostPage == null || !mTopmostPage.CheckExists())
			{
				return;
			}
			Control ParentControl = Display.GetPageElement(PageElementId).Control;
			if (ParentControl == null)
			{
				return;
			}

			MenuItem[] Items = new MenuItem[GeneralUseMenu.MenuItems.Count];
			GeneralUseMenu.MenuItems.CopyTo(Items, 0);
			GeneralUseMenu.MenuItems.Clear();
			foreach (MenuItem Item in Items)
			{
				Item.Dispose();
			}

			Page[] Pages;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				Pages = mDatabase.GetRecentPages();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}

			mTargetMenuTags.Clear();
			foreach (Page p in Pages)
			{
				// The topmost page is recent too, but is not linked to itself.
				if (p.DataId == mTopmostPage.DataId)
				{
					continue;
				}
				MenuItem Item = new MenuItem();
				Item.Text = p.Name;
				Item.Click += new EventHandler(LinkPageMenu_Click);
				mTargetMenuTags[Item] = p;
				GeneralUseMenu.MenuItems.Add(Item);
			}
			if (GeneralUseMenu.MenuItems.Count == 0)
			{
				MessageBox.Show("There are no recently used pages");
				return;
			}
			GeneralUseMenu.Show(ParentControl, new Point(0, ParentControl.Height));
		}
		void LinkPageMenu_Click(object sender, EventArgs e)
		{
			Page p;
			if (mTargetMenuTags.TryGetValue((MenuItem)sender, out p))
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					mDatabase.Begin(true, false);
					mTopmostPage.LinkPage(p);
				}
				finally
				{
					mDatabase.End();
					Cursor.Current = Cursors.Default;
				}
				RefreshViewer();
			}
		}

		#endregion

		bool IsImageFilename(string FileName)
		{
			switch (Path.GetExtension(FileName).ToLower())
			{
				case ".bmp":
				case ".jpg":
				case ".gif":
				case ".png":
					return true;
			}
			return false;
		}

		/// <summary>
		/// Creates a user page of the element's PageType, or of the default page type when it names
		/// none; a layout inside the element becomes the page's own.
		/// </summary>
		Page CreatePageFromElementSpecifiedTemplate(XmlElement Element, Page ActivePage)
		{
			Page PageType = mDatabase.GetPageType(GetFieldFillableString(ActivePage, Element.GetAttribute("PageType")));
			if (PageType == null)
			{
				PageType = mDatabase.DefaultPageType;
			}
			Page NewPage = mDatabase.CreateNewPage(PagePurpose.User, PageType);
			if (NewPage != null && Element.InnerXml != "")
			{
				NewPage.SetLayout(Element.InnerXml);
			}
			return NewPage;
		}
	}
}
