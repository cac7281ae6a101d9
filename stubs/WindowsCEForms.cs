using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel : System.ComponentModel.Component
	{
		public bool Enabled { get { return false; } set { } }
		public Rectangle VisibleDesktop { get { return Screen.PrimaryScreen.WorkingArea; } }
		public event EventHandler EnabledChanged;
	}

	public class DocumentList : Control
	{
		public string Filter { get; set; }
		public string SelectedDirectory { get; set; }
		public event DocumentListEventHandler DocumentActivated;
	}

	public class DocumentListEventArgs : EventArgs
	{
		public string Path { get; set; }
	}

	public delegate void DocumentListEventHandler( object sender, DocumentListEventArgs e );
}
