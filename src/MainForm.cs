/*
 * Main window that hosts a DataViewerControl on the PageDatabase taken from the workspace at
 * construction. On load it offers the new-file wizard once, then gives the viewer the font stored
 * in the database's Configuration and shows the home page. The template, list and category
 * commands and Home first call Viewer.SaveData and stop if it returns false; they then refresh or
 * reload the viewer after their dialog. Viewer events come back through ViewerNoficationHandler,
 * which sets the title, closes the form or opens a nested page dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	/// <summary>
	/// The main window: a viewer on the open database, showing its home page. Closing the
	/// database is left to StartupForm, which watches this form close.
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// Shared by every handler. Its Config holds the font, password and new-file settings and
		/// is written back with Config.Write(mDatabase).
		/// </summary>
		private PageDatabase mDatabase;

		#region Designer

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem FileMenu;
		private System.Windows.Forms.MenuItem AddFromTemplatesMenu;
		private System.Windows.Forms.MenuItem ListsMenu;
		private System.Windows.Forms.MenuItem CategoriesMenu;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem FontMenu;
		private System.Windows.Forms.MenuItem PasswordMenu;
		private System.Windows.Forms.MenuItem StatisticsMenu;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem CloseMenu;
		private System.Windows.Forms.MenuItem GoMenu;
		private System.Windows.Forms.MenuItem BackMenu;
		private System.Windows.Forms.MenuItem ForwardMenu;
		private System.Windows.Forms.MenuItem HomeMenu;
		private RenriLix.DataViewerControl Viewer;

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.FileMenu = new System.Windows.Forms.MenuItem();
			this.AddFromTemplatesMenu = new System.Windows.Forms.MenuItem();
			this.ListsMenu = new System.Windows.Forms.MenuItem();
			this.CategoriesMenu = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.FontMenu = new System.Windows.Forms.MenuItem();
			this.PasswordMenu = new System.Windows.Forms.MenuItem();
			this.StatisticsMenu = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.CloseMenu = new System.Windows.Forms.MenuItem();
			this.GoMenu = new System.Windows.Forms.MenuItem();
			this.BackMenu = new System.Windows.Forms.MenuItem();
			this.ForwardMenu = new System.Windows.Forms.MenuItem();
			this.HomeMenu = new System.Windows.Forms.MenuItem();
			this.Viewer = new RenriLix.DataViewerControl();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.FileMenu);
			this.mainMenu1.MenuItems.Add(this.GoMenu);
			// 
			// FileMenu
			// 
			this.FileMenu.MenuItems.Add(this.AddFromTemplatesMenu);
			this.FileMenu.MenuItems.Add(this.ListsMenu);
			this.FileMenu.MenuItems.Add(this.CategoriesMenu);
			this.FileMenu.MenuItems.Add(this.menuItem1);
			this.FileMenu.MenuItems.Add(this.FontMenu);
			this.FileMenu.MenuItems.Add(this.PasswordMenu);
			this.FileMenu.MenuItems.Add(this.StatisticsMenu);
			this.FileMenu.MenuItems.Add(this.menuItem2);
			this.FileMenu.MenuItems.Add(this.CloseMenu);
			this.FileMenu.Text = "&File";
			this.FileMenu.Popup += new System.EventHandler(this.FileMenu_Popup);
			// 
			// AddFromTemplatesMenu
			// 
			this.AddFromTemplatesMenu.Text = "Add Data From Templates...";
			this.AddFromTemplatesMenu.Click += new System.EventHandler(this.AddFromTemplatesMenu_Click);
			// 
			// ListsMenu
			// 
			this.ListsMenu.Text = "Lists...";
			this.ListsMenu.Click += new System.EventHandler(this.ListsMenu_Click);
			// 
			// CategoriesMenu
			// 
			this.CategoriesMenu.Text = "Categories...";
			this.CategoriesMenu.Click += new System.EventHandler(this.CategoriesMenu_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "-";
			// 
			// FontMenu
			// 
			this.FontMenu.Text = "Font...";
			this.FontMenu.Click += new System.EventHandler(this.FontMenu_Click);
			// 
			// PasswordMenu
			// 
			this.PasswordMenu.Text = "Password...";
			this.PasswordMenu.Click += new System.EventHandler(this.PasswordMenu_Click);
			// 
			// StatisticsMenu
			// 
			this.StatisticsMenu.Text = "Statistics...";
			this.StatisticsMenu.Click += new System.EventHandler(this.StatisticsMenu_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "-";
			// 
			// CloseMenu
			// 
			this.CloseMenu.Text = "Close";
			this.CloseMenu.Click += new System.EventHandler(this.CloseMenu_Click);
			// 
			// GoMenu
			// 
			this.GoMenu.MenuItems.Add(this.BackMenu);
			this.GoMenu.MenuItems.Add(this.ForwardMenu);
			this.GoMenu.MenuItems.Add(this.HomeMenu);
			this.GoMenu.Text = "&Go";
			// 
			// BackMenu
			// 
			this.BackMenu.Text = "Back";
			this.BackMenu.Click += new System.EventHandler(this.BackMenu_Click);
			// 
			// ForwardMenu
			// 
			this.ForwardMenu.Text = "Forward";
			this.ForwardMenu.Click += new System.EventHandler(this.ForwardMenu_Click);
			// 
			// HomeMenu
			// 
			this.HomeMenu.Text = "Home";
			this.HomeMenu.Click += new System.EventHandler(this.HomeMenu_Click);
			// 
			// Viewer
			// 
			this.Viewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Viewer.Location = new System.Drawing.Point(0, 0);
			this.Viewer.Name = "Viewer";
			this.Viewer.Size = new System.Drawing.Size(240, 268);
			this.Viewer.TabIndex = 0;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.Viewer);
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.Text = "RenriLix";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.ResumeLayout(false);
		}

		#endregion

		public MainForm( AppWorkspace Workspace )
		{
			// The database is captured before InitializeComponent, but the viewer is not bound to
			// it until MainForm_Load.
			mDatabase = Workspace.PageDatabase;
			InitializeComponent();
		}

		private Font ViewerFont
		{
			get
			{
				Configuration Config = mDatabase.Config;
				// A new Font is built on each read from the four MobileViewFont settings. For
				// example, bold and italic both true give FontStyle.Bold | FontStyle.Italic, and
				// both false give Regular.
				return new Font(Config.MobileViewFontName, Config.MobileViewFontSize, (Config.MobileViewFontBold ? FontStyle.Bold : FontStyle.Regular) | (Config.MobileViewFontItalic ? FontStyle.Italic : FontStyle.Regular));
			}
		}

		/// <summary>
		/// A file opened for the first time offers its wizard before the home page is shown.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			// A read-only file skips the wizard and keeps its new-file flag, because the flag is
			// cleared and written only inside this branch.
			if (mDatabase.Config.IsNewFile && !mDatabase.IsReadOnly)
			{
				NewFileWizardDlg Wizard = new NewFileWizardDlg(mDatabase);
				if (Wizard.HasTemplates)
				{
					Wizard.ShowDialog();
				}
				// The flag is cleared whether or not the wizard was shown, so a writable file gets
				// the offer at most once.
				mDatabase.Config.MarkFileIsNotNew();
				mDatabase.Config.Write(mDatabase);
			}
			// Init supplies the database and font before LoadViewer shows the home page, and the
			// handler is attached before that first load.
			Viewer.Init(mDatabase, ViewerFont);
			Viewer.ViewerNotification += new DataViewerControl.ViewerNoficiationDelegate(ViewerNoficationHandler);
			Viewer.LoadViewer(mDatabase.GetHomePage());
		}

		private void ViewerNoficationHandler(DataViewerControl Sender, DataViewerControl.ViewerAction Action, object Data, ref bool Allow)
		{
			switch (Action)
			{
				case DataViewerControl.ViewerAction.CheckNavigate:
					// Navigation is never vetoed from this form.
					Allow = true;
					break;
				case DataViewerControl.ViewerAction.Navigated:
					Text = Viewer.Title;
					break;
				case DataViewerControl.ViewerAction.WantClose:
					Close();
					break;
				case DataViewerControl.ViewerAction.WantOpenNewViewer:
					DisplayOnePageDlg Dlg = new DisplayOnePageDlg();
					Dlg.Database = mDatabase;
					Dlg.Source = Data;
					Dlg.AllowEditing = true;
					Dlg.ShowDialog();
					// The nested dialog allows editing, so the current page is refreshed after it
					// closes in order to show any changes.
					Viewer.RefreshViewer();
					break;
			}
		}

		private void MainForm_Closing(object sender, CancelEventArgs e)
		{
			// A failed save keeps the window open with the unsaved values.
			e.Cancel = !Viewer.SaveData();
		}

		/// <summary>
		/// Shows Ctrl in a small dialog with OK and Cancel; true on OK. The viewer's category
		/// chooser uses it too.
		/// </summary>
		internal static bool ShowInDialog(string Title, Control Ctrl)
		{
			// Both buttons dock to the bottom, and their DialogResult values end ShowDialog
			// without click handlers. The form is disposed as soon as ShowDialog returns.
			Form Dlg = new Form();
			Button OkBt = new Button();
			Button CancelBt = new Button();
			Dlg.Text = Title;
			Dlg.ClientSize = new Size(240, 268);
			OkBt.Text = "OK";
			OkBt.DialogResult = DialogResult.OK;
			OkBt.Dock = DockStyle.Bottom;
			CancelBt.Text = "Cancel";
			CancelBt.DialogResult = DialogResult.Cancel;
			CancelBt.Dock = DockStyle.Bottom;
			Ctrl.Dock = DockStyle.Fill;
			Dlg.Controls.Add(Ctrl);
			Dlg.Controls.Add(OkBt);
			Dlg.Controls.Add(CancelBt);
			Dlg.AcceptButton = OkBt;
			Dlg.CancelButton = CancelBt;
			using (Dlg)
			{
				return Dlg.ShowDialog() == DialogResult.OK;
			}
		}

		#region Menus

		/// <summary>
		/// Font, Statistics and Close stay enabled for a read-only file.
		/// </summary>
		private void FileMenu_Popup(object sender, EventArgs e)
		{
			// A reader changes nothing.
			AddFromTemplatesMenu.Enabled = ListsMenu.Enabled = CategoriesMenu.Enabled = PasswordMenu.Enabled = !mDatabase.IsReadOnly;
		}

		private void AddFromTemplatesMenu_Click(object sender, EventArgs e)
		{
			// Unsaved edits on the current page are saved first, and a failed save cancels the
			// command.
			if (!Viewer.SaveData()) return;
			AddFromTemplateControl Ctrl = new AddFromTemplateControl();
			Ctrl.Init(mDatabase, true);
			if (ShowInDialog("Add Data From Templates", Ctrl))
			{
				try
				{
					// The finally block restores the cursor even if ImportData throws.
					Cursor.Current = Cursors.WaitCursor;
					mDatabase.ImportData(Ctrl.GetSelectedTemplates());
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
				Viewer.RefreshViewer(true);
			}
		}

		private void ListsMenu_Click(object sender, EventArgs e)
		{
			if (!Viewer.SaveData()) return;
			new DataListEditorDlg(mDatabase).ShowDialog();
			Viewer.RefreshViewer(true);
		}

		private void CategoriesMenu_Click(object sender, EventArgs e)
		{
			if (!Viewer.SaveData()) return;
			CategoryChooserControl Ctrl = new CategoryChooserControl();
			Ctrl.Init(mDatabase);
			if (ShowInDialog("Categories", Ctrl))
			{
				// Category changes are kept only on OK; Cancel discards them without calling Save.
				Ctrl.Save();
				Viewer.RefreshViewer(true);
			}
		}

		private void FontMenu_Click(object sender, EventArgs e)
		{
			FontDialog Dlg = new FontDialog();
			Dlg.FontName = mDatabase.Config.MobileViewFontName;
			Dlg.FontSize = mDatabase.Config.MobileViewFontSize;
			Dlg.FontBold = mDatabase.Config.MobileViewFontBold;
			Dlg.FontItalic = mDatabase.Config.MobileViewFontItalic;
			if (Dlg.ShowDialog() == DialogResult.OK)
			{
				mDatabase.Config.MobileViewFontName = Dlg.FontName;
				mDatabase.Config.MobileViewFontSize = Dlg.FontSize;
				mDatabase.Config.MobileViewFontBold = Dlg.FontBold;
				mDatabase.Config.MobileViewFontItalic = Dlg.FontItalic;
				// For a read-only file the new font still applies in memory for this session but
				// is not written to the file.
				if (!mDatabase.IsReadOnly)
				{
					mDatabase.Config.Write(mDatabase);
				}
				// Init is called again so the viewer has the new font before the refresh.
				Viewer.Init(mDatabase, ViewerFont);
				Viewer.RefreshViewer(true);
			}
		}

		private void PasswordMenu_Click(object sender, EventArgs e)
		{
			GetPasswordDlg Dlg = new GetPasswordDlg();
			// Confirmation is on and both boxes start filled with the current password, so OK
			// without edits writes the same password back.
			Dlg.RequireConfirmation = true;
			Dlg.Password = mDatabase.Config.Password;
			if (Dlg.ShowDialog() == DialogResult.OK)
			{
				mDatabase.Config.Password = Dlg.Password;
				mDatabase.Config.Write(mDatabase);
			}
		}

		private void StatisticsMenu_Click(object sender, EventArgs e)
		{
			DatabaseStatisticsDlg Dlg = new DatabaseStatisticsDlg();
			Dlg.Database = mDatabase;
			Dlg.ShowDialog();
		}

		private void CloseMenu_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void BackMenu_Click(object sender, EventArgs e)
		{
			Viewer.NavigateBack();
		}

		private void ForwardMenu_Click(object sender, EventArgs e)
		{
			Viewer.NavigateForward();
		}

		private void HomeMenu_Click(object sender, EventArgs e)
		{
			// Home leaves the current page only once its data has been saved.
			if (Viewer.SaveData())
			{
				Viewer.LoadViewer(mDatabase.GetHomePage());
			}
		}

		#endregion
	}
}
