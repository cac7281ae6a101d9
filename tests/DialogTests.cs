/*
 * Drives WinForms dialogs in the test process: controls are looked up by name, handlers are called
 * by name through ProgramTests.Invoke, and boxes shown modally by the code under test are answered
 * from a Timer tick or an Application.Idle handler. This is needed because the click that opens a
 * box does not return until the box closes. Shown reads the list editor's ListsCtr items as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RenriLix.Data;
using Xunit;

namespace RenriLix.Tests
{
	public class DialogTests
	{
		/// <summary>
		/// Items are read in display order, so the assertions check both the names and their
		/// sorting.
		/// </summary>
		static string[] Shown( DataListEditorControl Editor )
		{
			List<string> Names = new List<string>();
			foreach (object Item in ((ListBox)Editor.Controls["ListsCtr"]).Items)
			{
				Names.Add(Item.ToString());
			}
			return Names.ToArray();
		}

		[Fact]
		public void ListEditorAddsRenamesAndDeletesLists()
		{
			using (TestWorkspace t = new TestWorkspace())
			using (DataListEditorControl Editor = new DataListEditorControl())
			{
				// The host's Closing calls Uninit even when Init never ran.
				Editor.Uninit();
				PageDatabase db = t.Open();
				Editor.Init(db);
				Assert.Empty(Shown(Editor));

				// The surrounding spaces are trimmed, so the list is stored and found as Colours.
				// A new list starts with empty contents.
				DataList Colours = Editor.AddList("  Colours ");
				Editor.AddList("Animals");
				Assert.Equal(new[] { "Animals", "Colours" }, Shown(Editor));
				Assert.Equal(Colours.DataId, db.GetDataList("Colours").DataId);
				Assert.Equal("", db.GetDataList("Colours").Contents);

				// The rename keeps the DataId, so the same DataList object is what DeleteList
				// removes afterwards.
				Editor.RenameList(Colours, "Shades", true);
				Assert.Null(db.GetDataList("Colours"));
				Assert.Equal(Colours.DataId, db.GetDataList("Shades").DataId);
				Assert.Equal(new[] { "Animals", "Shades" }, Shown(Editor));

				Editor.DeleteList(Colours);
				Assert.Null(db.GetDataList("Shades"));
				Assert.Equal(new[] { "Animals" }, Shown(Editor));

				// Uninit also empties the list box.
				Editor.Uninit();
				Assert.Empty(Shown(Editor));
			}
		}

		/// <summary>
		/// Clicks a button while a timer answers the message box it may show. Returns the box's
		/// caption, or null when none was shown.
		/// </summary>
		static string ClickAnsweringMessageBox( Form Owner, string ButtonName )
		{
			// Caption stays null unless a tick finds a box; a tick that finds none does nothing,
			// and the timer tries again 100 ms later.
			string Caption = null;
			using (Timer Closer = new Timer())
			{
				Closer.Interval = 100;
				// Ticks run while PerformClick pumps messages inside the modal box's loop. The box
				// is recognised by its type's full name containing MessageBox, and the owner
				// itself is skipped.
				Closer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms)
					{
						if (f != Owner && f.GetType().FullName.Contains("MessageBox"))
						{
							Caption = f.Text;
							f.Close();
							return;
						}
					}
				};
				Closer.Start();
				((Button)Owner.Controls[ButtonName]).PerformClick();
			}
			return Caption;
		}

		[Fact]
		public void PasswordConfirmationMustMatch()
		{
			using (GetPasswordDlg Dlg = new GetPasswordDlg())
			{
				Dlg.RequireConfirmation = true;
				Dlg.Password = "";
				Dlg.Show();
				Dlg.Controls["PasswordCtr"].Text = "secret";
				Dlg.Controls["ConfirmCtr"].Text = "secrets";

				// A mismatch shows a box captioned "Passwords differ" and leaves the dialog open
				// without OK. Once the two match, no box appears and Password returns the typed
				// text.
				Assert.Equal("Passwords differ", ClickAnsweringMessageBox(Dlg, "OkBt"));
				Assert.True(Dlg.Visible);
				Assert.NotEqual(DialogResult.OK, Dlg.DialogResult);

				Dlg.Controls["ConfirmCtr"].Text = "secret";
				Assert.Null(ClickAnsweringMessageBox(Dlg, "OkBt"));
				Assert.Equal(DialogResult.OK, Dlg.DialogResult);
				Assert.Equal("secret", Dlg.Password);
			}
		}

		[Fact]
		public void LayoutEditorEditsTheTagAtTheCaret()
		{
			using (TestWorkspace t = new TestWorkspace())
			using (EditPageLayoutXmlDlg Dlg = new EditPageLayoutXmlDlg(t.Open()))
			{
				Dlg.TheXml = "<Page><Text Caption=\"a\"/></Page>";
				Dlg.Show();
				TextBox Layout = (TextBox)Dlg.Controls.Find("LayoutCtr", true)[0];
				string Given = null;
				// Answer's handler is removed from Application.Idle after the click, so it does
				// not fire in later tests. An empty element closes the dialog without OK.
				EventHandler Handler = ProgramTests.Answer<EditPageXmlElementDlg>(d =>
				{
					Given = d.Controls.Find("ElementCtr", true)[0].Text;
					if (Given != "") ProgramTests.Invoke(d, "OkBt_Click"); else d.Close();
				});
				// Offset 3 lies inside "<Page", so the element dialog receives the Page tag.
				// Confirming it leaves the layout box equal to TheXml.
				Layout.Select(3, 0);
				ProgramTests.Invoke(Dlg, "AddField_Click");
				Application.Idle -= Handler;
				Assert.Equal("Page", Given);
				Assert.Equal(Dlg.TheXml, Layout.Text);
			}
		}

		[Fact]
		public void FolderBrowserMakesAFolderThatKeepsTheNameItIsGiven()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				FolderBrowserDialog Dlg = new FolderBrowserDialog();
				Dlg.SelectedPath = t.Folder;
				Dlg.Show();
				ProgramTests.Invoke(Dlg, "NewFolderMenu_Click");
				// Closing keeps the name given; no error comes, closing or after. An error box is
				// answered at each pass of its loop, as one shown inside another needs.
				int Errors = 0;
				// On each idle pass, the handler counts and dismisses every visible message box,
				// including one opened from inside another box's loop.
				EventHandler Handler = delegate
				{
					foreach (Form f in Application.OpenForms.OfType<Form>().Where(f => f.Visible && f.GetType().FullName.Contains("MessageBox")).ToArray())
					{
						Errors++;
						f.Controls.OfType<Button>().First().PerformClick();
					}
				};
				Application.Idle += Handler;
				Dlg.Close();
				Dlg.Dispose();
				Application.Idle -= Handler;
				Assert.Equal(0, Errors);
				Assert.True(Directory.Exists(Path.Combine(t.Folder, "New Folder")));
			}
		}
	}
}
