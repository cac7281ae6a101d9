namespace System.Data.SqlServerCe
{
	public class SqlCeDataReader : IDisposable { public bool Read() { throw new NotImplementedException(); } public Guid GetGuid( int i ) { throw new NotImplementedException(); } public string GetString( int i ) { throw new NotImplementedException(); } public bool IsDBNull( int i ) { throw new NotImplementedException(); } public void Dispose() { } }
	public class SqlCeParameter { public SqlCeParameter( string parameterName, object value ) { } }
}
