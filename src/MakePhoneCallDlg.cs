using System;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	public class MakePhoneCallDlg : Form
	{
		public MakePhoneCallDlg( Page Page ) { throw new NotImplementedException(); }
	}
}
