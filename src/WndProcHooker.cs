using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace RenriLix
{
	/// <summary>
	/// Calls a callback for one window message of a control. Under Mono there is no window
	/// procedure to subclass, so the messages come from managed events instead: WM_KEYDOWN from
	/// PreviewKeyDown/KeyDown, WM_CONTEXTMENU from a right button release, and any message posted
	/// with WinUtil.PostMessage.
	/// </summary>
	public class WndProcHooker
	{
		public delegate int WndProcCallback( IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled );

		const uint WM_CONTEXTMENU = 0x007B;

		// The hooks of each control; an entry goes away with its control.
		static ConditionalWeakTable<Control, List<WndProcHooker>> mHooks = new ConditionalWeakTable<Control, List<WndProcHooker>>();

		private Control mControl;
		private WndProcCallback mCallback;
		private uint mMsg;
		private bool mKeyHandled;

		private WndProcHooker( Control ctl, WndProcCallback callback, uint msg )
		{
			mControl = ctl;
			mCallback = callback;
			mMsg = msg;
		}

		/// <summary>
		/// Works before the control's handle exists, as the hooks are installed in constructors.
		/// </summary>
		public static void HookWndProc( Control ctl, WndProcCallback callback, uint msg )
		{
			WndProcHooker hook = new WndProcHooker( ctl, callback, msg );
			mHooks.GetOrCreateValue( ctl ).Add( hook );

			if( msg == WinMsgs.WM_KEYDOWN )
			{
				ctl.PreviewKeyDown += new PreviewKeyDownEventHandler( hook.Control_PreviewKeyDown );
				ctl.KeyDown += new KeyEventHandler( hook.Control_KeyDown );
			}
			else if( msg == WM_CONTEXTMENU )
			{
				ctl.MouseUp += new MouseEventHandler( hook.Control_MouseUp );
			}
		}

		/// <summary>
		/// Runs the callbacks hooked for msg on ctl, the latest first, until one marks it handled.
		/// </summary>
		internal static void Deliver( Control ctl, uint msg, uint wParam, int lParam )
		{
			List<WndProcHooker> hooks;
			if( ctl.IsDisposed || !mHooks.TryGetValue( ctl, out hooks ) ) return;

			bool handled = false;
			for( int i = hooks.Count - 1; i >= 0 && !handled; i-- )
			{
				if( hooks[i].mMsg == msg )
				{
					hooks[i].mCallback( ctl.Handle, msg, wParam, lParam, ref handled );
				}
			}
		}

		// The callback sees the key before dialog navigation. A handled key is made an input key,
		// so Tab and the arrows do not move the focus, and is then marked handled in KeyDown;
		// an unhandled key keeps its usual meaning.
		private void Control_PreviewKeyDown( object sender, PreviewKeyDownEventArgs e )
		{
			mKeyHandled = false;
			mCallback( mControl.Handle, mMsg, (uint)e.KeyCode, 0, ref mKeyHandled );
			if( mKeyHandled ) e.IsInputKey = true;
		}

		private void Control_KeyDown( object sender, KeyEventArgs e )
		{
			if( mKeyHandled )
			{
				e.Handled = true;
				mKeyHandled = false;
			}
		}

		private void Control_MouseUp( object sender, MouseEventArgs e )
		{
			if( e.Button != MouseButtons.Right ) return;

			// As WM_CONTEXTMENU: wParam is the window, lParam the screen position.
			Point p = mControl.PointToScreen( e.Location );
			bool handled = false;
			mCallback( mControl.Handle, mMsg, (uint)mControl.Handle.ToInt64(), (p.Y << 16) | (p.X & 0xFFFF), ref handled );
		}
	}

	public static class WinUtil
	{
		/// <summary>
		/// Delivers the message to the callbacks hooked for it on the control with this handle,
		/// after the messages already queued. False when no control has this handle.
		/// </summary>
		public static bool PostMessage( IntPtr hWnd, int Msg, int wParam, int lParam )
		{
			Control ctl = Control.FromHandle( hWnd );
			if( ctl == null ) return false;

			ctl.BeginInvoke( new MethodInvoker( delegate
			{
				WndProcHooker.Deliver( ctl, (uint)Msg, (uint)wParam, lParam );
			} ) );
			return true;
		}

		// WM_COPY, WM_CUT and WM_PASTE only act on edit controls.
		public static void Copy( IntPtr hWnd )
		{
			TextBoxBase box = Control.FromHandle( hWnd ) as TextBoxBase;
			if( box != null ) box.Copy();
		}

		public static void Cut( IntPtr hWnd )
		{
			TextBoxBase box = Control.FromHandle( hWnd ) as TextBoxBase;
			if( box != null ) box.Cut();
		}

		public static void Paste( IntPtr hWnd )
		{
			TextBoxBase box = Control.FromHandle( hWnd ) as TextBoxBase;
			if( box != null ) box.Paste();
		}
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
