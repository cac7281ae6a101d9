using System;
using System.Xml;

namespace RenriLix.Data
{
	public class Page
	{
		public readonly PageDatabase Database;
		public readonly Guid DataId;

		public Page( PageDatabase Database, Guid DataId )
		{
			this.Database = Database;
			this.DataId = DataId;
		}

		public string Name { get { throw new NotImplementedException(); } }
		public string NameAndType { get { throw new NotImplementedException(); } }
		public bool IsPageType { get { throw new NotImplementedException(); } }
		public bool IsHomePage { get { throw new NotImplementedException(); } }
		public bool IsUser { get { throw new NotImplementedException(); } }
		public bool IsReadOnly { get { throw new NotImplementedException(); } }
		public bool CheckExists() { throw new NotImplementedException(); }
		public void SetName( string Name, bool UpdateReferences ) { throw new NotImplementedException(); }
		public void SetLayout( string LayoutXml ) { throw new NotImplementedException(); }
		public XmlDocument GetLayoutDocument( bool ForDisplay ) { throw new NotImplementedException(); }
		public static XmlDocument GetXmlLayout( PageDatabase Database, string LayoutXml ) { throw new NotImplementedException(); }
		public static void TestXmlLayout( PageDatabase Database, string LayoutXml ) { throw new NotImplementedException(); }
		public Field GetField( string Name ) { throw new NotImplementedException(); }
		public Field GetField( int FieldNumber ) { throw new NotImplementedException(); }
		public Field GetField( string Name, string DefaultValue, bool Create ) { throw new NotImplementedException(); }
		public Field[] GetFields() { throw new NotImplementedException(); }
		public bool HasCategory( Category Category ) { throw new NotImplementedException(); }
		public void LinkCategory( Category Category ) { throw new NotImplementedException(); }
		public void UnlinkCategory( Category Category ) { throw new NotImplementedException(); }
		public void LinkPage( Page Page ) { throw new NotImplementedException(); }
		public void LinkPage( Guid PageId ) { throw new NotImplementedException(); }
		public void UnlinkPage( Guid PageId ) { throw new NotImplementedException(); }
		public bool IsLinkedPage( Page Page ) { throw new NotImplementedException(); }
		public void MarkUpdated() { throw new NotImplementedException(); }
		public void MarkAccessed() { throw new NotImplementedException(); }
	}
}
