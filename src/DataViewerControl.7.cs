using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using RenriLix.Data;

namespace RenriLix
{
	partial class DataViewerControl
	{
		List<HistoryItem> mHistory = new List<HistoryItem>();
		int mCurrentHistoryIndex = -1;
		string mTargetElement;
		string mTitle;
		List<Guid> mReferencedPages = new List<Guid>();
		bool mAllowPageEditing = true;
		Dictionary<MenuItem, Page> mTargetMenuTags = new Dictionary<MenuItem, Page>();
		int CONTROL_WIDTH, MULTILINE_EDIT_HEIGHT, MULTILINE_EDIT_HEIGHT2;

		public DataViewerControl()
		{
			InitializeComponent();
			this.Disposed += new EventHandler(DataViewerControl_Disposed);
		}

		public void Init( PageDatabase Database, Font TextFont ) { throw new NotImplementedException(); }
		public bool SaveData() { throw new NotImplementedException(); }
		void SetTopmostPage( Page p ) { throw new NotImplementedException(); }
		void ClearTopmostPage() { throw new NotImplementedException(); }
		bool IsPageSelected( Page p ) { throw new NotImplementedException(); }
		void SetPageSelection( Page p, bool Selected, bool UpdateDisplay ) { throw new NotImplementedException(); }
		void SetAllPagesSelection( bool Selected ) { throw new NotImplementedException(); }
		void SetAllPagesSelection( string SearchName, bool Selected ) { throw new NotImplementedException(); }
		void BrowseDateTime( string ElementName, PickDateDlg.PickTypeEnum PickType ) { throw new NotImplementedException(); }
		bool ValidateDateField( string ElementName, Page ActivePage, bool a, bool b, bool c ) { throw new NotImplementedException(); }
		bool ValidateTimeField( string ElementName, Page ActivePage, bool a, bool b, bool c ) { throw new NotImplementedException(); }
		bool ValidateNumberField( string ElementName, Page ActivePage, bool a, bool b, bool c ) { throw new NotImplementedException(); }
		void SignalChange( string ElementName, Field Field, Page ActivePage, XmlElement Element ) { throw new NotImplementedException(); }
		void SignalFocusChange( string ElementName, Field Field, Page ActivePage, XmlElement Element, bool Entering ) { throw new NotImplementedException(); }
		void CategoryLink_Click( object sender, EventArgs e ) { throw new NotImplementedException(); }
		void PageTypeLink_Click( object sender, EventArgs e ) { throw new NotImplementedException(); }
		void CategoriesChooserMenu_Click( object sender, EventArgs e ) { throw new NotImplementedException(); }
		void OpenPageMenu_Click( object sender, EventArgs e ) { throw new NotImplementedException(); }
		void ShowLinkRecentPageMenu( string PageElementId, XmlElement Element ) { throw new NotImplementedException(); }
		void RefreshTemplateButtonText() { throw new NotImplementedException(); }
		void RefreshCategoriesButtonText() { throw new NotImplementedException(); }
		void SetupView( List<string> Views ) { throw new NotImplementedException(); }
		void SetPermissions() { throw new NotImplementedException(); }
		bool IsImageFilename( string FileName ) { throw new NotImplementedException(); }
		Page CreatePageFromElementSpecifiedTemplate( XmlElement Element, Page ActivePage ) { throw new NotImplementedException(); }
	}
}
