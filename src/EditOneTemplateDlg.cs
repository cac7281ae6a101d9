using System;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	public class EditOneTemplateDlg : Form
	{
		public Page Source { get; set; }
	}
}
