/*
 * Lists a page's non-blank binary fields, plus each field whose trimmed value is an http, https,
 * ftp or mailto URI or an existing file or directory path. It opens the chosen entry through the
 * shell. The constructor fills the list box and mFields together, so list index i always refers to
 * mFields[i]. Load cancels the dialog at once when nothing was found. A binary field is first
 * written out to a temp file, and that path is what the shell opens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	/// <summary>
	/// Lists the files stored on a page and the links and file paths in its field values, and
	/// opens the chosen one with the program the system has for it.
	/// </summary>
	public class OpenExternalReferencesDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox ReferencesCtr;
		private System.Windows.Forms.Button OpenBt;
		private System.Windows.Forms.Button CancelBt;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.ComponentModel.IContainer components;

		private Page mPage;
		/// <summary>
		/// The field behind each list box line.
		/// </summary>
		private List<Field> mFields = new List<Field>();

		public OpenExternalReferencesDlg( Page Page )
		{
			InitializeComponent();
			mPage = Page;

			try
			{
				Page.Database.Begin();
				foreach (Field NextField in Page.GetFields())
				{
					// The blank check comes before the type test, so a binary field whose value is
					// blank is not listed either.
					string Value = NextField.Value.Trim();
					if (Value == "")
					{
						continue;
					}
					if (NextField.FieldType == PageFieldType.Binary || IsLink( Value ) || File.Exists( Value ) || Directory.Exists( Value ))
					{
						mFields.Add( NextField );
						ReferencesCtr.Items.Add( NextField.Name + ": " + Value );
					}
				}
			}
			finally
			{
				Page.Database.End();
			}
			if (ReferencesCtr.Items.Count > 0)
			{
				ReferencesCtr.SelectedIndex = 0;
			}
		}

		private static bool IsLink( string Value )
		{
			Uri Link;
			// Relative strings and other schemes fail this test. Plain paths are caught instead by
			// the File.Exists and Directory.Exists checks in the constructor.
			return Uri.TryCreate( Value, UriKind.Absolute, out Link )
				&& (Link.Scheme == Uri.UriSchemeHttp || Link.Scheme == Uri.UriSchemeHttps
				|| Link.Scheme == Uri.UriSchemeFtp || Link.Scheme == Uri.UriSchemeMailto);
		}

		/// <summary>
		/// A stored file is first saved to the temp directory under its own name, or under
		/// "name [2].ext" and so on when that is taken.
		/// </summary>
		private string SaveToTempFile( Field Field )
		{
			string DestFilename = Path.Combine( mPage.Database.Workspace.TempDir, Field.Value );
			// NameStr is a format pattern built from the first choice. For "report.pdf" it is
			// "report [{0}].pdf", so the loop tries "report [2].pdf", then "report [3].pdf", and
			// so on until a name is free.
			string NameStr = Path.Combine( Path.GetDirectoryName( DestFilename ), Path.GetFileNameWithoutExtension( DestFilename )
				+ " [{0}]"
				+ Path.GetExtension( DestFilename ) );
			int NameCount = 2;
			while (File.Exists( DestFilename ))
			{
				DestFilename = string.Format( NameStr, NameCount++ );
			}
			try
			{
				mPage.Database.Begin();
				Field.GetAssociatedLob().SaveToFile( DestFilename );
			}
			finally
			{
				mPage.Database.End();
			}
			return DestFilename;
		}

		private void OpenExternalReferencesDlg_Load( object sender, System.EventArgs e )
		{
			if (mFields.Count == 0)
			{
				MessageBox.Show( "This page has no files or links to open.", "Nothing to open" );
				// Close() from Load leaves a modal dialog open under Mono; a result closes it.
				DialogResult = DialogResult.Cancel;
			}
		}

		private void OpenBt_Click( object sender, System.EventArgs e )
		{
			// A double-click with nothing selected arrives here too and does nothing.
			if (ReferencesCtr.SelectedIndex < 0)
			{
				return;
			}
			Field Target = mFields[ReferencesCtr.SelectedIndex];
			string Reference = Target.Value.Trim();
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				if (Target.FieldType == PageFieldType.Binary)
				{
					// Reference is replaced before starting the process, so a failure message
					// names the temp file rather than the field value.
					Reference = SaveToTempFile( Target );
				}
				ProcessStartInfo Info = new ProcessStartInfo( Reference );
				Info.UseShellExecute = true;
				Process.Start( Info );
			}
			catch (Exception ex)
			{
				// Reset here as well as in finally, so the normal cursor shows while the message
				// box is up.
				Cursor.Current = Cursors.Default;
				MessageBox.Show( string.Format( "\"{0}\" could not be opened.\r\n{1}", Reference, ex.Message ), "Cannot open" );
				return;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
			// Reached only when the shell start did not throw; after a failure the dialog stays
			// open for another choice.
			DialogResult = DialogResult.OK;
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
			this.ReferencesCtr = new System.Windows.Forms.ListBox();
			this.OpenBt = new System.Windows.Forms.Button();
			this.CancelBt = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(231, 17);
			this.label1.Text = "Choose the file or link to open";
			// 
			// ReferencesCtr
			// 
			this.ReferencesCtr.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.ReferencesCtr.HorizontalScrollbar = true;
			this.ReferencesCtr.Location = new System.Drawing.Point(3, 26);
			this.ReferencesCtr.Name = "ReferencesCtr";
			this.ReferencesCtr.Size = new System.Drawing.Size(234, 206);
			this.ReferencesCtr.TabIndex = 1;
			this.ReferencesCtr.DoubleClick += new System.EventHandler(this.OpenBt_Click);
			// 
			// OpenBt
			// 
			this.OpenBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OpenBt.Location = new System.Drawing.Point(81, 238);
			this.OpenBt.Name = "OpenBt";
			this.OpenBt.Size = new System.Drawing.Size(75, 23);
			this.OpenBt.TabIndex = 2;
			this.OpenBt.Text = "Open";
			this.OpenBt.Click += new System.EventHandler(this.OpenBt_Click);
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
			// OpenExternalReferencesDlg
			// 
			this.AcceptButton = this.OpenBt;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.CancelBt;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.CancelBt);
			this.Controls.Add(this.OpenBt);
			this.Controls.Add(this.ReferencesCtr);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "OpenExternalReferencesDlg";
			this.Text = "Open Files and Links";
			this.Load += new System.EventHandler(this.OpenExternalReferencesDlg_Load);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
