/*
 * Collects a user name and registration code and passes both to Workspace.RegisterProduct. Closing
 * is refused unless AllowClose has been set, which happens only on a successful registration or
 * through the Cancel menu. DialogResult stays Cancel unless registration succeeds.
 */
using System;
using System.Windows.Forms;

namespace RenriLix
{
	public class RegistrationDlg : System.Windows.Forms.Form
	{
		public readonly RenriLix.Data.AppWorkspace Workspace;
		/// <summary>
		/// Checked in RegistrationDlg_Closing; the form stays open until one of the menu handlers
		/// sets this.
		/// </summary>
		bool AllowClose = false;

		System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private Label label3;
		private Label label2;
		private TextBox RegistrationCodeCtr;
		private TextBox UserNameCtr;
		private Label MessageLabel;
		private Panel panel1;
		private MenuItem RegisterNowMenu;
		private MenuItem CancelMenu;

		public RegistrationDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public RegistrationDlg(RenriLix.Data.AppWorkspace Workspace)
			: this()
		{
			this.Workspace = Workspace;
			// Makes Cancel the result for any close that does not come from a successful
			// registration.
			this.DialogResult = DialogResult.Cancel;
		}

		private void RegistrationDlg_Resize(object sender, EventArgs e)
		{

		}

		private void RegisterNowMenu_Click(object sender, EventArgs e)
		{
			if (Workspace.RegisterProduct(this.UserNameCtr.Text, this.RegistrationCodeCtr.Text))
			{
				MessageBox.Show("RenriLix was successfully registered!", "Registration successfull", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
				this.DialogResult = DialogResult.OK;
				// This must be set before Close, or the Closing handler would cancel the close.
				AllowClose = true;
				this.Close();
			}
			else
			{
				// On failure the form stays open so the user can correct the name or code and try
				// again.
				MessageBox.Show("Registration code was not valid.  Make sure that you type your name and code exactly the same as when you registered the product on line.",
					"Registration was not successfull", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
			}
		}

		private void CancelMenu_Click(object sender, EventArgs e)
		{
			AllowClose = true;
			this.Close();
		}

		private void RegistrationDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Blocks any close that did not come from the Register or Cancel menu, such as closing
			// through the form's own title bar.
			e.Cancel = !AllowClose;
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Dispose
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegistrationDlg));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.RegisterNowMenu = new System.Windows.Forms.MenuItem();
            this.CancelMenu = new System.Windows.Forms.MenuItem();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.RegistrationCodeCtr = new System.Windows.Forms.TextBox();
            this.UserNameCtr = new System.Windows.Forms.TextBox();
            this.MessageLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.RegisterNowMenu);
            this.mainMenu1.MenuItems.Add(this.CancelMenu);
            // 
            // RegisterNowMenu
            // 
            this.RegisterNowMenu.Text = "Register";
            this.RegisterNowMenu.Click += new System.EventHandler(this.RegisterNowMenu_Click);
            // 
            // CancelMenu
            // 
            this.CancelMenu.Text = "Cancel";
            this.CancelMenu.Click += new System.EventHandler(this.CancelMenu_Click);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(4, 33);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(115, 25);
            this.label3.Text = "Registration Code";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 5);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(55, 25);
            this.label2.Text = "Name";
            // 
            // RegistrationCodeCtr
            // 
            this.RegistrationCodeCtr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RegistrationCodeCtr.Location = new System.Drawing.Point(125, 33);
            this.RegistrationCodeCtr.Name = "RegistrationCodeCtr";
            this.RegistrationCodeCtr.Size = new System.Drawing.Size(98, 21);
            this.RegistrationCodeCtr.TabIndex = 5;
            // 
            // UserNameCtr
            // 
            this.UserNameCtr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UserNameCtr.Location = new System.Drawing.Point(58, 5);
            this.UserNameCtr.Name = "UserNameCtr";
            this.UserNameCtr.Size = new System.Drawing.Size(166, 21);
            this.UserNameCtr.TabIndex = 4;
            // 
            // MessageLabel
            // 
            this.MessageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MessageLabel.Location = new System.Drawing.Point(4, 62);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new System.Drawing.Size(220, 199);
            this.MessageLabel.Text = resources.GetString("MessageLabel.Text");
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.UserNameCtr);
            this.panel1.Controls.Add(this.RegistrationCodeCtr);
            this.panel1.Controls.Add(this.MessageLabel);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 268);
            // 
            // RegistrationDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.panel1);
            this.Menu = this.mainMenu1;
            this.Name = "RegistrationDlg";
            this.Text = "RegistrationDlg";
            this.Resize += new System.EventHandler(this.RegistrationDlg_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.RegistrationDlg_Closing);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
