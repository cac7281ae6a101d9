/*
 * Dialog for choosing a font name, a size and bold or italic style. The constructor fills the name
 * list from the installed font families. Callers set and read the choice through the FontName,
 * FontSize, FontBold and FontItalic properties, which map straight onto the controls. OK closes
 * with DialogResult.OK only after checking that a name is given and that the size parses as a
 * number; Cancel closes with DialogResult.Cancel.
 */
namespace RenriLix
{
	//*******************************************************************************
	//
	// Font Dialog
	//
	//*******************************************************************************

	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for FontDialog.
	/// </summary>
	public class FontDialog : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;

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
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.label1 = new System.Windows.Forms.Label();
            this.FontNameCtr = new System.Windows.Forms.ComboBox();
            this.FontSizeCtr = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.BoldChk = new System.Windows.Forms.CheckBox();
            this.ItalicChk = new System.Windows.Forms.CheckBox();
            this.CancelBt = new System.Windows.Forms.Button();
            this.OkBt = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 67);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(118, 20);
            this.label1.Text = "Font Size";
            // 
            // FontNameCtr
            // 
            this.FontNameCtr.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.FontNameCtr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FontNameCtr.Location = new System.Drawing.Point(8, 29);
            this.FontNameCtr.Name = "FontNameCtr";
            this.FontNameCtr.Size = new System.Drawing.Size(225, 26);
            this.FontNameCtr.TabIndex = 1;
            // 
            // FontSizeCtr
            // 
            this.FontSizeCtr.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.FontSizeCtr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FontSizeCtr.Items.Add("6");
            this.FontSizeCtr.Items.Add("7");
            this.FontSizeCtr.Items.Add("8");
            this.FontSizeCtr.Items.Add("9");
            this.FontSizeCtr.Items.Add("10");
            this.FontSizeCtr.Items.Add("11");
            this.FontSizeCtr.Items.Add("12");
            this.FontSizeCtr.Items.Add("13");
            this.FontSizeCtr.Items.Add("14");
            this.FontSizeCtr.Location = new System.Drawing.Point(8, 90);
            this.FontSizeCtr.Name = "FontSizeCtr";
            this.FontSizeCtr.Size = new System.Drawing.Size(126, 26);
            this.FontSizeCtr.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(3, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(118, 20);
            this.label2.Text = "Font name";
            // 
            // BoldChk
            // 
            this.BoldChk.Location = new System.Drawing.Point(8, 137);
            this.BoldChk.Name = "BoldChk";
            this.BoldChk.Size = new System.Drawing.Size(100, 20);
            this.BoldChk.TabIndex = 3;
            this.BoldChk.Text = "Bold";
            // 
            // ItalicChk
            // 
            this.ItalicChk.Location = new System.Drawing.Point(8, 163);
            this.ItalicChk.Name = "ItalicChk";
            this.ItalicChk.Size = new System.Drawing.Size(100, 20);
            this.ItalicChk.TabIndex = 3;
            this.ItalicChk.Text = "Italic";
            // 
            // CancelBt
            // 
            this.CancelBt.Location = new System.Drawing.Point(132, 198);
            this.CancelBt.Name = "CancelBt";
            this.CancelBt.Size = new System.Drawing.Size(72, 26);
            this.CancelBt.TabIndex = 4;
            this.CancelBt.Text = "Cancel";
            this.CancelBt.Click += new System.EventHandler(this.CancelBt_Click);
            // 
            // OkBt
            // 
            this.OkBt.Location = new System.Drawing.Point(50, 198);
            this.OkBt.Name = "OkBt";
            this.OkBt.Size = new System.Drawing.Size(72, 26);
            this.OkBt.TabIndex = 4;
            this.OkBt.Text = "OK";
            this.OkBt.Click += new System.EventHandler(this.OkBt_Click);
            // 
            // FontDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.OkBt);
            this.Controls.Add(this.CancelBt);
            this.Controls.Add(this.ItalicChk);
            this.Controls.Add(this.BoldChk);
            this.Controls.Add(this.FontSizeCtr);
            this.Controls.Add(this.FontNameCtr);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "FontDialog";
            this.Text = "FontDialog";
            this.ResumeLayout(false);
		}
        #endregion

		#region Rest of It
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox FontNameCtr;
		private System.Windows.Forms.ComboBox FontSizeCtr;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox BoldChk;
		private System.Windows.Forms.CheckBox ItalicChk;
		private System.Windows.Forms.Button CancelBt;
		private System.Windows.Forms.Button OkBt;

		public FontDialog()
		{
			InitializeComponent();

			// Enumerate all installed font families
			// into the FontName combo
			System.Drawing.Text.InstalledFontCollection Fonts;

			// The collection is disposed once the family names have been copied into the combo
			// box.
			Fonts = new System.Drawing.Text.InstalledFontCollection();
			
            foreach (System.Drawing.FontFamily f in Fonts.Families)
			{
				this.FontNameCtr.Items.Add(f.Name);
			}
			Fonts.Dispose();
		}

		public string FontName
		{
			get
			{
				return this.FontNameCtr.Text;
			}
			set
			{
				this.FontNameCtr.Text = value;
			}
		}
		/// <summary>
		/// Falls back to 7 when the size text doesn't parse, for example when nothing is selected.
		/// </summary>
		public float FontSize
		{
			get
			{
				try
				{
					return float.Parse(this.FontSizeCtr.Text);
				}
				catch
				{
				}

				return 7;
			}
			set
			{
				// Stored as the value's string form, which the getter parses back into a number.
				this.FontSizeCtr.Text = value.ToString();
			}
		}
        public bool FontBold
        {
            get
            {
                return this.BoldChk.Checked;
            }
            set
            {
                this.BoldChk.Checked = value;
            }
        }
        public bool FontItalic
        {
            get
            {
                return this.ItalicChk.Checked;
            }
            set
            {
                this.ItalicChk.Checked = value;
            }
        }
		#endregion
		private void OkBt_Click(object sender, System.EventArgs e)
		{
			// A blank or whitespace-only name keeps the dialog open and shows a message.
			if (this.FontNameCtr.Text.Trim() == "")
			{
				MessageBox.Show("Please provide a font name");
				return;
			}

			try
			{
				// Parsed here only to validate; callers read the value later through FontSize.
				float.Parse(this.FontSizeCtr.Text);
			}
			catch
			{
				MessageBox.Show("Please provide a valid font size");
				return;
			}

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void CancelBt_Click(object sender, System.EventArgs e)
		{
			// Closes without any validation, unlike OK.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

	}
}
