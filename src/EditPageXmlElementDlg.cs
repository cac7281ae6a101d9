using System;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	public class EditPageXmlElementDlg : Form
	{
		public EditPageXmlElementDlg( string ElementText, PageDatabase Database ) { throw new NotImplementedException(); } public string Xml { get { throw new NotImplementedException(); } }
	}
}
