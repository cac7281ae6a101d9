/*
 * Lets the user rename a page type or replace its layout through two sub-dialogs, each reached
 * from both a menu item and a button. Source must be set before Load, which shows the name and,
 * for read-only pages, disables both edit paths. Each accepted edit sets a shared flag, and the
 * Closing handler turns that flag into the dialog result. Database reads and writes are wrapped in
 * Begin and End, with End in a finally block.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	/// <summary>
	/// Edits a page type: its name and its layout. Closes with OK when either changed.
	/// </summary>
	public class EditOneTemplateDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem PageMenu;
		private System.Windows.Forms.MenuItem EditLayoutMenu;
		private System.Windows.Forms.MenuItem EditNameMenu;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem CloseMenu;
		private System.Windows.Forms.Label NameLabel;
		private System.Windows.Forms.Label ExplanationLabel;
		private System.Windows.Forms.Button EditNameBt;
		private System.Windows.Forms.Button EditLayoutBt;
		private System.Windows.Forms.Button CloseBt;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set through Source; every handler reads it, so it must not be null by Load.
		/// </summary>
		private Page mSource;
		/// <summary>
		/// Never reset, so once one edit is saved the result stays OK even if later edits are
		/// cancelled.
		/// </summary>
		private bool mChanged;

		public EditOneTemplateDlg()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The page type to edit. Must be set before the dialog is shown.
		/// </summary>
		public Page Source
		{
			get { return mSource; }
			set { mSource = value; }
		}

		/// <summary>
		/// The layout text of a page, as the layout editor takes it.
		/// </summary>
		internal static string GetLayoutText( Page Page )
		{
			try
			{
				// End sits in finally, so the Begin/End pair stays balanced even when loading the
				// layout throws.
				Page.Database.Begin();
				return Page.GetLayoutDocument( false ).OuterXml;
			}
			finally
			{
				Page.Database.End();
			}
		}

		private void EditOneTemplateDlg_Load( object sender, System.EventArgs e )
		{
			ShowName();
			// Read-only pages still show their name, but the button and the menu item for each
			// edit are both disabled.
			bool CanEdit = !mSource.IsReadOnly;
			EditNameBt.Enabled = CanEdit;
			EditNameMenu.Enabled = CanEdit;
			EditLayoutBt.Enabled = CanEdit;
			EditLayoutMenu.Enabled = CanEdit;
		}

		private void ShowName()
		{
			NameLabel.Text = "Page Type: " + mSource.Name;
			Text = mSource.Name;
		}

		private void EditName_Click( object sender, System.EventArgs e )
		{
			EditPageNameDlg Dlg = new EditPageNameDlg();
			Dlg.ThePage = mSource;
			Dlg.AllowUnnamed = false;
			if (Dlg.ShowDialog() == DialogResult.OK)
			{
				mChanged = true;
				ShowName();
			}
		}

		private void EditLayout_Click( object sender, System.EventArgs e )
		{
			// The old text is kept for comparison, so an OK with unchanged text neither writes nor
			// marks the dialog changed.
			string OldXml = GetLayoutText( mSource );
			EditPageLayoutXmlDlg Dlg = new EditPageLayoutXmlDlg( mSource.Database );
			Dlg.TheXml = OldXml;
			Dlg.Text = mSource.Name;
			if (Dlg.ShowDialog() == DialogResult.OK && Dlg.TheXml != OldXml)
			{
				try
				{
					mSource.Database.Begin();
					mSource.SetLayout( Dlg.TheXml );
				}
				finally
				{
					mSource.Database.End();
				}
				mChanged = true;
			}
		}

		private void Close_Click( object sender, System.EventArgs e )
		{
			Close();
		}

		/// <summary>
		/// However the dialog is closed, OK tells the caller that something was saved.
		/// </summary>
		private void EditOneTemplateDlg_Closing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			DialogResult = mChanged ? DialogResult.OK : DialogResult.Cancel;
		}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.PageMenu = new System.Windows.Forms.MenuItem();
			this.EditLayoutMenu = new System.Windows.Forms.MenuItem();
			this.EditNameMenu = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.CloseMenu = new System.Windows.Forms.MenuItem();
			this.NameLabel = new System.Windows.Forms.Label();
			this.ExplanationLabel = new System.Windows.Forms.Label();
			this.EditNameBt = new System.Windows.Forms.Button();
			this.EditLayoutBt = new System.Windows.Forms.Button();
			this.CloseBt = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.PageMenu);
			// 
			// PageMenu
			// 
			this.PageMenu.MenuItems.Add(this.EditLayoutMenu);
			this.PageMenu.MenuItems.Add(this.EditNameMenu);
			this.PageMenu.MenuItems.Add(this.menuItem1);
			this.PageMenu.MenuItems.Add(this.CloseMenu);
			this.PageMenu.Text = "Page";
			// 
			// EditLayoutMenu
			// 
			this.EditLayoutMenu.Text = "Edit Layout";
			this.EditLayoutMenu.Click += new System.EventHandler(this.EditLayout_Click);
			// 
			// EditNameMenu
			// 
			this.EditNameMenu.Text = "Edit Name";
			this.EditNameMenu.Click += new System.EventHandler(this.EditName_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "-";
			// 
			// CloseMenu
			// 
			this.CloseMenu.Text = "Close";
			this.CloseMenu.Click += new System.EventHandler(this.Close_Click);
			// 
			// NameLabel
			// 
			this.NameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.NameLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.NameLabel.Location = new System.Drawing.Point(3, 6);
			this.NameLabel.Name = "NameLabel";
			this.NameLabel.Size = new System.Drawing.Size(234, 20);
			// 
			// ExplanationLabel
			// 
			this.ExplanationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.ExplanationLabel.Location = new System.Drawing.Point(3, 30);
			this.ExplanationLabel.Name = "ExplanationLabel";
			this.ExplanationLabel.Size = new System.Drawing.Size(234, 60);
			this.ExplanationLabel.Text = "The name is how pages choose this page type.  The layout decides the fields " +
				"and links that its pages show.";
			// 
			// EditNameBt
			// 
			this.EditNameBt.Location = new System.Drawing.Point(3, 96);
			this.EditNameBt.Name = "EditNameBt";
			this.EditNameBt.Size = new System.Drawing.Size(110, 23);
			this.EditNameBt.TabIndex = 1;
			this.EditNameBt.Text = "Edit Name...";
			this.EditNameBt.Click += new System.EventHandler(this.EditName_Click);
			// 
			// EditLayoutBt
			// 
			this.EditLayoutBt.Location = new System.Drawing.Point(3, 125);
			this.EditLayoutBt.Name = "EditLayoutBt";
			this.EditLayoutBt.Size = new System.Drawing.Size(110, 23);
			this.EditLayoutBt.TabIndex = 2;
			this.EditLayoutBt.Text = "Edit Layout...";
			this.EditLayoutBt.Click += new System.EventHandler(this.EditLayout_Click);
			// 
			// CloseBt
			// 
			this.CloseBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.CloseBt.Location = new System.Drawing.Point(162, 125);
			this.CloseBt.Name = "CloseBt";
			this.CloseBt.Size = new System.Drawing.Size(75, 23);
			this.CloseBt.TabIndex = 3;
			this.CloseBt.Text = "Close";
			this.CloseBt.Click += new System.EventHandler(this.Close_Click);
			// 
			// EditOneTemplateDlg
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.CloseBt;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.CloseBt);
			this.Controls.Add(this.EditLayoutBt);
			this.Controls.Add(this.EditNameBt);
			this.Controls.Add(this.ExplanationLabel);
			this.Controls.Add(this.NameLabel);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "EditOneTemplateDlg";
			this.Text = "Edit Page Type";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EditOneTemplateDlg_Closing);
			this.Load += new System.EventHandler(this.EditOneTemplateDlg_Load);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
