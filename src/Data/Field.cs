using System;
using System.Data.SqlServerCe;
using System.IO;

namespace RenriLix.Data
{
	/// <summary>
	/// One row of Fields, or a placeholder for a field the page does not have yet (IsCreated
	/// false, DataId 0) whose first SetValue or SetBinary creates the row.
	/// </summary>
	public class Field
	{
		readonly Page mPage;
		int mDataId;
		readonly string mName;
		int mFieldNumber;
		PageFieldType mFieldType;
		string mValue;
		bool mIsCreated;

		internal Field( Page Page, int DataId, string Name, int FieldNumber, PageFieldType FieldType, string Value, bool IsCreated )
		{
			mPage = Page;
			mDataId = DataId;
			mName = Name;
			mFieldNumber = FieldNumber;
			mFieldType = FieldType;
			mValue = Value == null ? "" : Value;
			mIsCreated = IsCreated;
		}

		PageDatabase Database
		{
			get { return mPage.Database; }
		}

		public int DataId { get { return mDataId; } }
		public string Name { get { return mName; } }
		/// <summary>
		/// Never null; for a file (Binary) field, the file's name.
		/// </summary>
		public string Value { get { return mValue; } }
		public PageFieldType FieldType { get { return mFieldType; } }
		public bool IsCreated { get { return mIsCreated; } }

		/// <summary>
		/// Inserts the row, numbered after the page's last field.
		/// </summary>
		void Create( string Value, PageFieldType Type )
		{
			try
			{
				Database.Begin();
				object LastNumber = Database.DbExecuteScalar("SELECT MAX(FieldNumber) FROM Fields WHERE (PageId = @PageId)",
					new SqlCeParameter("@PageId", mPage.DataId));
				mFieldNumber = LastNumber == null ? 1 : Convert.ToInt32(LastNumber) + 1;
				Database.DbExecute("INSERT INTO Fields (PageId, Name, FieldNumber, Type, Value) VALUES (@PageId, @Name, @FieldNumber, @Type, @Value)", true,
					new SqlCeParameter("@PageId", mPage.DataId),
					new SqlCeParameter("@Name", mName),
					new SqlCeParameter("@FieldNumber", mFieldNumber),
					new SqlCeParameter("@Type", (int)Type),
					new SqlCeParameter("@Value", Value));
				mDataId = Convert.ToInt32(Database.DbExecuteScalar("SELECT DataId FROM Fields WHERE (PageId = @PageId) AND (FieldNumber = @FieldNumber)",
					new SqlCeParameter("@PageId", mPage.DataId),
					new SqlCeParameter("@FieldNumber", mFieldNumber)));
				mIsCreated = true;
			}
			finally
			{
				Database.End();
			}
		}

		/// <summary>
		/// Numbers, dates and times are passed as text.
		/// </summary>
		public void SetValue( string Value, PageFieldType Type )
		{
			if (Value == null)
			{
				Value = "";
			}
			if (mIsCreated)
			{
				Database.DbExecute("UPDATE Fields SET Value = @Value, Type = @Type WHERE (DataId = @DataId)", true,
					new SqlCeParameter("@Value", Value),
					new SqlCeParameter("@Type", (int)Type),
					new SqlCeParameter("@DataId", mDataId));
			}
			else
			{
				Create(Value, Type);
			}
			mValue = Value;
			mFieldType = Type;
		}

		/// <summary>
		/// Stores Data with the field itself (null clears it) and makes it a Binary field named
		/// Value.
		/// </summary>
		public void SetBinary( string Value, byte[] Data )
		{
			try
			{
				Database.Begin();
				SetValue(Value, PageFieldType.Binary);
				Database.DbExecute("UPDATE Fields SET BinaryData = @Data WHERE (DataId = @DataId)", true,
					new SqlCeParameter("@Data", Data == null ? (object)DBNull.Value : Data),
					new SqlCeParameter("@DataId", mDataId));
			}
			finally
			{
				Database.End();
			}
		}

		/// <summary>
		/// The bytes stored with the field; null when there are none.
		/// </summary>
		public byte[] GetBinary()
		{
			if (!mIsCreated)
			{
				return null;
			}
			return (byte[])Database.DbExecuteScalar("SELECT BinaryData FROM Fields WHERE (DataId = @DataId)",
				new SqlCeParameter("@DataId", mDataId));
		}

		public bool GetHasAssociatedLob()
		{
			return mIsCreated && Database.DbExecuteScalar("SELECT FieldId FROM Lobs WHERE (FieldId = @FieldId)",
				new SqlCeParameter("@FieldId", mDataId)) != null;
		}

		/// <summary>
		/// A handle on the field's large object, which need not exist yet: LoadFromFile creates it.
		/// </summary>
		public LargeObject GetAssociatedLob()
		{
			return new LargeObject(this);
		}

		public void DeleteAssociatedLob()
		{
			Database.DbExecute("DELETE FROM Lobs WHERE (FieldId = @FieldId)", true,
				new SqlCeParameter("@FieldId", mDataId));
		}

		/// <summary>
		/// The large object's bytes, kept in Lobs under the field's DataId; null when none.
		/// </summary>
		internal byte[] ReadLob()
		{
			return (byte[])Database.DbExecuteScalar("SELECT Data FROM Lobs WHERE (FieldId = @FieldId)",
				new SqlCeParameter("@FieldId", mDataId));
		}

		internal void WriteLob( string FileName, byte[] Data )
		{
			try
			{
				Database.Begin();
				// A placeholder field is created first, so the large object has a field to belong to.
				if (!mIsCreated)
				{
					SetValue(FileName, PageFieldType.Binary);
				}
				Database.DbExecute("DELETE FROM Lobs WHERE (FieldId = @FieldId)", true,
					new SqlCeParameter("@FieldId", mDataId));
				Database.DbExecute("INSERT INTO Lobs (FieldId, Data) VALUES (@FieldId, @Data)", true,
					new SqlCeParameter("@FieldId", mDataId),
					new SqlCeParameter("@Data", Data));
			}
			finally
			{
				Database.End();
			}
		}
	}

	public class LargeObject
	{
		readonly Field mField;

		internal LargeObject( Field Field )
		{
			mField = Field;
		}

		/// <summary>
		/// Writes the stored bytes to Path, replacing any file there (an empty file when there are
		/// none).
		/// </summary>
		public void SaveToFile( string Path )
		{
			byte[] Data = mField.ReadLob();
			File.WriteAllBytes(Path, Data == null ? new byte[0] : Data);
		}

		/// <summary>
		/// Replaces the stored bytes with the content of the file at Path.
		/// </summary>
		public void LoadFromFile( string Path )
		{
			mField.WriteLob(System.IO.Path.GetFileName(Path), File.ReadAllBytes(Path));
		}
	}
}
