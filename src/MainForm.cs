using System;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	public class MainForm : Form
	{
		public MainForm( AppWorkspace Workspace ) { throw new NotImplementedException(); }
	}
}
