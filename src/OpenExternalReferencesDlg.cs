using System;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	public class OpenExternalReferencesDlg : Form
	{
		public OpenExternalReferencesDlg( Page Page ) { throw new NotImplementedException(); }
	}
}
