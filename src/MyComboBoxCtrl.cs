/*
 * A ComboBox that raises ContextMenuActivating each time it receives WM_CONTEXTMENU, without
 * marking the message handled.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace RenriLix
{
	public class MyComboBoxCtrl : System.Windows.Forms.ComboBox
	{
		/// <summary>
		/// The standard Windows message number for WM_CONTEXTMENU.
		/// </summary>
		const uint WM_CONTEXTMENU = 0x007B;

		public MyComboBoxCtrl()
		{
			WndProcHooker.HookWndProc(this, new WndProcHooker.WndProcCallback(this.WM_ContextMenuNotify_Handler), WM_CONTEXTMENU);
		}

		public delegate void MyContextMenuNofifyDelegate(Control sender);
		public event MyContextMenuNofifyDelegate ContextMenuActivating;

		private int WM_ContextMenuNotify_Handler(IntPtr hwnd, uint msg, uint wParam, int lPAram, ref bool handled)
		{
			if ( ContextMenuActivating != null )
			{
				ContextMenuActivating( this );
			}

			// we don't handle this message - allow the default reaction
			return 0;
		}
	}
}
