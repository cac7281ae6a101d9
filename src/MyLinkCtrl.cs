/*
 * A link label that hooks its window's key-down messages and raises MyKeyDown for arrow, tab and
 * page keys, letting a subscriber mark the key handled.
 */
using System;
using System.Windows.Forms;

namespace RenriLix
{
	public class MyLinkCtrl : LinkLabel
	{
		public delegate void MyKeydownDelegate(Keys Key, bool Shift, ref bool Handled);
		private MyKeydownDelegate mMyKeyDown;

		/// <summary>
		/// Each add or remove runs under a lock on the control.
		/// </summary>
		public event MyKeydownDelegate MyKeyDown
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				mMyKeyDown += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				mMyKeyDown -= value;
			}
		}

		public MyLinkCtrl()
		{
			WndProcHooker.HookWndProc(this, 
				new WndProcHooker.WndProcCallback(WM_KeyDown_Handler),
				WinMsgs.WM_KEYDOWN);
		}


		bool mShift = false;

		/// <summary>
		/// Maps the virtual key in wParam to a Keys value and raises MyKeyDown; other keys,
		/// including the two listed first, raise nothing. Returns 0 when handled is true
		/// afterwards, otherwise -1, so a subscriber's choice decides the result.
		/// </summary>
		int WM_KeyDown_Handler(IntPtr hwnd, uint msg, uint wParam, int lPAram, 
			ref bool handled)
		{
			if (mMyKeyDown != null)
			{
				switch (wParam)
				{						
					case 0x23:
					case 0x24:	
						break;

					case VirtualKeys.VK_LEFT:
						mMyKeyDown(Keys.Left, mShift, ref handled);
						break;

					case VirtualKeys.VK_RIGHT:
						mMyKeyDown(Keys.Right, mShift, ref handled);
						break;

					case VirtualKeys.VK_UP:
						mMyKeyDown(Keys.Up, mShift, ref handled);
						break;

					case VirtualKeys.VK_DOWN:
						mMyKeyDown(Keys.Down, mShift, ref handled);
						break;

					case VirtualKeys.VK_TAB:
						mMyKeyDown(Keys.Tab, mShift, ref handled);
						break;

						//https://msdn.microsoft.com/en-us/library/windows/desktop/dd375731(v=vs.85).aspx
					case VirtualKeys.VK_PRIOR:
						mMyKeyDown(Keys.PageUp, mShift, ref handled);
						break;

					case VirtualKeys.VK_NEXT:
						mMyKeyDown(Keys.PageDown, mShift, ref handled);
						break;
				}
			}

			if (handled)
			{
				return 0;
			}
			else return -1;			
		}
	}
}
