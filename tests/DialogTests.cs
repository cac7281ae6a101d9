using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenriLix.Data;
using Xunit;

namespace RenriLix.Tests
{
	public class DialogTests
	{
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

				DataList Colours = Editor.AddList("  Colours ");
				Editor.AddList("Animals");
				Assert.Equal(new[] { "Animals", "Colours" }, Shown(Editor));
				Assert.Equal(Colours.DataId, db.GetDataList("Colours").DataId);
				Assert.Equal("", db.GetDataList("Colours").Contents);

				Editor.RenameList(Colours, "Shades", true);
				Assert.Null(db.GetDataList("Colours"));
				Assert.Equal(Colours.DataId, db.GetDataList("Shades").DataId);
				Assert.Equal(new[] { "Animals", "Shades" }, Shown(Editor));

				Editor.DeleteList(Colours);
				Assert.Null(db.GetDataList("Shades"));
				Assert.Equal(new[] { "Animals" }, Shown(Editor));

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
			string Caption = null;
			using (Timer Closer = new Timer())
			{
				Closer.Interval = 100;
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

				Assert.Equal("Passwords differ", ClickAnsweringMessageBox(Dlg, "OkBt"));
				Assert.True(Dlg.Visible);
				Assert.NotEqual(DialogResult.OK, Dlg.DialogResult);

				Dlg.Controls["ConfirmCtr"].Text = "secret";
				Assert.Null(ClickAnsweringMessageBox(Dlg, "OkBt"));
				Assert.Equal(DialogResult.OK, Dlg.DialogResult);
				Assert.Equal("secret", Dlg.Password);
			}
		}
	}
}
