/*
 * A dialog that creates a new page type. On load it fills the copy-from list from the database. On
 * OK it checks the trimmed name, optionally reads another page type's layout, and then creates,
 * names and lays out the new page. Each database access sits between Database.Begin and End, with
 * End in a finally block, so the pair stays balanced on early returns and exceptions. The caller
 * sets Database before showing the dialog and reads NewTemplate once the result is OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	/// <summary>
	/// Creates a new page type with a name of its own, optionally with a copy of another page
	/// type's layout.
	/// </summary>
	public class NewTemplateDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox NameCtr;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox CopyFromCtr;
		private System.Windows.Forms.Button OkBt;
		private System.Windows.Forms.Button CancelBt;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.ComponentModel.IContainer components;

		private PageDatabase mDatabase;
		private Page mNewTemplate;

		public NewTemplateDlg()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Must be set before the dialog is shown.
		/// </summary>
		public PageDatabase Database
		{
			get { return mDatabase; }
			set { mDatabase = value; }
		}

		/// <summary>
		/// The page type created on OK, otherwise null.
		/// </summary>
		public Page NewTemplate
		{
			get { return mNewTemplate; }
		}

		/// <summary>
		/// The first choice, blank, copies no layout. The default page type is preselected.
		/// </summary>
		private void NewTemplateDlg_Load( object sender, System.EventArgs e )
		{
			CopyFromCtr.Items.Add( "" );
			try
			{
				mDatabase.Begin();
				foreach (string Name in mDatabase.GetPageTypeNames())
				{
					CopyFromCtr.Items.Add( Name );
				}
				Page Default = mDatabase.DefaultPageType;
				// IndexOf gives -1 when the default's name is not among the listed names. Math.Max
				// turns that into 0, the blank entry, so the selection is never an invalid index.
				CopyFromCtr.SelectedIndex = Default != null ? Math.Max( 0, CopyFromCtr.Items.IndexOf( Default.Name ) ) : 0;
			}
			finally
			{
				mDatabase.End();
			}
		}

		private void OkBt_Click( object sender, System.EventArgs e )
		{
			// The trimmed text is written back so the box shows the name that will be stored. A
			// name made only of spaces becomes blank and is rejected just below.
			NameCtr.Text = NameCtr.Text.Trim();
			string Name = NameCtr.Text;

			if (Name == "")
			{
				MessageBox.Show( "You must provide a page type name.", "Page type name blank" );
				return;
			}

			try
			{
				mDatabase.Begin();
				if (mDatabase.GetPageType( Name ) != null)
				{
					MessageBox.Show( string.Format( "There is already a page type named \"{0}\".", Name ), "Page type name in use" );
					// Returning here still runs the finally block, so End balances Begin, and the
					// dialog stays open for another name.
					return;
				}

				string Layout = "";
				// The blank first entry gives empty Text, so no lookup runs and CopyFrom stays
				// null.
				Page CopyFrom = CopyFromCtr.Text != "" ? mDatabase.GetPageType( CopyFromCtr.Text ) : null;
				if (CopyFrom != null)
				{
					Layout = EditOneTemplateDlg.GetLayoutText( CopyFrom );
				}

				mNewTemplate = mDatabase.CreateNewPage( PagePurpose.PageType, null );
				mNewTemplate.SetName( Name, false );
				// The layout is set only when a source page type gave non-empty text; otherwise
				// the new page keeps whatever CreateNewPage gave it.
				if (Layout != "")
				{
					mNewTemplate.SetLayout( Layout );
				}
			}
			finally
			{
				mDatabase.End();
			}

			// Reached only on success: both error branches return earlier, and an exception leaves
			// after End without closing the dialog.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void CancelBt_Click( object sender, System.EventArgs e )
		{
			DialogResult = DialogResult.Cancel;
			Close();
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
			this.label1 = new System.Windows.Forms.Label();
			this.NameCtr = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.CopyFromCtr = new System.Windows.Forms.ComboBox();
			this.OkBt = new System.Windows.Forms.Button();
			this.CancelBt = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(231, 17);
			this.label1.Text = "Name of the new page type";
			// 
			// NameCtr
			// 
			this.NameCtr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.NameCtr.Location = new System.Drawing.Point(3, 29);
			this.NameCtr.Name = "NameCtr";
			this.NameCtr.Size = new System.Drawing.Size(231, 25);
			this.NameCtr.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(3, 62);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(231, 17);
			this.label2.Text = "Copy the layout of";
			// 
			// CopyFromCtr
			// 
			this.CopyFromCtr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.CopyFromCtr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CopyFromCtr.Location = new System.Drawing.Point(3, 82);
			this.CopyFromCtr.Name = "CopyFromCtr";
			this.CopyFromCtr.Size = new System.Drawing.Size(231, 22);
			this.CopyFromCtr.TabIndex = 2;
			// 
			// OkBt
			// 
			this.OkBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.OkBt.Location = new System.Drawing.Point(77, 115);
			this.OkBt.Name = "OkBt";
			this.OkBt.Size = new System.Drawing.Size(75, 23);
			this.OkBt.TabIndex = 3;
			this.OkBt.Text = "OK";
			this.OkBt.Click += new System.EventHandler(this.OkBt_Click);
			// 
			// CancelBt
			// 
			this.CancelBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBt.Location = new System.Drawing.Point(158, 115);
			this.CancelBt.Name = "CancelBt";
			this.CancelBt.Size = new System.Drawing.Size(75, 23);
			this.CancelBt.TabIndex = 4;
			this.CancelBt.Text = "Cancel";
			this.CancelBt.Click += new System.EventHandler(this.CancelBt_Click);
			// 
			// NewTemplateDlg
			// 
			this.AcceptButton = this.OkBt;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.CancelBt;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.CancelBt);
			this.Controls.Add(this.OkBt);
			this.Controls.Add(this.CopyFromCtr);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.NameCtr);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "NewTemplateDlg";
			this.Text = "New Page Type";
			this.Load += new System.EventHandler(this.NewTemplateDlg_Load);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
