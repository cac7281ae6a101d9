/*
 * The startup window of a Windows CE program: it lists .gb database files and gives menu commands
 * to create, compact or repair a database and to set up backups. When a file is chosen, it passes
 * the file to Program.OpenMain and hides itself while the returned main form is open. If it is
 * built with a filename, it posts window message 1280 from Load and opens that file when the
 * hooked handler receives the message. When the main form closes, this form shows again, closes
 * the workspace's page database if one is open, and shows the list. Menu toggles write straight
 * into the shared AppWorkspace, which is uninitialised when this form closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;





namespace RenriLix
{
	public class StartupForm : System.Windows.Forms.Form
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Designer

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private System.Windows.Forms.MainMenu mainMenu1;
		private Microsoft.WindowsCE.Forms.DocumentList DocListCtr;
		private System.Windows.Forms.MenuItem FileMenu;
		private System.Windows.Forms.MenuItem CreateNewWikiBookMenu;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem ExitMenu;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem AboutMenu;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem ReopenLastFileMenu;
		private System.Windows.Forms.MenuItem RepairFileMenu;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem AutoVerifyMenu;
		#endregion
		private System.Windows.Forms.MenuItem SpecifyBackupDirMenu;
		private System.Windows.Forms.MenuItem OpenBackupDirectoryMenu;

		#region Application vars
		/// <summary>
		/// Shared application state: settings, registration status, backup directory and the open
		/// page database.
		/// </summary>
		private readonly RenriLix.Data.AppWorkspace Workspace;
        
		/// <summary>
		/// A non-null value means this file is opened at startup instead of the document list being
		/// shown.
		/// </summary>
		private string FileToOpen;
		#endregion

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartupForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.FileMenu = new System.Windows.Forms.MenuItem();
			this.CreateNewWikiBookMenu = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.ExitMenu = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.AboutMenu = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.RepairFileMenu = new System.Windows.Forms.MenuItem();
			this.SpecifyBackupDirMenu = new System.Windows.Forms.MenuItem();
			this.OpenBackupDirectoryMenu = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.ReopenLastFileMenu = new System.Windows.Forms.MenuItem();
			this.AutoVerifyMenu = new System.Windows.Forms.MenuItem();
			this.DocListCtr = new Microsoft.WindowsCE.Forms.DocumentList();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.FileMenu);
			this.mainMenu1.MenuItems.Add(this.menuItem3);
			// 
			// FileMenu
			// 
			this.FileMenu.MenuItems.Add(this.CreateNewWikiBookMenu);
			this.FileMenu.MenuItems.Add(this.menuItem2);
			this.FileMenu.MenuItems.Add(this.ExitMenu);
			this.FileMenu.Text = "&File";
			this.FileMenu.Popup += new System.EventHandler(this.FileMenu_Popup);
			// 
			// CreateNewWikiBookMenu
			// 
			this.CreateNewWikiBookMenu.Text = "Create new database";
			this.CreateNewWikiBookMenu.Click += new System.EventHandler(this.CreateNewWikiBookMenu_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "-";
			// 
			// ExitMenu
			// 
			this.ExitMenu.Text = "Exit";
			this.ExitMenu.Click += new System.EventHandler(this.ExitMenu_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.MenuItems.Add(this.AboutMenu);
			this.menuItem3.MenuItems.Add(this.menuItem4);
			this.menuItem3.MenuItems.Add(this.RepairFileMenu);
			this.menuItem3.MenuItems.Add(this.SpecifyBackupDirMenu);
			this.menuItem3.MenuItems.Add(this.OpenBackupDirectoryMenu);
			this.menuItem3.MenuItems.Add(this.menuItem6);
			this.menuItem3.MenuItems.Add(this.ReopenLastFileMenu);
			this.menuItem3.MenuItems.Add(this.AutoVerifyMenu);
			this.menuItem3.Text = "Other";
			// 
			// AboutMenu
			// 
			this.AboutMenu.Text = "About...";
			this.AboutMenu.Click += new System.EventHandler(this.AboutMenu_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Text = "-";
			// 
			// RepairFileMenu
			// 
			this.RepairFileMenu.Text = "Compact/Repair a database...";
			this.RepairFileMenu.Click += new System.EventHandler(this.CompactOrRepairFileMenu_Click);
			// 
			// SpecifyBackupDirMenu
			// 
			this.SpecifyBackupDirMenu.Text = "Choose Backup Directory...";
			this.SpecifyBackupDirMenu.Click += new System.EventHandler(this.SpecifyBackupDirMenu_Click);
			// 
			// OpenBackupDirectoryMenu
			// 
			this.OpenBackupDirectoryMenu.Text = "Open Backup Directory...";
			this.OpenBackupDirectoryMenu.Click += new System.EventHandler(this.OpenBackupDirectoryMenu_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "-";
			// 
			// ReopenLastFileMenu
			// 
			this.ReopenLastFileMenu.Text = "Auto reopen last database";
			this.ReopenLastFileMenu.Click += new System.EventHandler(this.ReopenLastFileMenu_Click);
			// 
			// AutoVerifyMenu
			// 
			this.AutoVerifyMenu.Text = "Auto verify data integrity";
			this.AutoVerifyMenu.Click += new System.EventHandler(this.AutoVerifyMenu_Click);
			// 
			// DocListCtr
			// 
			this.DocListCtr.Filter = "RenriLix Databases|*.gb";
			this.DocListCtr.Location = new System.Drawing.Point(0, 0);
			this.DocListCtr.Name = "DocListCtr";
			this.DocListCtr.Size = new System.Drawing.Size(240, 268);
			this.DocListCtr.TabIndex = 0;
			this.DocListCtr.Visible = false;
			this.DocListCtr.DocumentActivated += new Microsoft.WindowsCE.Forms.DocumentListEventHandler(this.DocListCtr_DocumentActivated);
			// 
			// StartupForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.DocListCtr);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "StartupForm";
			this.Text = "RenriLix Mobile";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.StartupForm_Closing);
			this.Load += new System.EventHandler(this.StartupForm_Load);
			this.ResumeLayout(false);
		}

		#region Main/Constructor 
		/// <summary>
		/// Builds only the controls. Workspace and FileToOpen stay null here, so Load shows the
		/// document list directly.
		/// </summary>
		public StartupForm()
		{
			InitializeComponent();
		}
		public StartupForm(RenriLix.Data.AppWorkspace Workspace, string Filename)
		{
			this.Workspace = Workspace;
			this.FileToOpen = Filename;

			// Must run before the menu items' Checked values are set below, because it creates
			// those menu items.
			this.InitializeComponent();

			if (this.FileToOpen != null)
			{
				// Routes message 1280 to ProcessStartup_Handler, which Load posts once the form is
				// shown. The wait cursor set next covers the delay.
				WndProcHooker.HookWndProc(this, new WndProcHooker.WndProcCallback(
					ProcessStartup_Handler), 1280u);
				Cursor.Current = Cursors.WaitCursor;
			}
			this.ReopenLastFileMenu.Checked = Workspace.AutomaticallyOpenLastFile;
			this.AutoVerifyMenu.Checked = Workspace.VerifyOnOpen;
		}
		#endregion

		/// <summary>
		/// Runs when the posted message 1280 arrives. If OpenFile fails, the document list is shown
		/// so the user can pick another file. The message is always marked handled.
		/// </summary>
		private int ProcessStartup_Handler(IntPtr hwnd, uint msg, uint wParam, int lPAram, ref bool handled)
		{
			if (this.FileToOpen != null && !this.OpenFile(this.FileToOpen)) DocListCtr.Visible = true;
			handled = true;	
			return 0;
		}

		#region DocList Control 
		private void DocListCtr_DocumentActivated(object sender, Microsoft.WindowsCE.Forms.DocumentListEventArgs e)
		{
			this.OpenFile(e.Path);
		}

		/// <summary>
		/// Returns false when Program.OpenMain yields no form. On success it watches the main
		/// form's closing so this form can come back, pumps the message queue 100 times, then hides
		/// the list and this form.
		/// </summary>
		private bool OpenFile(string Filename)
		{

			MainForm main = Program.OpenMain(Filename);
			if (main == null) return false;

			main.Closing += new System.ComponentModel.CancelEventHandler(Main_Closing);
			main.Closed += new EventHandler(Main_Closed);
			for (int i = 0; i < 100; i++) System.Windows.Forms.Application.DoEvents();
			DocListCtr.Visible = false;
			Hide();
			return true;
		}
		#endregion

		#region Loading and Closing Events 
		private void Main_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// If an earlier handler has already set Cancel, the main form stays open, so this form
			// stays hidden.
			if (!e.Cancel)
			{
				Show();
				Application.DoEvents();
			}
		}
		/// <summary>
		/// The page database is closed only after the main form is gone. If Close throws, the list
		/// stays hidden, but the finally block still restores the cursor.
		/// </summary>
		private void Main_Closed(object sender, EventArgs e)
		{
			Show();
			Application.DoEvents();

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				if (Workspace.PageDatabase != null)
				{
					Workspace.PageDatabase.Close(true);
				}
				DocListCtr.Visible = true;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Application closing event, close or reset database if necessary.
		/// </summary>
		private void StartupForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs however the form closes, whether through the Exit menu, the backup-explorer
			// command or the system.
			Workspace.Uninit();
		}
		#endregion

		#region Menu Functions (File Menu, Other, etc) 

		/// <summary>
		/// Create new database file.
		/// </summary>
		private void CreateNewWikiBookMenu_Click(object sender, System.EventArgs e)
		{
			string nextName;
			// Suggests a name that does not exist yet. For example, if New.gb and New (1).gb exist
			// in the selected folder, the loop tries New (1).gb, then New (2).gb, and stops there.
			// The user can still change the name in the dialog.
			string unnumberedName = "{0}\\{1}\\New.gb";
			string numberedName = "{0}\\{1}\\New ({2}).gb";
			int index = 1;
			nextName = string.Format(unnumberedName, Environment.GetFolderPath(Environment.SpecialFolder.Personal), 
				this.DocListCtr.SelectedDirectory);
			while (System.IO.File.Exists(nextName))
			{
				nextName = string.Format(numberedName, Environment.GetFolderPath(Environment.SpecialFolder.Personal), 
					this.DocListCtr.SelectedDirectory, index++);
			}
			System.Windows.Forms.SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.FileName = nextName;
			saveFileDialog.Filter = "*.gb|*.gb";
			if(saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				Workspace.CreateNewDatabase(saveFileDialog.FileName);
			}
		}

		/// <summary>
		/// Exit program!
		/// </summary>
		private void ExitMenu_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void AboutMenu_Click(object sender, System.EventArgs e)
		{
			// The dialog is disposed by hand because ShowDialog does not dispose it.
			AboutBox about = new AboutBox(Workspace);
			about.ShowDialog();
			about.Dispose();
		}

		#endregion
		
		#region Event Handlers 

		private void StartupForm_Load(object sender, System.EventArgs e)
		{
			Show();
			Application.DoEvents();

			// Posting the message instead of opening the file here lets Load return first. The
			// hooked handler then does the opening.
			if (FileToOpen != null)
			{
				// We really want this to open in an hour or so, but for now we'll show it
				// explicitly... otherwise PocketPC 2003 will just hang.
				WinUtil.PostMessage(Handle, 1280, 0, 0);
			}
			else
			{
				DocListCtr.Visible = true;
			}
		}

		#region Misc Menu items 

		private void ReopenLastFileMenu_Click(object sender, System.EventArgs e)
		{
			// Flips the check mark and saves the new value to the workspace at once.
			this.ReopenLastFileMenu.Checked = (this.ReopenLastFileMenu.Checked) ? false : true;
			Workspace.AutomaticallyOpenLastFile = this.ReopenLastFileMenu.Checked;
            
		}

		private void CompactOrRepairFileMenu_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "*.gb|*.gb";
			System.Windows.Forms.MessageBox.Show("This feature will 'compact' a database, making it more efficient and repair it if it is damaged.  Normally these functions do not need to be specifically invoked.  On the next dialog you will be able to choose the database to Compact/Repair."
				, "Compact/Repair");
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					// A true result means damage was found and corrected; false means the database
					// was only compacted.
					bool repaired = Workspace.CompactOrRepairDatabase(dlg.FileName);
					Cursor.Current = Cursors.Default;
					if (!repaired)
					{
						System.Windows.Forms.MessageBox.Show("Compaction complete.  Data integrity was verified and no problems were found.");
					}
					else
					{
						System.Windows.Forms.MessageBox.Show("Compaction/Repair complete.  Some damage was found and corrected.");
					}
				}
				catch (Exception e1)
				{
					// The reset on the success path is skipped when an exception is thrown, so the
					// cursor is restored here too.
					Cursor.Current = Cursors.Default;
					System.Windows.Forms.MessageBox.Show(e1.Message, "Could not repair database");
				}
			}
		}

		private void AutoVerifyMenu_Click(object sender, System.EventArgs e)
		{
			this.AutoVerifyMenu.Checked = (this.AutoVerifyMenu.Checked) ? false : true;
			// Saves the new check state to the workspace, which uses it to verify databases when
			// they are opened.
			Workspace.VerifyOnOpen = this.AutoVerifyMenu.Checked;

		}

		#endregion
        
		private void SpecifyBackupDirMenu_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = "Pick directory for backup files";
			dlg.ShowNewFolderButton = true;
			// The dialog starts in the current backup directory, and that setting changes only if
			// the user presses OK.
			dlg.SelectedPath = Workspace.BackupDir;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				Workspace.BackupDir = dlg.SelectedPath;
			}
		}

		private void OpenBackupDirectoryMenu_Click(object sender, System.EventArgs e)
		{
			// A missing directory is taken to mean no backups exist, so the explorer is not
			// launched.
			if (!System.IO.Directory.Exists(Workspace.BackupDir))
			{
				System.Windows.Forms.MessageBox.Show("No backups have been found", "No backups");
				return;
			}
			System.Windows.Forms.MessageBox.Show("This will close RenriLix and open the File Explorer to allow you to browse files in the backup directory and open them.  You normally do not need to do this unless you must restore one of these files."
				, "Browse Backup Directory");
			try
			{
				// Starts the explorer on the backup directory, waits one second, then closes this
				// program. If the launch throws, the catch shows the path and this form stays
				// open.
				System.Diagnostics.Process.Start(@"\Windows\fexplore.exe", Workspace.BackupDir);
				System.Threading.Thread.Sleep(1000); 
				this.Close();
			}
			catch 
			{
				System.Windows.Forms.MessageBox.Show(string.Format("The File Explorer did not open.  You can browse the directory yourself at {0}.", Workspace.BackupDir), "Could not open File Explorer");
			}

		}
		#endregion

		private void FileMenu_Popup(object sender, System.EventArgs e)
		{
			// Checked each time the File menu opens, so a change in registration status applies
			// the next time it opens. Reader status disables creating databases.
			CreateNewWikiBookMenu.Enabled = Workspace.RegistrationStatus != RenriLix.Data.RegistrationStatusEnum.Reader;
		}
		


	}
}
