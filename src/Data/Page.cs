using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Xml;

namespace RenriLix.Data
{
	/// <summary>
	/// A handle on one row of Pages. PageDatabase.RequestPage hands out one instance per DataId, so
	/// pages compare by reference. The row is read on first use; fields are always read anew.
	/// </summary>
	public class Page
	{
		public readonly PageDatabase Database;
		public readonly Guid DataId;

		/// <summary>
		/// What a page shows when neither it nor its page type has a layout.
		/// </summary>
		const string EMPTY_LAYOUT = "<Page></Page>";

		/// <summary>
		/// Layout attributes that hold a page type name, rewritten when a page type is renamed.
		/// </summary>
		static readonly string[] PAGE_TYPE_ATTRIBUTES = new string[] { "PageType", "IfPageType" };

		// The Pages row. A missing row is not remembered, so a page imported later is seen.
		bool mLoaded;
		string mStoredName;
		PagePurpose mPurpose;
		Guid mPageTypeId;
		string mLayout;

		public Page( PageDatabase Database, Guid DataId )
		{
			this.Database = Database;
			this.DataId = DataId;
		}

		void Load()
		{
			if (mLoaded)
			{
				return;
			}
			mStoredName = "";
			mPurpose = PagePurpose.Unknown;
			mPageTypeId = Guid.Empty;
			mLayout = "";
			using (SqlCeDataReader Rdr = Database.DbExecuteReader(
				"SELECT Name, Purpose, PageTypeId, Layout FROM Pages WHERE (DataId = @DataId)",
				new SqlCeParameter("@DataId", DataId)))
			{
				if (Rdr.Read())
				{
					mStoredName = Rdr.GetString(0);
					mPurpose = (PagePurpose)Rdr.GetInt32(1);
					if (!Rdr.IsDBNull(2))
					{
						mPageTypeId = Rdr.GetGuid(2);
					}
					if (!Rdr.IsDBNull(3))
					{
						mLayout = Rdr.GetString(3);
					}
					mLoaded = true;
				}
			}
		}

		/// <summary>
		/// Makes the next use read the row again (its layout was rewritten in the database).
		/// </summary>
		internal void Unload()
		{
			mLoaded = false;
		}

		/// <summary>
		/// The page type this page was created from; null for none (page types, the home page).
		/// </summary>
		public Page PageType
		{
			get
			{
				Load();
				if (mPageTypeId == Guid.Empty)
				{
					return null;
				}
				return Database.RequestPage(mPageTypeId);
			}
		}

		#region Name and Purpose

		/// <summary>
		/// A page type's name is its stored name. Other pages are named by the NameFormat attribute
		/// of their layout's root (e.g. "{subject}", field names in any case), else by the stored
		/// name, else by the Subject field.
		/// </summary>
		public string Name
		{
			get
			{
				Load();
				if (IsPageType)
				{
					return mStoredName;
				}
				string Format = GetNameFormat();
				if (Format != "")
				{
					string Formatted = FillFields(Format).Trim();
					if (Formatted != "")
					{
						return Formatted;
					}
				}
				if (mStoredName != "")
				{
					return mStoredName;
				}
				Field Subject = GetField("Subject");
				if (Subject != null)
				{
					return Subject.Value;
				}
				return "";
			}
		}

		/// <summary>
		/// The name followed by the page type's name in brackets, e.g. "Jane (Contact)".
		/// </summary>
		public string NameAndType
		{
			get
			{
				Page Type = PageType;
				if (IsPageType || Type == null)
				{
					return Name;
				}
				return string.Format("{0} ({1})", Name, Type.Name);
			}
		}

		string GetNameFormat()
		{
			using (XmlReader Reader = XmlReader.Create(new StringReader(GetLayoutText())))
			{
				Reader.MoveToContent();
				string Format = Reader.GetAttribute("NameFormat");
				return Format == null ? "" : Format;
			}
		}

		/// <summary>
		/// Replaces each {FieldName} with that field's value ("" for a missing field).
		/// </summary>
		string FillFields( string Format )
		{
			int Start = Format.IndexOf('{');
			while (Start >= 0)
			{
				int End = Format.IndexOf('}', Start + 1);
				if (End < 0)
				{
					break;
				}
				Field NextField = GetField(Format.Substring(Start + 1, End - Start - 1));
				string Value = NextField == null ? "" : NextField.Value;
				Format = Format.Substring(0, Start) + Value + Format.Substring(End + 1);
				Start = Format.IndexOf('{', Start + Value.Length);
			}
			return Format;
		}

		/// <summary>
		/// Unknown (a missing page) passes every bit test, so it is excluded first.
		/// </summary>
		public bool IsPageType
		{
			get
			{
				Load();
				return mPurpose != PagePurpose.Unknown && (mPurpose & PagePurpose.PageType) != 0;
			}
		}

		public bool IsHomePage
		{
			get
			{
				Load();
				return mPurpose == PagePurpose.Home;
			}
		}

		public bool IsUser
		{
			get
			{
				Load();
				return mPurpose == PagePurpose.User;
			}
		}

		public bool IsReadOnly
		{
			get { return Database.IsReadOnly; }
		}

		public bool CheckExists()
		{
			return Database.HasPage(DataId);
		}

		public void SetName( string Name, bool UpdateReferences )
		{
			string CurrentName = this.Name;
			// With no current name there is nothing for layouts to reference.
			if (CurrentName != "" && UpdateReferences)
			{
				try
				{
					// The layout rewrite and the rename share this transaction.
					Database.Begin(true, true);

					foreach (string Attribute in PAGE_TYPE_ATTRIBUTES)
					{
						Database.UpdatePagesWithLayoutAttribute(Attribute, CurrentName, Name);
					}
					Database.DbExecute("UPDATE Pages SET Name = @Name WHERE (DataId = @DataId)", true,
						new SqlCeParameter("@Name", Name), new SqlCeParameter("@DataId", DataId));
					mStoredName = Name;
				}
				catch (Exception)
				{
					Database.AbortTransaction();
					throw;
				}
				finally
				{
					Database.End();
				}
			}
			else
			{
				Database.DbExecute("UPDATE Pages SET Name = @Name WHERE (DataId = @DataId)", true,
					new SqlCeParameter("@Name", Name), new SqlCeParameter("@DataId", DataId));
				mStoredName = Name;
			}
		}

		#endregion

		#region Layout

		/// <summary>
		/// Stored as given; an empty layout means the page type's layout is used.
		/// </summary>
		public void SetLayout( string LayoutXml )
		{
			Load();
			Database.DbExecute("UPDATE Pages SET Layout = @Layout WHERE (DataId = @DataId)", true,
				new SqlCeParameter("@Layout", LayoutXml), new SqlCeParameter("@DataId", DataId));
			mLayout = LayoutXml;
		}

		/// <summary>
		/// The page's own layout, else its page type's, else an empty page.
		/// </summary>
		string GetLayoutText()
		{
			Load();
			if (mLayout != "")
			{
				return mLayout;
			}
			Page Type = PageType;
			if (Type != null)
			{
				Type.Load();
				if (Type.mLayout != "")
				{
					return Type.mLayout;
				}
			}
			return EMPTY_LAYOUT;
		}

		/// <summary>
		/// A new document each call, since the viewer changes the one it gets. ForDisplay puts this
		/// page's DataId in the root's SourcePage, through which the viewer finds the page.
		/// </summary>
		public XmlDocument GetLayoutDocument( bool ForDisplay )
		{
			XmlDocument Doc = GetXmlLayout(Database, GetLayoutText());
			if (ForDisplay)
			{
				Doc.DocumentElement.SetAttribute("SourcePage", DataId.ToString());
			}
			return Doc;
		}

		/// <summary>
		/// Parses layout text with whitespace preserved (text in layouts is displayed); throws
		/// XmlException when it is not well formed.
		/// </summary>
		public static XmlDocument GetXmlLayout( PageDatabase Database, string LayoutXml )
		{
			XmlDocument Doc = new XmlDocument();
			Doc.PreserveWhitespace = true;
			Doc.LoadXml(LayoutXml);
			return Doc;
		}

		/// <summary>
		/// Throws, with a message for the user, on what would make the viewer fail when it renders
		/// the layout: XML that is not well formed, an element, Action or Source name the viewer
		/// does not know, a SourcePage or PageId that is not a Guid, a Block, SearchId or numeric
		/// field Name that is not a number.
		/// </summary>
		public static void TestXmlLayout( PageDatabase Database, string LayoutXml )
		{
			XmlDocument Doc = GetXmlLayout(Database, LayoutXml);
			foreach (XmlElement Element in Doc.GetElementsByTagName("*"))
			{
				TestLayoutElement(Element);
			}
		}

		static void TestLayoutElement( XmlElement Element )
		{
			// The same parses the viewer does.
			try
			{
				Enum.Parse(typeof(PageElementType), Element.Name, true);
			}
			catch (ArgumentException)
			{
				throw new Exception(string.Format("<{0}> is not a known layout element.", Element.Name));
			}
			string Value = Element.GetAttribute("Action");
			try
			{
				if (Value != "")
				{
					Enum.Parse(typeof(PageFieldAction), Value, true);
				}
			}
			catch (ArgumentException)
			{
				throw new Exception(string.Format("<{0}>: Action \"{1}\" is not a known action.", Element.Name, Value));
			}
			Value = Element.GetAttribute("Source");
			try
			{
				if (Value != "")
				{
					Enum.Parse(typeof(SetSource), Value, true);
				}
			}
			catch (ArgumentException)
			{
				throw new Exception(string.Format("<{0}>: Source \"{1}\" is not a known source.", Element.Name, Value));
			}
			foreach (string Attribute in new string[] { "SourcePage", "PageId" })
			{
				Value = Element.GetAttribute(Attribute);
				try
				{
					if (Value != "")
					{
						new Guid(Value);
					}
				}
				catch (FormatException)
				{
					throw new Exception(string.Format("<{0}>: {1} \"{2}\" is not a page id (a Guid).", Element.Name, Attribute, Value));
				}
			}
			foreach (string Attribute in new string[] { "Block", "SearchId", "Name" })
			{
				Value = Element.GetAttribute(Attribute);
				// Only a Name that starts with a digit is a field number.
				if (Value == "" || (Attribute == "Name" && !char.IsNumber(Value[0])))
				{
					continue;
				}
				try
				{
					int.Parse(Value);
				}
				catch (Exception)
				{
					throw new Exception(string.Format("<{0}>: {1} \"{2}\" is not a number.", Element.Name, Attribute, Value));
				}
			}
		}

		#endregion

		#region Fields

		const string FIELD_SELECT = "SELECT DataId, Name, FieldNumber, Type, Value FROM Fields WHERE (PageId = @PageId)";

		Field[] ReadFields( string Sql, params SqlCeParameter[] Parameters )
		{
			List<Field> Fields = new List<Field>();
			using (SqlCeDataReader Rdr = Database.DbExecuteReader(Sql, Parameters))
			{
				while (Rdr.Read())
				{
					Fields.Add(new Field(this, Rdr.GetInt32(0), Rdr.GetString(1), Rdr.GetInt32(2),
						(PageFieldType)Rdr.GetInt32(3), Rdr.GetString(4), true));
				}
			}
			return Fields.ToArray();
		}

		/// <summary>
		/// In field number order.
		/// </summary>
		public Field[] GetFields()
		{
			return ReadFields(FIELD_SELECT + " ORDER BY FieldNumber", new SqlCeParameter("@PageId", DataId));
		}

		/// <summary>
		/// Names match in any case; null when the page has no such field.
		/// </summary>
		public Field GetField( string Name )
		{
			string LowerName = Name.ToLower();
			foreach (Field NextField in GetFields())
			{
				if (NextField.Name.ToLower() == LowerName)
				{
					return NextField;
				}
			}
			return null;
		}

		/// <summary>
		/// By the field's number on its page (1 for the first field created); null when none.
		/// </summary>
		public Field GetField( int FieldNumber )
		{
			Field[] Fields = ReadFields(FIELD_SELECT + " AND (FieldNumber = @FieldNumber)",
				new SqlCeParameter("@PageId", DataId), new SqlCeParameter("@FieldNumber", FieldNumber));
			return Fields.Length > 0 ? Fields[0] : null;
		}

		/// <summary>
		/// Never null. A missing field is created with DefaultValue when Create is set; otherwise
		/// it comes back as a placeholder (IsCreated false, Value DefaultValue) that its first
		/// SetValue stores.
		/// </summary>
		public Field GetField( string Name, string DefaultValue, bool Create )
		{
			Field Existing = GetField(Name);
			if (Existing != null)
			{
				return Existing;
			}
			Field Placeholder = new Field(this, 0, Name, 0, PageFieldType.None, DefaultValue, false);
			if (Create)
			{
				Placeholder.SetValue(DefaultValue, PageFieldType.Text);
			}
			return Placeholder;
		}

		#endregion

		#region Categories and Links

		public bool HasCategory( Category Category )
		{
			return Database.DbExecuteScalar("SELECT CatId FROM CategoryLinks WHERE (CatId = @CatId) AND (PageId = @PageId)",
				new SqlCeParameter("@CatId", Category.DataId), new SqlCeParameter("@PageId", DataId)) != null;
		}

		public void LinkCategory( Category Category )
		{
			try
			{
				Database.Begin();
				if (!HasCategory(Category))
				{
					Database.DbExecute("INSERT INTO CategoryLinks (CatId, PageId) VALUES (@CatId, @PageId)", true,
						new SqlCeParameter("@CatId", Category.DataId), new SqlCeParameter("@PageId", DataId));
				}
			}
			finally
			{
				Database.End();
			}
		}

		public void UnlinkCategory( Category Category )
		{
			Database.DbExecute("DELETE FROM CategoryLinks WHERE (CatId = @CatId) AND (PageId = @PageId)", true,
				new SqlCeParameter("@CatId", Category.DataId), new SqlCeParameter("@PageId", DataId));
		}

		public void LinkPage( Page Page )
		{
			LinkPage(Page.DataId);
		}

		/// <summary>
		/// A link from this page to PageId; linking twice adds nothing.
		/// </summary>
		public void LinkPage( Guid PageId )
		{
			try
			{
				Database.Begin();
				if (!IsLinkedPage(PageId))
				{
					Database.DbExecute("INSERT INTO Links (FromId, ToId) VALUES (@FromId, @ToId)", true,
						new SqlCeParameter("@FromId", DataId), new SqlCeParameter("@ToId", PageId));
				}
			}
			finally
			{
				Database.End();
			}
		}

		public void UnlinkPage( Guid PageId )
		{
			Database.DbExecute("DELETE FROM Links WHERE (FromId = @FromId) AND (ToId = @ToId)", true,
				new SqlCeParameter("@FromId", DataId), new SqlCeParameter("@ToId", PageId));
		}

		/// <summary>
		/// True when this page links to Page.
		/// </summary>
		public bool IsLinkedPage( Page Page )
		{
			return IsLinkedPage(Page.DataId);
		}

		bool IsLinkedPage( Guid PageId )
		{
			return Database.DbExecuteScalar("SELECT FromId FROM Links WHERE (FromId = @FromId) AND (ToId = @ToId)",
				new SqlCeParameter("@FromId", DataId), new SqlCeParameter("@ToId", PageId)) != null;
		}

		#endregion

		public void MarkUpdated()
		{
			Database.DbExecute("UPDATE Pages SET Updated = @Now WHERE (DataId = @DataId)", true,
				new SqlCeParameter("@Now", DateTime.Now), new SqlCeParameter("@DataId", DataId));
		}

		/// <summary>
		/// Runs on every display, read-only databases included.
		/// </summary>
		public void MarkAccessed()
		{
			Database.DbExecute("UPDATE Pages SET Accessed = @Now WHERE (DataId = @DataId)", true,
				new SqlCeParameter("@Now", DateTime.Now), new SqlCeParameter("@DataId", DataId));
		}
	}
}
