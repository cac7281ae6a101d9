/*
 * Reads, writes, imports and exports one named list stored as a row of the Lists table, keyed by a
 * Guid. An instance holds only the database and the Guid; Name and Contents are fetched on first
 * use and cached, and setters update the cache and the row together. The static Export and Import
 * pair moves rows to and from XML as List elements, with DataId and Name attributes and the
 * contents as text, so output from one can be read by the other. Renaming can also rewrite page
 * layouts that refer to the list by name, all within one transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlServerCe;
using System.Xml;
using System.Windows.Forms;

namespace RenriLix.Data
{
    //*******************************************************************************
    //
    // DataList Class
    //
    //*******************************************************************************
    
    public class DataList
    {
        public readonly PageDatabase Database;          // The page database containing this list
        public readonly Guid DataId;                    // Guid for this list
        
        /// <summary>
        /// Column order matters: the static Export reads DataId, Name and Contents by position 0, 1
        /// and 2.
        /// </summary>
        public const string EXPORT_SQL = @"
			SELECT
			DataId,
			Name,
			Contents 
			FROM Lists ";
        
        /// <summary>
        /// The reader must sit on a row from EXPORT_SQL, or from a query with the same column
        /// order.
        /// </summary>
        static public void Export (SqlCeDataReader Rdr, XmlWriter Writer)
        {
            Writer.WriteStartElement("List");
            Writer.WriteAttributeString("DataId", Rdr.GetGuid(0).ToString());
            Writer.WriteAttributeString("Name", Rdr.GetString(1));
            Writer.WriteString(Rdr.GetString(2));
            Writer.WriteEndElement();
        }
        /// <summary>
        /// Import a list from an XML grok file
        /// </summary>
        /// <param name="Reader">Reader, positioned at the start of a List element</param>
        static public void Import(PageDatabase Database, XmlReader Reader)
        {
            Guid DataId;

            // A missing or empty DataId attribute gives a fresh Guid, so the list is inserted as
            // new; a present one lets a repeated import update the same row.
            if (Reader.MoveToAttribute("DataId"))
            {
                string s = Reader.Value;
                if (s != "")
                {
                    DataId = new Guid(s);
                }
                else
                {
                    DataId = Guid.NewGuid();
                }
            }
            else
            {
                DataId = Guid.NewGuid();
            }
            string Name = "";
            string Contents="";

            if (Reader.MoveToAttribute("Name"))
            {
                Name = Reader.Value;
            }
            // Moves back from the attribute to the element, where ReadElementContentAsString has
            // to start; reading then consumes the element.
            Reader.MoveToElement();

            // XML parsing turns line breaks into \n, so they are widened back to \r\n, the
            // separator that GetContentAsArray expects in stored contents.
            Contents = Reader.ReadElementContentAsString().Replace("\n", "\r\n");

            SqlCeParameter[] Parms = new SqlCeParameter[]
			{
				new SqlCeParameter("@DataId", DataId),
				new SqlCeParameter("@Name", Name),
				new SqlCeParameter("@Contents", Contents)
			};


            // Does a list with this guid exist already?
            if (Name != null)
            {
                // Upsert: updates the row if the Guid already exists, otherwise inserts it; both
                // statements use the same three parameters.
                if (Database.DbExecuteScalar(@"SELECT DataId FROM Lists WHERE (DataId = @DataId)", new SqlCeParameter("@DataId", DataId)) != null)
                {
                    Database.DbExecute(@"UPDATE Lists SET Name = @Name, Contents = @Contents WHERE (DataId = @DataId)", true,
                        Parms);
                }
                else
                {

                    Database.DbExecute(@"INSERT INTO Lists (DataId, Name, Contents) VALUES (@DataId, @Name, @Contents)", true,
                        Parms);
                }
            }
        }


        public DataList(PageDatabase Database, Guid DataId)
        {
            this.Database = Database;
            this.DataId = DataId;
        }
        
        /// <summary>
        /// Writes nothing if no row has this DataId.
        /// </summary>
        public void Export(XmlWriter Writer)
        {
            try
            {
                Database.Begin();
                string SQl = @"
			SELECT
			DataId,
			Name,
			Contents 
			FROM Lists WHERE DataId = @DataId";

                using (SqlCeDataReader Rdr = this.Database.DbExecuteReader(SQl, new SqlCeParameter("@DataId", this.DataId)))
                {
                    if (Rdr.Read())
                    {
                        Export(Rdr, Writer);
                    }
                }
            }
            finally
            {
                Database.End();
            }
       }

        /// <summary>
        /// Cache for Name; null means not yet loaded.
        /// </summary>
        private string mName;
        
        public string Name
        {
            get
            {
                if (mName == null)
                {
                    // A missing row gives null, which is stored as the empty string so later reads
                    // don't query again.
                    mName = (string)this.Database.DbExecuteScalar(@"SELECT Name FROM Lists WHERE (DataId = @DataId)",
                        new SqlCeParameter("@DataId", this.DataId));
                    
                    if (mName == null)
                    {
                        this.mName = "";
                    }
                }
                return mName;
            }
        }
        
        /// <summary>
        /// With UpdateReferences true and a non-empty current name, the code rewrites page layouts
        /// whose List attribute holds the old name and renames the row, both in one transaction.
        /// That transaction is aborted on any exception, and the exception is rethrown. Otherwise
        /// only the row is renamed.
        /// </summary>
        public void SetName(string NewName, bool UpdateReferences)
        {
            string CurrentName = Name;
            if (CurrentName != "" && UpdateReferences != false)
            {
                try
                {
                    Database.Begin(true, true);

                    // Update any references to this list in page layouts
                    this.Database.UpdatePagesWithLayoutAttribute("List", CurrentName, NewName);

                    this.Database.DbExecute(@"UPDATE Lists SET Name = @Value WHERE (DataId = @DataId)", true,
                        new SqlCeParameter("@Value", NewName), new SqlCeParameter("@DataId", this.DataId));

                    // The cache changes only after both writes have succeeded.
                    this.mName = NewName;
                }
                catch (System.Exception ex)
                {
                    Database.AbortTransaction();
                    throw ex;
                }
                finally
                {
                    Database.End();
                }
            }
            else
            {
                this.Database.DbExecute(@"UPDATE Lists SET Name = @Value WHERE (DataId = @DataId)", true,
                    new SqlCeParameter("@Value", NewName), new SqlCeParameter("@DataId", this.DataId));
                this.mName = NewName;
            }
        }

        /// <summary>
        /// Cache for Contents; null means not yet loaded.
        /// </summary>
        private string mContent;
        
        public string Contents
        {
            get
            {
                if (this.mContent == null)
                {
                    mContent = (string)this.Database.DbExecuteScalar(@"SELECT Contents FROM Lists WHERE (DataId = @DataId)",
                        new SqlCeParameter("@DataId", this.DataId));
                    
                    if (mContent == null)
                    {
                        this.mContent = "";
                    }
                }
                return mContent;
            }
            set
            {
                // The cache and the row are updated together, so the getter never needs to reread.
                this.mContent = value;

                this.Database.DbExecute(@"UPDATE Lists SET Contents = @Value WHERE (DataId = @DataId)", true,
                    new SqlCeParameter("@Value", value), new SqlCeParameter("@DataId", this.DataId));
            }
        }

        /// <summary>
        /// Splits on line breaks after folding \r\n to \n; for example, "a\r\nb\r\n" gives "a", "b"
        /// and a final empty string, and empty contents give one empty string.
        /// </summary>
        public string[] GetContentAsArray()
        {
            return (this.Contents.Replace("\r\n", "\n")).Split('\n');
        }

        /// <summary>
        /// Removes only the Lists row; the cached Name and Contents stay on this instance.
        /// </summary>
        public void Delete()
        {
            SqlCeParameter pCatId = new SqlCeParameter("@CatId", this.DataId);
            this.Database.DbExecute(@"DELETE FROM Lists WHERE (DataId = @CatId)", true,
                pCatId);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The hash depends only on DataId, so instances for the same list hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.DataId.GetHashCode();
        }

    }
}
