namespace RenriLix
{
	partial class DataListEditorDlg
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.dataListEditorControl1 = new RenriLix.DataListEditorControl();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.SuspendLayout();
            // 
            // dataListEditorControl1
            // 
            this.dataListEditorControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right))); 
            this.dataListEditorControl1.Location = new System.Drawing.Point(0, 0); 
            this.dataListEditorControl1.Name = "dataListEditorControl1"; 
            this.dataListEditorControl1.Size = new System.Drawing.Size(240, 268); 
            this.dataListEditorControl1.TabIndex = 0; 
            // 
            // inputPanel1
            // 
            this.inputPanel1.EnabledChanged 
                += new System.EventHandler(this.inputPanel1_EnabledChanged);
            // 
            // DataListEditorDlg
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScroll = true; 
            this.ClientSize = new System.Drawing.Size(240, 268); 
            this.Controls.Add(this.dataListEditorControl1); 
            this.Menu = this.mainMenu1; 
            this.Name = "DataListEditorDlg"; 
            this.Text = "List Editor"; 
            this.Closing 
                += new System.ComponentModel.CancelEventHandler(this.
                DataListEditorDlg_Closing);
            this.ResumeLayout(false);

		}

		#endregion

		//Used to keep new windows the right size when the input window appears,
		//because they can't do that on their own until they're visible.
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;

		private System.Windows.Forms.MainMenu mainMenu1;
		private RenriLix.DataListEditorControl dataListEditorControl1;
    }
}
