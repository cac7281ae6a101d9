/*
 * Checks, through a live form and its message loop, that a hook added with WndProcHooker gets only
 * posted messages with its number and only once the queue is pumped, and that WinUtil.Copy, Cut
 * and Paste act on a text box picked by its handle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace RenriLix.Tests
{
	public class Win32HelperTests
	{
		/// <summary>
		/// Twenty DoEvents passes dispatch queued messages before the asserts run.
		/// </summary>
		static void Pump()
		{
			for( int i = 0; i < 20; i++ ) Application.DoEvents();
		}

		[Fact]
		public void PostedMessageReachesItsHookAfterPosting()
		{
			using( Form f = new Form() )
			{
				List<string> calls = new List<string>();
				WndProcHooker.HookWndProc( f, delegate( IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled )
				{
					calls.Add( string.Format( "{0} {1} {2} {3}", hwnd == f.Handle, msg, wParam, lParam ) );
					handled = true;
					return 0;
				}, 1280u );

				Assert.True( WinUtil.PostMessage( f.Handle, 1280, 7, 9 ) );
				Assert.Empty( calls ); // posted, not sent
				Pump();
				Assert.Equal( new[] { "True 1280 7 9" }, calls );

				// Another message number does not reach the 1280 hook.
				WinUtil.PostMessage( f.Handle, 1281, 0, 0 );
				Pump();
				Assert.Single( calls );
			}
		}

		[Fact]
		public void CopyCutPasteActOnTheTextBoxWithThatHandle()
		{
			using( Form f = new Form() )
			using( TextBox box = new TextBox() )
			{
				f.Controls.Add( box );
				box.Text = "layout xml";
				// Reading Handle creates the native window, so the calls below have a real target.
				IntPtr h = box.Handle;

				box.Select( 0, 6 );
				WinUtil.Copy( h );
				Assert.Equal( "layout", Clipboard.GetText() );

				box.Select( 6, 4 );
				WinUtil.Cut( h );
				Assert.Equal( " xml", Clipboard.GetText() );
				Assert.Equal( "layout", box.Text );

				// With the caret at 0, pasting " xml" in front of "layout" gives " xmllayout".
				box.Select( 0, 0 );
				WinUtil.Paste( h );
				Assert.Equal( " xmllayout", box.Text );
			}
		}
	}
}
