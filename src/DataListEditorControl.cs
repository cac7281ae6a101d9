/*
 * Fills a list box with every row of the Lists table, sorted by name, and lets the user add,
 * rename, edit and delete those lists. Init must run before the list methods, since each one reads
 * through mDatabase, which Init stores and Uninit clears. Add, rename and delete each wrap their
 * database work in Begin and End, then refill the box through LoadLists. LoadLists reselects the
 * given list and updates the buttons through the selection handler. New names are trimmed and
 * checked by CheckName before anything is written.
 */
using System;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	/// <summary>
	/// Lists the database's lists and adds, renames, edits and deletes them. Every change goes
	/// to the database at once.
	/// </summary>
	public class DataListEditorControl : UserControl
	{
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Set by Init and cleared by Uninit; every database method here dereferences it.
		/// </summary>
		private PageDatabase mDatabase;

		public DataListEditorControl()
		{
			InitializeComponent();
		}

		public void Init( PageDatabase Database )
		{
			mDatabase = Database;
			// No list is selected after the first load, so Rename, Edit and Delete stay disabled.
			LoadLists( Guid.Empty );
		}

		/// <summary>
		/// Also called when Init never ran.
		/// </summary>
		public void Uninit()
		{
			ListsCtr.Items.Clear();
			mDatabase = null;
		}

		/// <summary>
		/// Refills the box by name and selects the list with SelectId, if any.
		/// </summary>
		private void LoadLists( Guid SelectId )
		{
			// EndUpdate sits in the finally block, so the box repaints even if the query throws.
			ListsCtr.BeginUpdate();
			try
			{
				mDatabase.Begin();
				ListsCtr.Items.Clear();
				using (SqlCeDataReader Rdr = mDatabase.DbExecuteReader( "SELECT DataId, Name FROM Lists ORDER BY Name" ))
				{
					while (Rdr.Read())
					{
						DataList Lst = new DataList( mDatabase, Rdr.GetGuid( 0 ) );
						int Inx = ListsCtr.Items.Add( Lst );
						if (Lst.DataId == SelectId)
						{
							ListsCtr.SelectedIndex = Inx;
						}
					}
				}
			}
			finally
			{
				mDatabase.End();
				ListsCtr.EndUpdate();
			}
			// Called directly so the name box and buttons match the new selection, whatever events
			// the refill raised.
			ListsCtr_SelectedIndexChanged( this, EventArgs.Empty );
		}

		private DataList SelectedList
		{
			get { return ListsCtr.SelectedItem as DataList; }
		}

		/// <summary>
		/// A name must not be blank nor belong to another list. Says so when it does.
		/// </summary>
		private bool CheckName( string Name, DataList Renamed )
		{
			if (Name == "")
			{
				MessageBox.Show( "You must provide a list name.", "List name blank" );
				return false;
			}
			DataList Existing = mDatabase.GetDataList( Name );
			// A match on the list being renamed is allowed: renaming list A finds A itself and
			// passes, but finding list B fails.
			if (Existing != null && (Renamed == null || Existing.DataId != Renamed.DataId))
			{
				MessageBox.Show( string.Format( "There is already a list named \"{0}\".", Name ), "List name in use" );
				return false;
			}
			return true;
		}

		/// <summary>
		/// Creates an empty list. Returns null when the name is refused.
		/// </summary>
		public DataList AddList( string Name )
		{
			// Trimming first means a name of only spaces becomes "" and is refused as blank.
			Name = Name.Trim();
			if (!CheckName( Name, null ))
			{
				return null;
			}
			DataList Lst;
			try
			{
				mDatabase.Begin();
				Guid DataId = Guid.NewGuid();
				mDatabase.DbExecute( @"INSERT INTO Lists (DataId, Name, Contents) VALUES (@DataId, @Name, @Contents)", true,
					new SqlCeParameter( "@DataId", DataId ),
					new SqlCeParameter( "@Name", Name ),
					new SqlCeParameter( "@Contents", "" ) );
				// Reached only when the insert did not throw; an exception leaves after End runs,
				// with the box not refilled.
				Lst = new DataList( mDatabase, DataId );
			}
			finally
			{
				mDatabase.End();
			}
			LoadLists( Lst.DataId );
			return Lst;
		}

		/// <summary>
		/// With UpdateReferences, layouts that name the list follow the new name.
		/// </summary>
		public void RenameList( DataList List, string NewName, bool UpdateReferences )
		{
			NewName = NewName.Trim();
			// A name unchanged after trimming does nothing and shows no message.
			if (NewName == List.Name || !CheckName( NewName, List ))
			{
				return;
			}
			try
			{
				mDatabase.Begin();
				List.SetName( NewName, UpdateReferences );
			}
			finally
			{
				mDatabase.End();
			}
			LoadLists( List.DataId );
		}

		public void DeleteList( DataList List )
		{
			try
			{
				mDatabase.Begin();
				List.Delete();
			}
			finally
			{
				mDatabase.End();
			}
			// The deleted list can't be reselected, so the box ends with no selection and the
			// buttons disabled.
			LoadLists( Guid.Empty );
		}

		private void ListsCtr_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			DataList Lst = SelectedList;
			if (Lst != null)
			{
				// With no selection the name box keeps its text, ready for Add.
				NameCtr.Text = Lst.Name;
			}
			RenameBt.Enabled = Lst != null;
			EditBt.Enabled = Lst != null;
			DeleteBt.Enabled = Lst != null;
		}

		private void AddBt_Click( object sender, System.EventArgs e )
		{
			AddList( NameCtr.Text );
		}

		private void RenameBt_Click( object sender, System.EventArgs e )
		{
			if (SelectedList != null)
			{
				// The checkbox starts checked, so by default page references follow the new name.
				RenameList( SelectedList, NameCtr.Text, UpdateReferencesChk.Checked );
			}
		}

		private void EditBt_Click( object sender, System.EventArgs e )
		{
			if (SelectedList != null)
			{
				EditOneListDlg Dlg = new EditOneListDlg( SelectedList );
				Dlg.Text = SelectedList.Name;
				Dlg.ShowDialog();
			}
		}

		private void DeleteBt_Click( object sender, System.EventArgs e )
		{
			DataList Lst = SelectedList;
			// Button2 (No) is the default, so pressing Enter does not delete.
			if (Lst != null && MessageBox.Show( string.Format( "Delete the list \"{0}\"?", Lst.Name ), "Delete list",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 ) == DialogResult.Yes)
			{
				DeleteList( Lst );
			}
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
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
			this.ListsCtr = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.NameCtr = new System.Windows.Forms.TextBox();
			this.UpdateReferencesChk = new System.Windows.Forms.CheckBox();
			this.AddBt = new System.Windows.Forms.Button();
			this.RenameBt = new System.Windows.Forms.Button();
			this.EditBt = new System.Windows.Forms.Button();
			this.DeleteBt = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ListsCtr
			// 
			this.ListsCtr.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.ListsCtr.Location = new System.Drawing.Point(3, 3);
			this.ListsCtr.Name = "ListsCtr";
			this.ListsCtr.Size = new System.Drawing.Size(234, 158);
			this.ListsCtr.TabIndex = 0;
			this.ListsCtr.SelectedIndexChanged += new System.EventHandler(this.ListsCtr_SelectedIndexChanged);
			this.ListsCtr.DoubleClick += new System.EventHandler(this.EditBt_Click);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label1.Location = new System.Drawing.Point(3, 166);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(234, 17);
			this.label1.Text = "List name";
			// 
			// NameCtr
			// 
			this.NameCtr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.NameCtr.Location = new System.Drawing.Point(3, 185);
			this.NameCtr.Name = "NameCtr";
			this.NameCtr.Size = new System.Drawing.Size(234, 25);
			this.NameCtr.TabIndex = 1;
			// 
			// UpdateReferencesChk
			// 
			this.UpdateReferencesChk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.UpdateReferencesChk.Checked = true;
			this.UpdateReferencesChk.CheckState = System.Windows.Forms.CheckState.Checked;
			this.UpdateReferencesChk.Location = new System.Drawing.Point(3, 213);
			this.UpdateReferencesChk.Name = "UpdateReferencesChk";
			this.UpdateReferencesChk.Size = new System.Drawing.Size(234, 20);
			this.UpdateReferencesChk.TabIndex = 2;
			this.UpdateReferencesChk.Text = "Update Page References";
			// 
			// AddBt
			// 
			this.AddBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.AddBt.Location = new System.Drawing.Point(3, 239);
			this.AddBt.Name = "AddBt";
			this.AddBt.Size = new System.Drawing.Size(55, 23);
			this.AddBt.TabIndex = 3;
			this.AddBt.Text = "Add";
			this.AddBt.Click += new System.EventHandler(this.AddBt_Click);
			// 
			// RenameBt
			// 
			this.RenameBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.RenameBt.Enabled = false;
			this.RenameBt.Location = new System.Drawing.Point(62, 239);
			this.RenameBt.Name = "RenameBt";
			this.RenameBt.Size = new System.Drawing.Size(55, 23);
			this.RenameBt.TabIndex = 4;
			this.RenameBt.Text = "Rename";
			this.RenameBt.Click += new System.EventHandler(this.RenameBt_Click);
			// 
			// EditBt
			// 
			this.EditBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.EditBt.Enabled = false;
			this.EditBt.Location = new System.Drawing.Point(121, 239);
			this.EditBt.Name = "EditBt";
			this.EditBt.Size = new System.Drawing.Size(55, 23);
			this.EditBt.TabIndex = 5;
			this.EditBt.Text = "Edit...";
			this.EditBt.Click += new System.EventHandler(this.EditBt_Click);
			// 
			// DeleteBt
			// 
			this.DeleteBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.DeleteBt.Enabled = false;
			this.DeleteBt.Location = new System.Drawing.Point(180, 239);
			this.DeleteBt.Name = "DeleteBt";
			this.DeleteBt.Size = new System.Drawing.Size(57, 23);
			this.DeleteBt.TabIndex = 6;
			this.DeleteBt.Text = "Delete";
			this.DeleteBt.Click += new System.EventHandler(this.DeleteBt_Click);
			// 
			// DataListEditorControl
			// 
			this.Controls.Add(this.DeleteBt);
			this.Controls.Add(this.EditBt);
			this.Controls.Add(this.RenameBt);
			this.Controls.Add(this.AddBt);
			this.Controls.Add(this.UpdateReferencesChk);
			this.Controls.Add(this.NameCtr);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ListsCtr);
			this.Name = "DataListEditorControl";
			this.Size = new System.Drawing.Size(240, 268);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.ListBox ListsCtr;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox NameCtr;
		private System.Windows.Forms.CheckBox UpdateReferencesChk;
		private System.Windows.Forms.Button AddBt;
		private System.Windows.Forms.Button RenameBt;
		private System.Windows.Forms.Button EditBt;
		private System.Windows.Forms.Button DeleteBt;
	}
}
