/*
 * Drives the start-up forms without a user: before code that shows a modal form runs, a test
 * registers an Application.Idle handler through Answer that acts on each newly shown form of one
 * type, and removes that handler afterwards. Private event handlers are called by reflection
 * through Invoke, with a null sender. Several tests use the shared Program.Workspace, initialised
 * with the test workspace's key so it opens the test's files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RenriLix.Data;
using Xunit;

namespace RenriLix.Tests
{
	/// <summary>
	/// The start-up jobs: the main window, the password loop and the start form's menu.
	/// Forms shown modally are answered from Application.Idle, once per showing.
	/// </summary>
	public class ProgramTests
	{
		/// <summary>
		/// Acts on each showing of a T (a dialog may be shown again); remove the returned handler
		/// from Application.Idle when done.
		/// </summary>
		internal static EventHandler Answer<T>( Action<T> Act ) where T : Form
		{
			// Forms already acted on; hidden ones are dropped from the list on each idle pass, so
			// a dialog that is shown again is answered again.
			List<Form> Answered = new List<Form>();
			EventHandler Handler = delegate
			{
				Answered.RemoveAll(f => !f.Visible);
				// OpenForms is copied first because Act may close a form and change the collection
				// while it is being walked.
				foreach (T f in Application.OpenForms.OfType<T>().ToArray())
				{
					if (f.Visible && !Answered.Contains(f))
					{
						Answered.Add(f);
						Act(f);
					}
				}
			};
			Application.Idle += Handler;
			return Handler;
		}

		internal static void Invoke( object Target, string Handler )
		{
			// Finds a private instance method by its name and calls it as an event handler with a
			// null sender and EventArgs.Empty.
			Target.GetType().GetMethod(Handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Target, new object[] { null, EventArgs.Empty });
		}

		/// <summary>
		/// Answers each message box shown with the button that reads Text; Asked counts them.
		/// </summary>
		static EventHandler AnswerMessageBoxes( string Text, Action Asked )
		{
			return Answer<Form>(f =>
			{
				// Message boxes are recognised by their type name; the button whose text, with the
				// & accelerator marks removed, equals Text is clicked, and First throws if there
				// is none.
				if (f.GetType().FullName.Contains("MessageBox"))
				{
					Asked();
					f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == Text).PerformClick();
				}
			});
		}

		[Fact]
		public void MainWindowOffersTheWizardOnANewFileThenShowsTheHomePage()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				Assert.NotEmpty(t.Workspace.GetOnDiskTemplates());
				int Wizards = 0;
				// The wizard is finished through its own button handler; it must be shown exactly
				// once, and afterwards the file is no longer new and the viewer shows the home
				// page.
				EventHandler Handler = Answer<NewFileWizardDlg>(w => { Wizards++; Invoke(w, "FinishButton_Click"); });
				using (MainForm main = new MainForm(t.Workspace))
				{
					main.Show();
					Application.DoEvents();
					Assert.Equal(1, Wizards);
					Assert.False(db.Config.IsNewFile);
					DataViewerControl Viewer = main.Controls.OfType<DataViewerControl>().Single();
					Assert.Same(db.GetHomePage(), Viewer.TopmostPage);
					Assert.Equal(Viewer.Title, main.Text);
					main.Close();
				}
				Application.Idle -= Handler;
				// The wizard is not offered again, and closing left the database to its owner.
				Assert.Same(db, t.Workspace.PageDatabase);
				db.Close(true);
				// Reopening with an empty password succeeds and the file still reports not new, so
				// the wizard would not be shown again.
				Assert.Equal(OpenDatabaseResult.Success, t.Workspace.OpenDatabase(db.FileName, "", true));
				Assert.False(t.Workspace.PageDatabase.Config.IsNewFile);
			}
		}

		[Fact]
		public void TheWizardMayBeClosedUnfinished()
		{
			using (TestWorkspace t = new TestWorkspace())
			using (NewFileWizardDlg Wizard = new NewFileWizardDlg(t.Open()))
			{
				Wizard.Show();
				int Asked = 0;
				// Closing an unfinished wizard asks one question; after the answer No the wizard
				// is no longer visible.
				EventHandler Handler = AnswerMessageBoxes("No", () => Asked++);
				Wizard.Close();
				Application.Idle -= Handler;
				Assert.Equal(1, Asked);
				Assert.False(Wizard.Visible);
			}
		}

		[Fact]
		public void ADamagedFileWhoseRepairIsDeclinedIsNotOpened()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				// Marking the file not new keeps the wizard out of the way before the file is
				// damaged.
				db.Config.MarkFileIsNotNew();
				db.Close(true);
				DatabaseTests.Damage(t, db.FileName);
				Program.Workspace.Init(t.Key, TestWorkspace.AppPath);
				Program.Workspace.VerifyOnOpen = true;
				int Asked = 0;
				// Asking again would go round for ever: the second question lets the file through.
				EventHandler Handler = AnswerMessageBoxes("No", () => Program.Workspace.VerifyOnOpen = ++Asked < 2);
				Assert.Null(Program.OpenMain(db.FileName));
				Assert.Null(Program.OpenFile(db.FileName, true, ""));
				Application.Idle -= Handler;
				Assert.Equal(2, Asked);
			}
		}

		/// <summary>
		/// A file with the password "right", for Program.Workspace to open.
		/// </summary>
		static string PasswordFile( TestWorkspace t )
		{
			// Closes the file with its password set and prepares Program.Workspace, which the
			// callers use to open it.
			PageDatabase db = t.Open();
			db.Config.Password = "right";
			db.Config.MarkFileIsNotNew();
			db.Close(true);
			Program.Workspace.Init(t.Key, TestWorkspace.AppPath);
			return db.FileName;
		}

		[Fact]
		public void OpenMainAsksAgainAfterAWrongPassword()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				string FileName = PasswordFile(t);
				List<string> Answers = new List<string> { "wrong", "right" };
				int Asked = 0;
				// The first answer is wrong and the second right, so Asked reaching 2 shows the
				// dialog was shown again after the failure.
				EventHandler Handler = Answer<GetPasswordDlg>(d => { d.Password = Answers[Asked++]; Invoke(d, "OkBt_Click"); });
				using (MainForm main = Program.OpenMain(FileName))
				{
					Assert.NotNull(main);
					Assert.Equal(2, Asked);
					Assert.Equal(FileName, Program.Workspace.PageDatabase.FileName);
					main.Close();
				}
				Application.Idle -= Handler;
				Program.Workspace.PageDatabase.Close(false);
			}
		}

		[Fact]
		public void StartFormShowsTheDocumentListWhenTheLaunchFileIsNotOpened()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				string FileName = PasswordFile(t);
				// The password is asked inside the posted start-up message, where no Idle comes.
				using (Timer Canceller = new Timer())
				using (StartupForm f = new StartupForm(Program.Workspace, FileName))
				{
					// Every 100 ms the timer closes any password dialog, cancelling the launch
					// file, and the 50 DoEvents passes give the start form time to fall back to
					// its document list.
					Canceller.Interval = 100;
					Canceller.Tick += delegate { Application.OpenForms.OfType<GetPasswordDlg>().ToList().ForEach(d => d.Close()); };
					Canceller.Start();
					f.Show();
					for (int i = 0; i < 50; i++) Application.DoEvents();
					Assert.True(f.Controls.Find("DocListCtr", true)[0].Visible);
				}
			}
		}

		[Fact]
		public void APageWindowOpensItsLinksWithItsOwnEditingRight()
		{
			using (TestWorkspace t = new TestWorkspace())
			using (DisplayOnePageDlg Dlg = new DisplayOnePageDlg())
			{
				Dlg.Database = t.Open();
				Dlg.AllowEditing = true;
				bool? NestedEditing = null;
				// Records whether the nested page window allows editing, then closes it.
				EventHandler Handler = Answer<DisplayOnePageDlg>(d => { NestedEditing = d.AllowEditing; d.Close(); });
				Dlg.GetType().GetMethod("OpenNewView", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Dlg, new object[] { Dlg.Database.GetHomePage() });
				Application.Idle -= Handler;
				Assert.True(NestedEditing);
			}
		}

		[Fact]
		public void StartFormMenusKeepTheirSettingsAndAReaderCannotCreateFiles()
		{
			// A workspace whose evaluation began 30 days ago is a reader here, so the Create entry
			// in the File menu is disabled.
			using (TestWorkspace t = new TestWorkspace(DateTime.Now.AddDays(-30)))
			using (StartupForm f = new StartupForm(t.Workspace, null))
			{
				// Each click toggles its setting; the second AutoVerify click turns verification
				// off again.
				Invoke(f, "ReopenLastFileMenu_Click");
				Invoke(f, "AutoVerifyMenu_Click");
				Assert.True(t.Workspace.AutomaticallyOpenLastFile);
				Assert.True(t.Workspace.VerifyOnOpen);
				Invoke(f, "AutoVerifyMenu_Click");
				Assert.False(t.Workspace.VerifyOnOpen);

				Invoke(f, "FileMenu_Popup");
				MenuItem Create = f.Menu.MenuItems[0].MenuItems[0];
				Assert.Equal("Create new database", Create.Text);
				Assert.False(Create.Enabled);
			}
		}
	}
}
