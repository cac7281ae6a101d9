/*
 * Modal password prompt: the caller sets RequireConfirmation and Password, shows the dialog, and
 * reads Password back after an OK result. OK closes the dialog only when confirmation is off or
 * both boxes match. Cancel ends the dialog through its designer-set DialogResult without any
 * check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenriLix
{
	/// <summary>
	/// Asks for a file's password. With RequireConfirmation the password must be typed twice.
	/// </summary>
	public class GetPasswordDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox PasswordCtr;
		private System.Windows.Forms.Label ConfirmLabel;
		private System.Windows.Forms.TextBox ConfirmCtr;
		private System.Windows.Forms.Button OkBt;
		private System.Windows.Forms.Button CancelBt;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Holds the same value as the confirm controls' Visible state; OkBt_Click reads this
		/// field, not the controls, to decide whether to compare the boxes.
		/// </summary>
		private bool mRequireConfirmation;

		public GetPasswordDlg()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows or hides the second box.
		/// </summary>
		public bool RequireConfirmation
		{
			get { return mRequireConfirmation; }
			set
			{
				mRequireConfirmation = value;
				ConfirmLabel.Visible = value;
				ConfirmCtr.Visible = value;
			}
		}

		/// <summary>
		/// Setting it fills both boxes.
		/// </summary>
		public string Password
		{
			get { return PasswordCtr.Text; }
			set
			{
				PasswordCtr.Text = value;
				// Filling ConfirmCtr too means a preset password passes the match check in
				// OkBt_Click unless the user edits one box; reading returns only the first box.
				ConfirmCtr.Text = value;
			}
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
			this.PasswordCtr = new System.Windows.Forms.TextBox();
			this.ConfirmLabel = new System.Windows.Forms.Label();
			this.ConfirmCtr = new System.Windows.Forms.TextBox();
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
			this.label1.Text = "Password";
			// 
			// PasswordCtr
			// 
			this.PasswordCtr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.PasswordCtr.Location = new System.Drawing.Point(3, 29);
			this.PasswordCtr.Name = "PasswordCtr";
			this.PasswordCtr.PasswordChar = '*';
			this.PasswordCtr.Size = new System.Drawing.Size(231, 25);
			this.PasswordCtr.TabIndex = 1;
			// 
			// ConfirmLabel
			// 
			this.ConfirmLabel.Location = new System.Drawing.Point(3, 60);
			this.ConfirmLabel.Name = "ConfirmLabel";
			this.ConfirmLabel.Size = new System.Drawing.Size(231, 17);
			this.ConfirmLabel.Text = "Type the password again";
			this.ConfirmLabel.Visible = false;
			// 
			// ConfirmCtr
			// 
			this.ConfirmCtr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.ConfirmCtr.Location = new System.Drawing.Point(3, 80);
			this.ConfirmCtr.Name = "ConfirmCtr";
			this.ConfirmCtr.PasswordChar = '*';
			this.ConfirmCtr.Size = new System.Drawing.Size(231, 25);
			this.ConfirmCtr.TabIndex = 2;
			this.ConfirmCtr.Visible = false;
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
			// 
			// GetPasswordDlg
			// 
			this.AcceptButton = this.OkBt;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.CancelBt;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.CancelBt);
			this.Controls.Add(this.OkBt);
			this.Controls.Add(this.ConfirmCtr);
			this.Controls.Add(this.ConfirmLabel);
			this.Controls.Add(this.PasswordCtr);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "GetPasswordDlg";
			this.Text = "Password";
			this.Activated += new System.EventHandler(this.GetPasswordDlg_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The dialog is reused after a wrong password, so the old text is selected for retyping.
		/// </summary>
		private void GetPasswordDlg_Activated( object sender, System.EventArgs e )
		{
			PasswordCtr.Focus();
			PasswordCtr.SelectAll();
		}

		private void OkBt_Click( object sender, System.EventArgs e )
		{
			// This is an exact, case-sensitive string comparison. With confirmation off the second
			// box is hidden and ignored, even if it holds different text.
			if ( mRequireConfirmation && PasswordCtr.Text != ConfirmCtr.Text )
			{
				MessageBox.Show( "The two passwords are not the same.  Type the password again in both boxes.", "Passwords differ" );
				// The dialog stays open.
				return;
			}

			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
