using System;
using System.Windows.Forms;
using RenriLix.Data;

namespace RenriLix
{
	public class DataListEditorControl : UserControl
	{
		public void Init( PageDatabase Database ) { throw new NotImplementedException(); }
		public void Uninit() { throw new NotImplementedException(); }
	}
}
