using System;

namespace RenriLix.Data
{
	public class Field
	{
		public int DataId { get { throw new NotImplementedException(); } }
		public string Name { get { throw new NotImplementedException(); } }
		public string Value { get { throw new NotImplementedException(); } }
		public PageFieldType FieldType { get { throw new NotImplementedException(); } }
		public bool IsCreated { get { throw new NotImplementedException(); } }
		public void SetValue( string Value, PageFieldType Type ) { throw new NotImplementedException(); }
		public void SetBinary( string Value, byte[] Data ) { throw new NotImplementedException(); }
		public byte[] GetBinary() { throw new NotImplementedException(); }
		public bool GetHasAssociatedLob() { throw new NotImplementedException(); }
		public LargeObject GetAssociatedLob() { throw new NotImplementedException(); }
		public void DeleteAssociatedLob() { throw new NotImplementedException(); }
	}

	public class LargeObject
	{
		public void SaveToFile( string Path ) { throw new NotImplementedException(); }
		public void LoadFromFile( string Path ) { throw new NotImplementedException(); }
	}
}
