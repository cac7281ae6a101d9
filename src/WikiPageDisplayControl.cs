using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenriLix
{
	public class WikiPageDisplayControl : Panel
	{
		public enum PageElementType { Text, Link, Button, CheckBox, ComboBox, OneLineEditBox, MultiLineEditBox, FillEditBox, Image, Divider, Break, LineDown }
		public class PageElement { public string Name; public PageElementType ElementType; public object Tag; public Control Control; }
		public delegate void ElementClickedDelegate( string ElementName, Control AssociatedControl, object ElementTag );
		public delegate void ElementLeaveDelegate( string ElementName, Control AssociatedControl, object ElementTag );
		public delegate void ElementChangedDelegate( string ElementName, Control AssociatedControl, object ElementTag );
		public delegate void ElementEnterDelegate( string ElementName, Control AssociatedControl, object ElementTag );
		public event ElementClickedDelegate ElementClicked;
		public event ElementLeaveDelegate ElementLeave;
		public event ElementChangedDelegate ElementChanged;
		public event ElementEnterDelegate ElementEnter;
		public Font TextFont { get { throw new NotImplementedException(); } set { } }
		public int PageElementCount { get { throw new NotImplementedException(); } }
		public void AddTextElement( string Text ) { throw new NotImplementedException(); }
		public void AddTextElement( string Text, object Tag, bool Flag ) { throw new NotImplementedException(); }
		public void AddLinkElement( string Name, string Caption, bool ShowAsText, object Tag ) { throw new NotImplementedException(); }
		public void AddButtonElement( string Name, string Caption, int Width, int Height, object Tag ) { throw new NotImplementedException(); }
		public void AddCheckBoxElement( string Name, string Caption, string Value, object Tag ) { throw new NotImplementedException(); }
		public void AddComboBoxElement( string Name, bool Editable, string[] Items, string Value, string Caption, int Width, object Tag ) { throw new NotImplementedException(); }
		public void AddOneLineEditBoxElement( string Name, string Value, string Caption, int Width, int Width2, object Tag ) { throw new NotImplementedException(); }
		public void AddMultiLineEditBoxElement( string Name, string Value, string Caption, int Width, int Height, object Tag ) { throw new NotImplementedException(); }
		public void AddFillEditBoxElement( string Name, string Value, string Caption, object Tag ) { throw new NotImplementedException(); }
		public void AddImageElement( string Name, string Caption, Image Image, int Width, object Tag ) { throw new NotImplementedException(); }
		public void AddDividerElement() { throw new NotImplementedException(); }
		public void AddBreakElement() { throw new NotImplementedException(); }
		public void AddLineDownElement() { throw new NotImplementedException(); }
		public void ClearElements() { throw new NotImplementedException(); }
		public void RefreshDisplay() { throw new NotImplementedException(); }
		public void ResetScroll() { throw new NotImplementedException(); }
		public int GetFocusElementIndex() { throw new NotImplementedException(); }
		public bool IsElementFocusable( int Index ) { throw new NotImplementedException(); }
		public int FindFirstFocusableVisibleElementIndex() { throw new NotImplementedException(); }
		public void SetElementFocus( string Name ) { throw new NotImplementedException(); }
		public void SetElementFocus( int Index, bool Flag ) { throw new NotImplementedException(); }
		public PageElement GetPageElement( int Index ) { throw new NotImplementedException(); }
		public PageElement GetPageElement( string Name ) { throw new NotImplementedException(); }
		public PageElement[] GetPageElements() { throw new NotImplementedException(); }
		public object GetPageElementTag( string Name ) { throw new NotImplementedException(); }
		public string GetPageElementValue( string Name ) { throw new NotImplementedException(); }
		public void SetPageElementValue( string Name, string Value ) { throw new NotImplementedException(); }
		public void MarkElementChanged( string Name, bool Changed ) { throw new NotImplementedException(); }
		public void SetPageElementReadOnly( string Name, bool ReadOnly ) { throw new NotImplementedException(); }
		public void SetPageElementColor( string Name, Color Color ) { throw new NotImplementedException(); }
		public Image SetPageElementImage( string Name, Image NewImage ) { throw new NotImplementedException(); }
	}
}
