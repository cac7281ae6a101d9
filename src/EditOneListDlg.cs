/*
 * Dialog that edits one list's contents as multi-line text, one item per line. Load copies the
 * stored contents into the text box, and resizing keeps the box filling the space left by the soft
 * input panel. Closing writes the text back only if it differs, returning OK for a change and
 * Cancel otherwise.
 */
namespace RenriLix
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for EditOneListDlg.
	/// </summary>
	public class EditOneListDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Read by Load and Closing; only the constructor that takes a list sets it.
		/// </summary>
		readonly RenriLix.Data.DataList DataList;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox ListContentsCtr;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;

		public EditOneListDlg()
		{
			InitializeComponent();
		}
		public EditOneListDlg(RenriLix.Data.DataList Lst)
		{
			InitializeComponent();
			this.DataList = Lst;
		}

		private void EditOneListDlg_Load(object sender, System.EventArgs e)
		{
			this.ListContentsCtr.Text = DataList.Contents;
		}

		private void DoSizing()
		{
			// Skips sizing until the form has a real size.
			if (Width > 0 && Height > 0)
			{
				int TxtHeight = Height;
				int TxtWidth = Width;

				// While the input panel is up, the box is fitted to VisibleDesktop, the screen
				// area the panel leaves uncovered.
				if (this.inputPanel1.Enabled)
				{
					TxtHeight = inputPanel1.VisibleDesktop.Height;
					TxtWidth = inputPanel1.VisibleDesktop.Width;
				}

				this.ListContentsCtr.Height = TxtHeight - this.ListContentsCtr.Top; 
				this.ListContentsCtr.Width = TxtWidth;
			}
		}

		private void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
		{
			DoSizing();
		}

		private void EditOneListDlg_Resize(object sender, System.EventArgs e)
		{
			DoSizing();
		}

		private void EditOneListDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Comparing first avoids a database write when nothing has changed.
			if (DataList.Contents != ListContentsCtr.Text)
			{
				DataList.Contents = ListContentsCtr.Text;
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				this.DialogResult = DialogResult.Cancel;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditOneListDlg));
            this.label1 = new System.Windows.Forms.Label();
            this.ListContentsCtr = new System.Windows.Forms.TextBox();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 67);
            this.label1.Text = "Edit the items in the list.  Each line is one item.  Don\'t include any blank lines" +
                " unless you want them in the list";
            // 
            // ListContentsCtr
            // 
            this.ListContentsCtr.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ListContentsCtr.Location = new System.Drawing.Point(0, 70);
            this.ListContentsCtr.Multiline = true;
            this.ListContentsCtr.Name = "ListContentsCtr";
            this.ListContentsCtr.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.ListContentsCtr.Size = new System.Drawing.Size(240, 198);
            this.ListContentsCtr.TabIndex = 1;
            this.ListContentsCtr.WordWrap = false;
            // 
            // inputPanel1
            // 
            this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
            // 
            // EditOneListDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.ListContentsCtr);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "EditOneListDlg";
            this.Resize += new System.EventHandler(this.EditOneListDlg_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.EditOneListDlg_Closing);
            this.Load += new System.EventHandler(this.EditOneListDlg_Load);
            this.ResumeLayout(false);
		}
		#endregion
	}
}
