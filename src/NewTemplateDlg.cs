using System;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	public class NewTemplateDlg : Form
	{
		public PageDatabase Database { get; set; } public Page NewTemplate { get { throw new NotImplementedException(); } }
	}
}
