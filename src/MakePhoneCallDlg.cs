/*
 * Dialog built for one Page. The constructor scans the page's fields between Database.Begin and
 * End. For each phone-like field it keeps the trimmed value in mNumbers and a name-and-number line
 * in the list box at the same index. The first entry is preselected; if there are none, Load shows
 * a message and cancels. Call, or a double-click on the list, dials the selected number and closes
 * with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	/// <summary>
	/// Lists the phone numbers on a page and dials the chosen one.
	/// </summary>
	public class MakePhoneCallDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox NumbersCtr;
		private System.Windows.Forms.Button CallBt;
		private System.Windows.Forms.Button CancelBt;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The numbers, in the order of the list box lines.
		/// </summary>
		private List<string> mNumbers = new List<string>();

		public MakePhoneCallDlg( Page Page )
		{
			InitializeComponent();

			try
			{
				Page.Database.Begin();
				foreach (Field NextField in Page.GetFields())
				{
					if (IsPhoneField( NextField ))
					{
						mNumbers.Add( NextField.Value.Trim() );
						NumbersCtr.Items.Add( NextField.Name + ": " + NextField.Value.Trim() );
					}
				}
			}
			finally
			{
				// End runs in finally so that a failing field read still closes the Begin.
				Page.Database.End();
			}
			if (NumbersCtr.Items.Count > 0)
			{
				NumbersCtr.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// A field counts when its name says phone, mobile, cell, tel or fax, or when it is a text
		/// field whose value is at least five digits with only + - ( ) . / and spaces between.
		/// </summary>
		private static bool IsPhoneField( Field Field )
		{
			string Value = Field.Value.Trim();
			// Blank and binary fields are rejected before the name test, so a field named Phone
			// with an empty value is not listed.
			if (Value == "" || Field.FieldType == PageFieldType.Binary)
			{
				return false;
			}

			string Name = Field.Name.ToLower();
			foreach (string Word in new string[] { "phone", "mobile", "cell", "tel", "fax" })
			{
				// This is a substring test on the lowered name, so Telephone or Hotel matches tel.
				// A name match accepts any non-blank, non-binary value without checking its
				// characters.
				if (Name.Contains( Word ))
				{
					return true;
				}
			}

			if (Field.FieldType != PageFieldType.Text)
			{
				return false;
			}
			int Digits = 0;
			foreach (char c in Value)
			{
				if (char.IsDigit( c ))
				{
					Digits++;
				}
				else if ("+-()./ ".IndexOf( c ) < 0)
				{
					return false;
				}
			}
			// For example, "(02) 123" has 5 digits and passes, "12-34" has 4 and fails, and any
			// letter, as in "555 1234 x2", fails at once.
			return Digits >= 5;
		}

		private void MakePhoneCallDlg_Load( object sender, System.EventArgs e )
		{
			if (mNumbers.Count == 0)
			{
				MessageBox.Show( "This page has no phone numbers.", "No phone numbers" );
				// Close() from Load leaves a modal dialog open under Mono; a result closes it.
				DialogResult = DialogResult.Cancel;
			}
		}

		private void CallBt_Click( object sender, System.EventArgs e )
		{
			// Nothing happens when no line is selected, for example on a double-click in an empty
			// list.
			if (NumbersCtr.SelectedIndex >= 0)
			{
				OpenNETCF.Phone.Phone.MakeCall( mNumbers[NumbersCtr.SelectedIndex] );
				DialogResult = DialogResult.OK;
				Close();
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
			this.NumbersCtr = new System.Windows.Forms.ListBox();
			this.CallBt = new System.Windows.Forms.Button();
			this.CancelBt = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(231, 17);
			this.label1.Text = "Choose the number to call";
			// 
			// NumbersCtr
			// 
			this.NumbersCtr.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.NumbersCtr.Location = new System.Drawing.Point(3, 26);
			this.NumbersCtr.Name = "NumbersCtr";
			this.NumbersCtr.Size = new System.Drawing.Size(234, 206);
			this.NumbersCtr.TabIndex = 1;
			this.NumbersCtr.DoubleClick += new System.EventHandler(this.CallBt_Click);
			// 
			// CallBt
			// 
			this.CallBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CallBt.Location = new System.Drawing.Point(81, 238);
			this.CallBt.Name = "CallBt";
			this.CallBt.Size = new System.Drawing.Size(75, 23);
			this.CallBt.TabIndex = 2;
			this.CallBt.Text = "Call";
			this.CallBt.Click += new System.EventHandler(this.CallBt_Click);
			// 
			// CancelBt
			// 
			this.CancelBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBt.Location = new System.Drawing.Point(162, 238);
			this.CancelBt.Name = "CancelBt";
			this.CancelBt.Size = new System.Drawing.Size(75, 23);
			this.CancelBt.TabIndex = 3;
			this.CancelBt.Text = "Cancel";
			// 
			// MakePhoneCallDlg
			// 
			this.AcceptButton = this.CallBt;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.CancelBt;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.CancelBt);
			this.Controls.Add(this.CallBt);
			this.Controls.Add(this.NumbersCtr);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "MakePhoneCallDlg";
			this.Text = "Make Phone Call";
			this.Load += new System.EventHandler(this.MakePhoneCallDlg_Load);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
