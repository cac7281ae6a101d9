/*
 * Hosts a list editor control for a page database and calls its Uninit when the form closes. It
 * shrinks or restores the editor's height as the soft input panel is shown or hidden.
 */
using System;
using System.Windows.Forms;


namespace RenriLix
{
	public partial class DataListEditorDlg : Form
	{
		public DataListEditorDlg()
		{
			InitializeComponent();			
		}

		public DataListEditorDlg(RenriLix.Data.PageDatabase Database)
		{
			InitializeComponent();
			dataListEditorControl1.Init(Database);
		}

		private void inputPanel1_EnabledChanged(object sender, EventArgs e)
		{
			if (inputPanel1.Enabled)
			{
				// Ends the editor at the bottom of the area the input panel leaves visible.
				dataListEditorControl1.Height =
					inputPanel1.VisibleDesktop.Height - dataListEditorControl1.Top;
			}
			else
			{
				dataListEditorControl1.Height = this.ClientSize.Height - 
					dataListEditorControl1.Top;
			}										
		}

		private void DataListEditorDlg_Closing(object sender, 
			System.ComponentModel.CancelEventArgs e)
		{
			dataListEditorControl1.Uninit();
		}
	}
}
