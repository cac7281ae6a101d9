// Replacement for Microsoft.WindowsCE.Forms (Windows Mobile only): the members RenriLix calls.
// InputPanel is a soft keyboard that never shows here; DocumentList lists the matching files
// under the Personal folder and its sub-folders, as the Pocket PC document list did.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel : System.ComponentModel.Component
	{
		public bool Enabled { get { return false; } }
		public Rectangle VisibleDesktop { get { return Screen.PrimaryScreen.WorkingArea; } }
		// The panel never opens or closes, so there is nothing to raise.
		public event EventHandler EnabledChanged { add { } remove { } }
	}

	public class DocumentList : Control
	{
		private string mFilter;
		private ListView mList;
		private Timer mTimer;

		public DocumentList()
		{
			mList = new ListView();
			mList.Dock = DockStyle.Fill;
			mList.View = View.Details;
			mList.FullRowSelect = true;
			mList.MultiSelect = false;
			mList.HideSelection = false;
			mList.Columns.Add( "Name", 100, HorizontalAlignment.Left );
			mList.Columns.Add( "Folder", 50, HorizontalAlignment.Left );
			mList.Columns.Add( "Date", 70, HorizontalAlignment.Left );
			mList.DoubleClick += new EventHandler( List_DoubleClick );
			mList.KeyDown += new KeyEventHandler( List_KeyDown );
			Controls.Add( mList );

			// The Pocket PC list follows the file system; here it is read again every two
			// seconds while it is shown, so a newly created database appears.
			mTimer = new Timer();
			mTimer.Interval = 2000;
			mTimer.Tick += new EventHandler( Timer_Tick );
		}

		/// <summary>
		/// "Description|pattern" pairs as in a file dialog; every pattern is listed.
		/// </summary>
		public string Filter
		{
			get { return mFilter; }
			set
			{
				mFilter = value;
				RefreshList();
			}
		}

		/// <summary>
		/// The folder of the selected document, relative to the Personal folder ("" for the Personal
		/// folder itself or when nothing is selected).
		/// </summary>
		public string SelectedDirectory
		{
			get
			{
				if( mList.SelectedItems.Count == 0 ) return "";
				return GetRelativeDirectory( (string)mList.SelectedItems[0].Tag );
			}
		}

		public event DocumentListEventHandler DocumentActivated;

		private static string Personal
		{
			get { return Environment.GetFolderPath( Environment.SpecialFolder.Personal ); }
		}

		private static string GetRelativeDirectory( string FileName )
		{
			string dir = Path.GetDirectoryName( FileName );
			if( dir.Length <= Personal.Length ) return "";
			return dir.Substring( Personal.Length ).TrimStart( Path.DirectorySeparatorChar );
		}

		private List<string> GetPatterns()
		{
			List<string> patterns = new List<string>();
			if( mFilter == null ) return patterns;
			string[] parts = mFilter.Split( '|' );
			for( int i = 1; i < parts.Length; i += 2 )
			{
				foreach( string p in parts[i].Split( ';' ) )
				{
					if( p.Trim().Length > 0 ) patterns.Add( p.Trim() );
				}
			}
			return patterns;
		}

		/// <summary>
		/// Lists the Personal folder and its sub-folders, one level deep like the Pocket PC list;
		/// hidden (dot) folders are left out.
		/// </summary>
		private List<string> GetFiles()
		{
			List<string> folders = new List<string>();
			folders.Add( Personal );
			try
			{
				foreach( string dir in Directory.GetDirectories( Personal ) )
				{
					if( !Path.GetFileName( dir ).StartsWith( "." ) ) folders.Add( dir );
				}
			}
			catch( IOException ) { }
			catch( UnauthorizedAccessException ) { }

			List<string> files = new List<string>();
			foreach( string folder in folders )
			{
				foreach( string pattern in GetPatterns() )
				{
					try
					{
						foreach( string file in Directory.GetFiles( folder, pattern ) )
						{
							if( !files.Contains( file ) ) files.Add( file );
						}
					}
					catch( IOException ) { }
					catch( UnauthorizedAccessException ) { }
				}
			}
			return files;
		}

		/// <summary>
		/// Fills the list again when the files differ from the listed ones, keeping the selection.
		/// </summary>
		private void RefreshList()
		{
			List<string> files = GetFiles();
			if( files.Count == mList.Items.Count )
			{
				int i = 0;
				while( i < files.Count && files[i] == (string)mList.Items[i].Tag ) i++;
				if( i == files.Count ) return;
			}

			string selected = mList.SelectedItems.Count > 0 ? (string)mList.SelectedItems[0].Tag : null;
			mList.BeginUpdate();
			mList.Items.Clear();
			foreach( string file in files )
			{
				ListViewItem item = new ListViewItem( Path.GetFileNameWithoutExtension( file ) );
				item.SubItems.Add( GetRelativeDirectory( file ) );
				item.SubItems.Add( File.GetLastWriteTime( file ).ToShortDateString() );
				item.Tag = file;
				mList.Items.Add( item );
				if( file == selected ) item.Selected = true;
			}
			mList.EndUpdate();
		}

		private void ActivateSelected()
		{
			if( mList.SelectedItems.Count == 0 || DocumentActivated == null ) return;
			DocumentActivated( this, new DocumentListEventArgs( (string)mList.SelectedItems[0].Tag ) );
		}

		private void List_DoubleClick( object sender, EventArgs e )
		{
			ActivateSelected();
		}

		private void List_KeyDown( object sender, KeyEventArgs e )
		{
			if( e.KeyCode == Keys.Enter )
			{
				e.Handled = true;
				ActivateSelected();
			}
		}

		protected override void OnVisibleChanged( EventArgs e )
		{
			if( Visible ) RefreshList();
			mTimer.Enabled = Visible;
			base.OnVisibleChanged( e );
		}

		private void Timer_Tick( object sender, EventArgs e )
		{
			RefreshList();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing ) mTimer.Dispose();
			base.Dispose( disposing );
		}
	}

	public class DocumentListEventArgs : EventArgs
	{
		private string mPath;

		public DocumentListEventArgs( string Path )
		{
			mPath = Path;
		}

		/// <summary>
		/// Full path of the activated document.
		/// </summary>
		public string Path { get { return mPath; } }
	}

	public delegate void DocumentListEventHandler( object sender, DocumentListEventArgs e );
}
