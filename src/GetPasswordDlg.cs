using System;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	public class GetPasswordDlg : Form
	{
		public bool RequireConfirmation { get; set; } public string Password { get; set; }
	}
}
