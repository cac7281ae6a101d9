/*
 * Lets the user rename ThePage, which must be set before the form loads, because Load copies its
 * current name into the text box. OK trims the name and refuses a blank one when AllowUnnamed is
 * false. It then passes the name to SetName along with the Update Page References check box, which
 * starts checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	public class EditPageNameDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox NameCtr;
		private System.Windows.Forms.Button OkBt;
		private System.Windows.Forms.Button CancelBt;
		private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.CheckBox UpdateReferencesChk;
		private System.ComponentModel.IContainer components;

		public EditPageNameDlg()
		{
			InitializeComponent();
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
            this.OkBt = new System.Windows.Forms.Button();
            this.CancelBt = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.UpdateReferencesChk = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 17);
            this.label1.Text = "Name";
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
            // OkBt
            // 
            this.OkBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.OkBt.Location = new System.Drawing.Point(77, 87);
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
            this.CancelBt.Location = new System.Drawing.Point(158, 87);
            this.CancelBt.Name = "CancelBt";
            this.CancelBt.Size = new System.Drawing.Size(75, 23);
            this.CancelBt.TabIndex = 3;
            this.CancelBt.Text = "Cancel";
            this.CancelBt.Click += new System.EventHandler(this.CancelBt_Click);
            // 
            // UpdateReferencesChk
            // 
            this.UpdateReferencesChk.Checked = true;
            this.UpdateReferencesChk.CheckState = System.Windows.Forms.CheckState.Checked;
            this.UpdateReferencesChk.Location = new System.Drawing.Point(4, 61);
            this.UpdateReferencesChk.Name = "UpdateReferencesChk";
            this.UpdateReferencesChk.Size = new System.Drawing.Size(229, 20);
            this.UpdateReferencesChk.TabIndex = 5;
            this.UpdateReferencesChk.Text = "Update Page References";
            // 
            // EditPageNameDlg
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.UpdateReferencesChk);
            this.Controls.Add(this.CancelBt);
            this.Controls.Add(this.OkBt);
            this.Controls.Add(this.NameCtr);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "EditPageNameDlg";
            this.Text = "Edit Page Type Name";
            this.Load += new System.EventHandler(this.EditPageNameDlg_Load);
            this.ResumeLayout(false);

		}
		#endregion

		public Data.Page ThePage;
		/// <summary>
		/// When true (the default), an empty name is accepted.
		/// </summary>
		public bool AllowUnnamed = true;

		private void OkBt_Click( object sender, System.EventArgs e )
		{
			NameCtr.Text = NameCtr.Text.Trim();

			if ( ! AllowUnnamed && NameCtr.Text == "" )
			{
				MessageBox.Show( "You must provide a page name.", "Page name blank" );
				return;
			}

			ThePage.SetName( NameCtr.Text.Trim(), UpdateReferencesChk.Checked );
			
			DialogResult = DialogResult.OK;
			Close();
		}

		private void CancelBt_Click( object sender, System.EventArgs e )
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void EditPageNameDlg_Load( object sender, System.EventArgs e )
		{
			NameCtr.Text = ThePage.Name;
		}
	}
}
