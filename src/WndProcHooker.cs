using System;
using System.Windows.Forms;

namespace RenriLix
{
	public class WndProcHooker
	{
		public delegate int WndProcCallback( IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled );
		public static void HookWndProc( Control ctl, WndProcCallback callback, uint msg ) { throw new NotImplementedException(); }
	}

	public static class WinUtil
	{
		public static bool PostMessage( IntPtr hWnd, int Msg, int wParam, int lParam ) { throw new NotImplementedException(); }
		public static void Copy( IntPtr hWnd ) { throw new NotImplementedException(); }
		public static void Cut( IntPtr hWnd ) { throw new NotImplementedException(); }
		public static void Paste( IntPtr hWnd ) { throw new NotImplementedException(); }
	}

	public static class WinMsgs
	{
		public const uint WM_KEYDOWN = 0x0100;
	}

	public static class VirtualKeys
	{
		public const uint VK_TAB = 0x09, VK_PRIOR = 0x21, VK_NEXT = 0x22, VK_LEFT = 0x25, VK_UP = 0x26, VK_RIGHT = 0x27, VK_DOWN = 0x28;
	}
}
