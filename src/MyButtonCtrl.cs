/*
 * A Button that intercepts WM_KEYDOWN through WndProcHooker and reports Tab, arrow and page keys
 * to MyKeyDown subscribers, who can mark the key handled.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace RenriLix
{
	public class MyButtonCtrl : System.Windows.Forms.Button
	{
		public MyButtonCtrl()
		{
			WndProcHooker.HookWndProc(this, new WndProcHooker.WndProcCallback(this.WM_KeyDown_Handler), WinMsgs.WM_KEYDOWN);
		}

		public delegate void MyKeydownDelegate( Keys Key, bool Shift, ref bool Handled );
		public event MyKeydownDelegate MyKeyDown;

		/// <summary>
		/// Passed as the Shift argument of every MyKeyDown call.
		/// </summary>
		bool mShift = false;

		private int WM_KeyDown_Handler(IntPtr hwnd, uint msg, uint wParam, int lPAram, ref bool handled)
		{
			if (MyKeyDown != null)
			{
				switch (wParam)
				{
					case VirtualKeys.VK_TAB:
						MyKeyDown(Keys.Tab,mShift,ref handled);
						break;
					case VirtualKeys.VK_LEFT:
						MyKeyDown(Keys.Left, mShift, ref handled);
						break;
					case VirtualKeys.VK_RIGHT:
						MyKeyDown(Keys.Right, mShift, ref handled);
						break;
					case VirtualKeys.VK_UP:
						MyKeyDown( Keys.Up, mShift, ref handled );
						break;
					case VirtualKeys.VK_DOWN:
						MyKeyDown(Keys.Down, mShift, ref handled);
						break;
					case VirtualKeys.VK_PRIOR:
						MyKeyDown(Keys.PageUp, mShift, ref handled);
						break;
					case VirtualKeys.VK_NEXT:
						MyKeyDown(Keys.PageDown, mShift, ref handled);
						break;
				}
			}
			// Other keys, or no subscribers, leave handled as it arrived.
			if (!handled)
			{
				return -1;
			}

			return 0;
		}
	}
}
