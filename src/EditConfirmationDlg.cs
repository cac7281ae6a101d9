/*
 * Opens a file in the application associated with it, then asks whether to write the edited file
 * back to the database. Loading the form starts the file and a 3-second timer. When the timer
 * fires, the dialog shows Update and Cancel buttons, or only a return button when AllowUpdate is
 * false. The caller reads DialogResult: OK means update, and Cancel means the file is left as it
 * was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace RenriLix
{
	public class EditConfirmationDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label MessageLabel;
		private System.Windows.Forms.Button UpdateBt;
		private System.Windows.Forms.Button CancelBt;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;

		public EditConfirmationDlg()
		{
			InitializeComponent();
		}

		public EditConfirmationDlg( string Filename, bool AllowUpdate ) : this()
		{
			// Only the name without its extension is shown; Filename itself must be something
			// Process.Start can open.
			MessageLabel.Text = String.Format("Opening \"{0}\"", Path.GetFileNameWithoutExtension(Filename));
			this.Filename = Filename;
			this.AllowUpdate = AllowUpdate;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditConfirmationDlg));
            this.MessageLabel = new System.Windows.Forms.Label();
            this.UpdateBt = new System.Windows.Forms.Button();
            this.CancelBt = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // MessageLabel
            // 
            this.MessageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.MessageLabel.Location = new System.Drawing.Point(4, 17);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new System.Drawing.Size(233, 82);
            // 
            // UpdateBt
            // 
            this.UpdateBt.Location = new System.Drawing.Point(4, 118);
            this.UpdateBt.Name = "UpdateBt";
            this.UpdateBt.Size = new System.Drawing.Size(218, 30);
            this.UpdateBt.TabIndex = 1;
            this.UpdateBt.Text = "Update File in Database";
            this.UpdateBt.Visible = false;
            this.UpdateBt.Click += new System.EventHandler(this.UpdateBt_Click);
            // 
            // CancelBt
            // 
            this.CancelBt.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.CancelBt.Location = new System.Drawing.Point(4, 154);
            this.CancelBt.Name = "CancelBt";
            this.CancelBt.Size = new System.Drawing.Size(218, 30);
            this.CancelBt.TabIndex = 1;
            this.CancelBt.Text = "Cancel (no update)";
            this.CancelBt.Visible = false;
            this.CancelBt.Click += new System.EventHandler(this.CancelBt_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 3000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // EditConfirmationDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.CancelBt);
            this.Controls.Add(this.UpdateBt);
            this.Controls.Add(this.MessageLabel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "EditConfirmationDlg";
            this.Text = "RenriLix!";
            this.Load += new System.EventHandler(this.EditConfirmationDlg_Load);
            this.ResumeLayout(false);

		}
		#endregion

		string Filename;
		bool AllowUpdate;

		private void UpdateBt_Click( object sender, System.EventArgs e )
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void CancelBt_Click( object sender, System.EventArgs e )
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void EditConfirmationDlg_Load( object sender, System.EventArgs e )
		{
			// Showing the form and pumping messages first lets its text paint before Process.Start
			// runs.
			Show();
			Application.DoEvents();

			Process.Start( Filename, "" );
			timer1.Enabled = true;
		}

		private void timer1_Tick( object sender, System.EventArgs e )
		{
			if ( AllowUpdate )
			{
				MessageLabel.Text = String.Format("File \"{0}\" was opened in it's application.  Do you wish to update it in the database?", 
					Path.GetFileNameWithoutExtension(Filename));
				UpdateBt.Visible = true;
				CancelBt.Visible = true;
			}
			else
			{
				MessageLabel.Text = String.Format("Click the button below to return to the database.", 
					Path.GetFileNameWithoutExtension(Filename));
				CancelBt.Text = "Return to Database";
				CancelBt.Visible = true;
			}

			// Disabling the timer here makes this tick run only once.
			timer1.Enabled = false;
		}

	}
}
