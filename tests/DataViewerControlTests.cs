/*
 * Drives a DataViewerControl on a shown form over a new database, the way a user would, and checks
 * what it shows, saves and remembers. The Viewer helper builds the form, records the sources of
 * new viewers the control asks for, and finds the display's page elements by type or the control's
 * children by name. Three helpers stand in for input. ClickOn calls the protected mouse handlers
 * and pumps messages. AnsweringMessageBox closes any message box with a timer and returns its
 * caption. FromMenu hooks the control's context menus to read which items are enabled and to click
 * one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using RenriLix.Data;
using Xunit;

namespace RenriLix.Tests
{
	/// <summary>
	/// Each test builds its own Viewer in a using block, so the form and the workspace are disposed
	/// even when an assertion throws.
	/// </summary>
	public class DataViewerControlTests
	{
		/// <summary>
		/// A viewer on a shown form over a new file; records the sources of new viewers asked for.
		/// </summary>
		sealed class Viewer : IDisposable
		{
			public TestWorkspace Space = new TestWorkspace();
			public PageDatabase Db;
			public Form Form = new Form();
			public DataViewerControl Ctrl = new DataViewerControl();
			public WikiPageDisplayControl Display;
			/// <summary>
			/// Holds the data object of each WantOpenNewViewer notification; the handler leaves
			/// Allow as it is, so it records requests without refusing them.
			/// </summary>
			public List<object> Opened = new List<object>();

			public Viewer( bool AllowEditing = true )
			{
				Db = Space.Open();
				// Init runs after Form.Show, so the control already has its window handle and its
				// docked size when it gets the database and font.
				Form.ClientSize = new Size(300, 400);
				Ctrl.Dock = DockStyle.Fill;
				Ctrl.AllowPageEditing = AllowEditing;
				Form.Controls.Add(Ctrl);
				Form.Show();
				Ctrl.Init(Db, new Font("Tahoma", 8f));
				Ctrl.ViewerNotification += delegate( DataViewerControl s, DataViewerControl.ViewerAction a, object d, ref bool Allow )
				{
					if (a == DataViewerControl.ViewerAction.WantOpenNewViewer)
					{
						Opened.Add(d);
					}
				};
				// Find searches all children; indexing [0] throws IndexOutOfRangeException when no
				// control is named Display.
				Display = (WikiPageDisplayControl)Ctrl.Controls.Find("Display", true)[0];
			}

			/// <summary>
			/// A user page of the default type with a Subject and, when given, its own layout.
			/// </summary>
			public Page NewPage( string Subject, string Layout = null )
			{
				// The layout is set only when one is passed; otherwise SetLayout is never called
				// for the page.
				Page p = Db.CreateNewPage(PagePurpose.User, Db.DefaultPageType);
				p.GetField("Subject", "", true).SetValue(Subject, PageFieldType.Text);
				if (Layout != null)
				{
					p.SetLayout(Layout);
				}
				return p;
			}

			public Control[] Controls( WikiPageDisplayControl.PageElementType Type )
			{
				// Keeps the order of GetPageElements, which the tests rely on when they take [0]
				// or [1] of one element type.
				return Display.GetPageElements().Where(e => e.ElementType == Type).Select(e => e.Control).ToArray();
			}

			public Control Link( string Text )
			{
				// First throws InvalidOperationException when no link has this text, so a missing
				// link fails the test at this point.
				return Controls(WikiPageDisplayControl.PageElementType.Link).First(c => c.Text == Text);
			}

			public string[] LinkTexts( string Start )
			{
				return Controls(WikiPageDisplayControl.PageElementType.Link).Select(c => c.Text).Where(t => t.StartsWith(Start)).ToArray();
			}

			public Control Named( string Name )
			{
				return Ctrl.Controls.Find(Name, true)[0];
			}

			public void Dispose()
			{
				Form.Dispose();
				Space.Dispose();
			}
		}

		// A left click as the mouse delivers it.
		static void ClickOn( Control Ctrl )
		{
			// Left button, one click, x 3 and y at half the height, so the point lies inside any
			// control taller than zero.
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 3, Ctrl.Height / 2, 0);
			foreach (string Method in new[] { "OnMouseDown", "OnMouseUp" })
			{
				Ctrl.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Ctrl, new object[] { e });
			}
			// The mouse handlers do not raise Click on a Button, so PerformClick does. DoEvents
			// then runs work posted with BeginInvoke, such as WinUtil.PostMessage deliveries,
			// before the caller checks the result.
			if (Ctrl is Button)
			{
				((Button)Ctrl).PerformClick();
			}
			Application.DoEvents();
		}

		/// <summary>
		/// Runs Job while a timer answers the message box it may show; returns the box's caption,
		/// or null when none was shown.
		/// </summary>
		internal static string AnsweringMessageBox( Action Job )
		{
			string Shown = null;
			// The timer ticks only while a message loop runs on this thread, which is the modal
			// loop of a message box that Job shows. If Job shows none, Shown stays null. Disposing
			// the timer stops it before any later loop.
			using (Timer Closer = new Timer())
			{
				Closer.Interval = 100;
				Closer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms)
					{
						// Message boxes are recognised by their form type's name, and the first
						// one found is the one closed.
						if (f.GetType().FullName.Contains("MessageBox"))
						{
							Shown = f.Text;
							f.Close();
							return;
						}
					}
				};
				Closer.Start();
				Job();
			}
			return Shown;
		}

		/// <summary>
		/// Runs Show, which shows one of the viewer's menus, and picks the item named Item from it,
		/// or none when Item is null; returns which of the viewer's menu items were enabled.
		/// </summary>
		static Dictionary<string, bool> FromMenu( DataViewerControl Viewer, Action Show, string Item )
		{
			Dictionary<string, bool> Enabled = new Dictionary<string, bool>();
			Exception Failure = null;
			// All private instance fields of DataViewerControl: those typed MenuItem give the item
			// states, those typed ContextMenu give the menus to hook.
			FieldInfo[] Fields = typeof(DataViewerControl).GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
			EventHandler Pick = delegate( object Menu, EventArgs e )
			{
				foreach (FieldInfo f in Fields.Where(f => f.FieldType == typeof(MenuItem)))
				{
					// Handlers of an event run in the order they were added, so Pick sees the
					// Enabled values left by any Popup handlers attached before it.
					Enabled[f.Name] = ((MenuItem)f.GetValue(Viewer)).Enabled;
				}
				// A shown menu runs a loop of its own: the choice is posted into it.
				Viewer.BeginInvoke((MethodInvoker)delegate
				{
					// An exception thrown inside the menu's loop would not reach the test, so it
					// is kept in Failure and asserted after Show returns.
					try
					{
						if (Item != null)
						{
							((MenuItem)Fields.First(f => f.Name == Item).GetValue(Viewer)).PerformClick();
						}
					}
					catch (Exception Ex)
					{
						Failure = Ex;
					}
					// Hide is not public and is called by reflection. It runs even when the pick
					// failed, so the menu's loop ends and Show returns. Menu is the ContextMenu
					// that raised Popup.
					typeof(ContextMenu).GetMethod("Hide", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Menu, null);
				});
			};
			ContextMenu[] Menus = Fields.Where(f => f.FieldType == typeof(ContextMenu)).Select(f => (ContextMenu)f.GetValue(Viewer)).ToArray();
			foreach (ContextMenu m in Menus)
			{
				m.Popup += Pick;
			}
			Show();
			// Pick is removed so that menus shown later neither record states nor click items.
			foreach (ContextMenu m in Menus)
			{
				m.Popup -= Pick;
			}
			Assert.Null(Failure);
			// Keyed by field name, for example "LoadDocumentOrFileMenu", and holds every MenuItem
			// field, whether or not it belongs to the menu that was shown.
			return Enabled;
		}

		[Fact]
		public void LoadsAPageWithItsLayoutTypeAndCategories()
		{
			using (Viewer v = new Viewer())
			{
				Page p = v.NewPage("Shopping");
				Category Cat = v.Db.CreateNewCategory();
				Cat.Name = "Errands";
				p.LinkCategory(Cat);

				v.Ctrl.LoadViewer(p);
				Assert.Equal("Shopping", v.Ctrl.Title);
				Assert.Equal(p.DataId, v.Ctrl.TopmostPage.DataId);
				Assert.Equal(new[] { "Shopping" }, v.Controls(WikiPageDisplayControl.PageElementType.OneLineEditBox).Select(c => c.Text));
				Assert.Single(v.Controls(WikiPageDisplayControl.PageElementType.MultiLineEditBox));
				Assert.Equal("Note", v.Named("PageTypeLink").Text);
				Assert.Equal("Errands", v.Named("CategoryLink").Text);
				Assert.True(v.Named("CategoryLink").Visible);

				// A layout without a page of its own has no page type or categories to show.
				v.Ctrl.LoadViewer("<Page Description=\"Plain\">Text</Page>");
				Assert.Equal("Plain", v.Ctrl.Title);
				Assert.False(v.Named("PageTypeLink").Visible);
				Assert.False(v.Named("CategoryLink").Visible);

				// A message is shown as the text it is.
				v.Ctrl.LoadViewerMessage("1 < 2 & \"3\"");
				// InnerText comparing equal shows that the <, & and quotes were taken as text, not
				// parsed as markup.
				Assert.Equal("1 < 2 & \"3\"", v.Ctrl.CurrentLayout.DocumentElement.InnerText);
			}
		}

		/// <summary>
		/// Subject and Done are set by the test. Count and Kind are left alone, so they check what
		/// is saved for fields the page lacks, through DefaultValue and Default.
		/// </summary>
		const string FIELDS_LAYOUT = "<Page NameFormat=\"{subject}\"><EditText Name=\"Subject\"/><EditCheck Name=\"Done\"/>"
			+ "<EditNumber Name=\"Count\" DefaultValue=\"3\"/><EditText Name=\"Kind\" Default=\"Plain\"/></Page>";

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void SaveDataWritesEditedFieldsAndDefaultsWhereEditingIsAllowed( bool AllowEditing )
		{
			using (Viewer v = new Viewer(AllowEditing))
			{
				Page p = v.NewPage("Old", FIELDS_LAYOUT);
				v.Ctrl.LoadViewer(p);
				v.Controls(WikiPageDisplayControl.PageElementType.OneLineEditBox)[0].Text = "New";
				((CheckBox)v.Controls(WikiPageDisplayControl.PageElementType.CheckBox)[0]).Checked = true;

				// SaveData returns true either way; with editing off, nothing is written, so
				// Subject stays Old and Count does not exist.
				Assert.True(v.Ctrl.SaveData());
				if (AllowEditing)
				{
					Assert.Equal("New", p.GetField("Subject").Value);
					// A checked box is stored as bool.TrueString, "True", with the Bool field
					// type.
					Assert.Equal(bool.TrueString, p.GetField("Done").Value);
					Assert.Equal(PageFieldType.Bool, p.GetField("Done").FieldType);
					// Defaults shown for missing fields are saved with the element's type.
					Assert.Equal("3", p.GetField("Count").Value);
					Assert.Equal(PageFieldType.Number, p.GetField("Count").FieldType);
					Assert.Equal("Plain", p.GetField("Kind").Value);
				}
				else
				{
					Assert.Equal("Old", p.GetField("Subject").Value);
					Assert.Null(p.GetField("Count"));
				}
			}
		}

		[Fact]
		public void ReadOnlyAttributeLocksOnlyTheFieldsMarkedTrue()
		{
			using (Viewer v = new Viewer())
			{
				v.Ctrl.LoadViewer(v.NewPage("Fixed", "<Page><EditText Name=\"Subject\" ReadOnly=\"true\"/><EditText Name=\"Kind\" ReadOnly=\"false\"/><EditText Name=\"Other\"/></Page>"));
				// Only ReadOnly="true" locks a box: the "false" value and the missing attribute
				// both leave it editable.
				Assert.Equal(new[] { true, false, false }, v.Controls(WikiPageDisplayControl.PageElementType.OneLineEditBox).Select(c => ((TextBox)c).ReadOnly).ToArray());
			}
		}

		/// <summary>
		/// Expected is either a format code (d, dt, t, n) or the caption of the message box that
		/// rejects the input.
		/// </summary>
		[Theory]
		[InlineData("EditDate", "2025-03-14", "d")]
		[InlineData("EditDateTime", "2025-03-14 08:05", "dt")]
		[InlineData("EditTime", "14:30", "t")]
		[InlineData("EditNumber", "12.50", "n")]
		[InlineData("EditDate", "garbage", "Invalid date")]
		[InlineData("EditTime", "25:99", "Invalid time")]
		[InlineData("EditNumber", "abc", "Invalid number")]
		public void DateTimeAndNumberFieldsAreCheckedAndSavedInStandardForm( string Element, string Typed, string Expected )
		{
			using (Viewer v = new Viewer())
			{
				Page p = v.NewPage("Checked", "<Page><" + Element + " Name=\"Value\"/></Page>");
				v.Ctrl.LoadViewer(p);
				Control Box = v.Controls(WikiPageDisplayControl.PageElementType.OneLineEditBox)[0];
				Box.Text = Typed;

				bool Saved = true;
				string Message = AnsweringMessageBox(delegate { Saved = v.Ctrl.SaveData(); });
				if (Expected.StartsWith("Invalid"))
				{
					Assert.False(Saved);
					Assert.Equal(Expected, Message);
					// Rejected input writes nothing, so the field is still absent.
					Assert.Null(p.GetField("Value"));
					return;
				}
				Assert.True(Saved);
				Assert.Null(Message);
				string Standard;
				// The standard form is built with the current culture. For example, "12.50" parses
				// to 12.5 and is saved as "12.5" where '.' is the decimal separator. The box is
				// rewritten to the same text.
				switch (Expected)
				{
					case "d": Standard = DateTime.Parse(Typed).ToShortDateString(); break;
					case "dt": Standard = DateTime.Parse(Typed).ToShortDateString() + " " + DateTime.Parse(Typed).ToShortTimeString(); break;
					case "t": Standard = DateTime.Parse(Typed).ToShortTimeString(); break;
					default: Standard = double.Parse(Typed).ToString(); break;
				}
				Assert.Equal(Standard, p.GetField("Value").Value);
				Assert.Equal(Standard, Box.Text);
			}
		}

		[Fact]
		public void NavigationHistoryGoesBackAndForwardAndKeepsNineEntries()
		{
			using (Viewer v = new Viewer())
			{
				// Twelve pages, more than the nine entries the history keeps.
				Page[] Pages = Enumerable.Range(1, 12).Select(i => v.NewPage("Page " + i)).ToArray();
				v.Ctrl.LoadViewer(Pages[0]);
				v.Ctrl.LoadViewer(Pages[1]);
				v.Ctrl.LoadViewer(Pages[2]);
				Assert.Equal(3, v.Ctrl.HistoryCount);

				Assert.True(v.Ctrl.NavigateBack());
				Assert.Equal("Page 2", v.Ctrl.Title);
				Assert.True(v.Ctrl.NavigateBack());
				// Back fails at the first entry and leaves Page 1 shown.
				Assert.False(v.Ctrl.NavigateBack());
				Assert.Equal("Page 1", v.Ctrl.Title);
				Assert.True(v.Ctrl.NavigateForward());
				Assert.Equal("Page 2", v.Ctrl.TopmostPage.Name);

				// A new page from the middle drops the entries ahead.
				v.Ctrl.LoadViewer(Pages[3]);
				Assert.False(v.Ctrl.NavigateForward());
				// History is listed oldest first.
				Assert.Equal(new[] { "Page 1", "Page 2", "Page 4" }, v.Ctrl.GetHistory().Select(h => h.Title));

				foreach (Page p in Pages.Skip(4))
				{
					v.Ctrl.LoadViewer(p);
				}
				// Pages 5 to 12 add eight entries to the three before them, eleven in all, and the
				// oldest two are dropped. That leaves Page 4 through Page 12, with Page 12 last.
				Assert.Equal(9, v.Ctrl.HistoryCount);
				Assert.Equal("Page 12", v.Ctrl.GetHistory().Last().Title);

				// Dropping a page's entries keeps the current one current.
				v.Ctrl.ClearHistoryForPage(Pages[5]);
				// Pages[5] is Page 6. Without it the list runs 4, 5, 7 … 12, Page 12 stays
				// current, and back goes to Page 11.
				Assert.True(v.Ctrl.NavigateBack());
				Assert.Equal("Page 11", v.Ctrl.Title);
			}
		}

		[Fact]
		public void SearchBoxFindsPagesThatArePagedThrough()
		{
			using (Viewer v = new Viewer())
			{
				for (int i = 1; i <= 5; i++)
				{
					v.NewPage("Item " + i);
				}
				v.Ctrl.LoadViewer("<Page><SearchBox AllowAdvanced=\"false\" AllowOptions=\"false\"/>"
					+ "<Search BlockSize=\"2\"><FieldLink Name=\"Subject\"/></Search></Page>");
				// The Search element has no Filter yet, so no item links are shown.
				Assert.Empty(v.LinkTexts("Item"));

				ComboBox Box = (ComboBox)v.Controls(WikiPageDisplayControl.PageElementType.ComboBox)[0];
				Box.Text = "Item";
				ClickOn(v.Controls(WikiPageDisplayControl.PageElementType.Button).First(c => c.Text == "Search Now"));
				XmlElement Search = (XmlElement)v.Ctrl.CurrentLayout.GetElementsByTagName("Search")[0];
				// The typed text becomes the Filter attribute of the Search element.
				Assert.Equal("Item", Search.GetAttribute("Filter"));
				string[] First = v.LinkTexts("Item");
				Assert.Equal(2, First.Length);
				// The box offers the search again.
				Assert.Contains("Item", ((ComboBox)v.Controls(WikiPageDisplayControl.PageElementType.ComboBox)[0]).Items.Cast<string>());

				ClickOn(v.Link("Next>"));
				// Five items in blocks of two give blocks 0, 1 and 2 of two, two and one links.
				// Next moves to block 1, and Last shows the single item in block 2.
				Assert.Equal("1", Search.GetAttribute("Block"));
				// The second block shares no link with the first.
				Assert.Empty(First.Intersect(v.LinkTexts("Item")));
				ClickOn(v.Link("Last>>"));
				Assert.Single(v.LinkTexts("Item"));
			}
		}

		[Theory]
		[InlineData("Ascending")]
		[InlineData("Descending")]
		[InlineData("Ascending/Descending")]
		[InlineData("Descending/Ascending")]
		public void SearchOptionsAreKeptInTheFilterOfTheirSearch( string Order )
		{
			using (Viewer v = new Viewer())
			{
				v.Ctrl.LoadViewer("<Page><SearchOptionPagetype/><SearchOptionOrder/><SearchOptionExtraSearchWords/><Search Filter=\"Item\"/></Page>");
				// The first combo is the page type option and the second is the order option, in
				// the order the layout lists them.
				Control[] Combos = v.Controls(WikiPageDisplayControl.PageElementType.ComboBox);
				((ComboBox)Combos[0]).SelectedItem = "Note";
				((ComboBox)Combos[1]).SelectedItem = Order;
				v.Controls(WikiPageDisplayControl.PageElementType.OneLineEditBox)[0].Text = "red \"big dog\"";
				v.Ctrl.RefreshViewer();

				PageSearch.OneSearchDescriptor[] Parsed = null;
				string Filter = ((XmlElement)v.Ctrl.CurrentLayout.GetElementsByTagName("Search")[0]).GetAttribute("Filter");
				Assert.True(PageSearch.ParseFilter(v.Db, Filter, SetSource.None, ref Parsed));
				Assert.Equal("Note", Parsed[0].TemplateCriteria);
				// The quoted phrase stays one search word.
				Assert.Equal(new[] { "red", "big dog" }, Parsed[0].NonSpecificFieldCriteria);
				// After the refresh, the order combo is rebuilt from the filter and still shows
				// the chosen order.
				Assert.Equal(Order, v.Controls(WikiPageDisplayControl.PageElementType.ComboBox)[1].Text);
			}
		}

		[Fact]
		public void SelectedPagesMakeAPageList()
		{
			using (Viewer v = new Viewer())
			{
				Page[] Items = Enumerable.Range(1, 4).Select(i => v.NewPage("Item " + i)).ToArray();
				v.Ctrl.LoadViewer("<Page><Search Filter=\"Item\" BlockSize=\"10\"><FieldLink Name=\"Subject\" Action=\"SelectPage\" ShowSelection=\"true\"/></Search>"
					+ "<Link Action=\"SelectAllPages\" Caption=\"All\"/><Link Action=\"SelectNoPages\" Caption=\"None\"/>"
					+ "<Link Action=\"CreateOpenPageLinkedToSelected\" Caption=\"List\"/></Page>");

				// Nothing selected: a message instead of an empty list.
				Assert.NotNull(AnsweringMessageBox(delegate { ClickOn(v.Link("List")); }));
				Assert.Empty(v.Opened);

				ClickOn(v.Link("All"));
				Assert.Equal(4, v.Ctrl.GetSelectedPagesCount());
				ClickOn(v.Link("None"));
				Assert.Equal(0, v.Ctrl.GetSelectedPagesCount());

				ClickOn(v.Link("Item 2"));
				ClickOn(v.Link("Item 3"));
				// A second click on Item 3 deselects it, leaving Items 2 and 4 selected.
				ClickOn(v.Link("Item 3"));
				ClickOn(v.Link("Item 4"));
				Assert.Equal(2, v.Ctrl.GetSelectedPagesCount());
				// ShowSelection marks selected links with a Gainsboro background.
				Assert.Equal(Color.Gainsboro, v.Link("Item 2").BackColor);
				Assert.NotEqual(Color.Gainsboro, v.Link("Item 3").BackColor);

				ClickOn(v.Link("List"));
				// The list page is found through the SourcePage Guid in the layout the control
				// asked to open; it links exactly the two selected items.
				XmlDocument Configure = (XmlDocument)v.Opened.Single();
				Page List = v.Db.RequestPage(new Guid(Configure.DocumentElement.GetAttribute("SourcePage")));
				Assert.Equal(new[] { false, true, false, true }, Items.Select(p => List.IsLinkedPage(p)));
			}
		}

		[Fact]
		public void FileMenuLoadsOnlyWhereEditingIsAllowed()
		{
			using (Viewer v = new Viewer())
			{
				v.Ctrl.LoadViewer(v.NewPage("Files", "<Page><EditFile Name=\"Doc\"/></Page>"));
				Control Image = v.Controls(WikiPageDisplayControl.PageElementType.Image)[0];
				// Tapping the image calls its protected OnClick, which shows the file menu.
				// FromMenu is given no item, so nothing is clicked and only the states are read.
				Action Tap = delegate { Image.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Image, new object[] { EventArgs.Empty }); };
				v.Ctrl.AllowPageEditing = false;
				Assert.False(FromMenu(v.Ctrl, Tap, null)["LoadDocumentOrFileMenu"]);
				v.Ctrl.AllowPageEditing = true;
				Assert.True(FromMenu(v.Ctrl, Tap, null)["LoadDocumentOrFileMenu"]);
			}
		}

		[Fact]
		public void SearchFieldOptionsOfferThePageTypesFieldsWithTheirOperators()
		{
			using (Viewer v = new Viewer())
			{
				Page Type = v.Db.CreateNewPage(PagePurpose.PageType, null);
				Type.SetName("Chore", false);
				Type.SetLayout("<Page><EditText Name=\"Subject\"/><EditChoice Name=\"State\" Choices=\"Open|Done\"/></Page>");
				v.Ctrl.LoadViewer("<Page><SearchOptionFields PageType=\"Chore\"/></Page>");
				// The first entry is blank, then one "=" entry per choice of the State field.
				Assert.Equal(new[] { "", "=Open", "=Done" }, ((ComboBox)v.Controls(WikiPageDisplayControl.PageElementType.ComboBox)[0]).Items.Cast<string>());

				// A chosen operator replaces the one typed, even with no text after it.
				Control Subject = v.Controls(WikiPageDisplayControl.PageElementType.OneLineEditBox)[0];
				Subject.Text = "=*";
				// Clicking the "> subject" link shows the menu, and EqualsThisExactTextMenu is
				// picked from it, turning "=*" into "=".
				FromMenu(v.Ctrl, delegate { ClickOn(v.Link("> subject")); }, "EqualsThisExactTextMenu");
				Assert.Equal("=", Subject.Text);
			}
		}
	}
}
