/*
 * Represents one row of the Categories table, keyed by DataId, and moves it to and from XML. Name
 * reads Description once and caches it, while its setter writes straight through to the table.
 * Export and Import share the DataId and Description attributes, so an exported Category element
 * can be imported again. Import updates an existing row or inserts a new one. Delete removes the
 * category's CategoryLinks rows and then the category, inside one Begin/End bracket.
 */
using System;
using System.Text;
using System.Data.SqlServerCe;
using System.Xml;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace RenriLix.Data
{
	public class Category
	{
		public readonly PageDatabase Database;
		public readonly Guid DataId;

		/// <summary>
		/// Cache for Name; null means it has not yet been read from the database.
		/// </summary>
		string mName;

		public Category( PageDatabase Database, Guid DataId )
		{
			this.Database = Database;
			this.DataId = DataId;
		}

		#region Import / Export

		public const string EXPORT_SQL =
			@"
			SELECT
			DataId,
			Description 
			FROM Categories ";

		/// <summary>
		/// Expects Rdr on a row whose column 0 is the Guid and column 1 the description, in the
		/// order EXPORT_SQL selects them.
		/// </summary>
		public static void Export( SqlCeDataReader Rdr, XmlWriter Writer )
		{
			Writer.WriteStartElement("Category");
			Writer.WriteAttributeString("DataId", Rdr.GetGuid(0).ToString());
			Writer.WriteAttributeString("Description", Rdr.GetString(1));
			Writer.WriteEndElement();
		}

		public void Export( XmlWriter Writer )
		{
			try
			{
				Database.Begin();

				SqlCeDataReader Rdr = Database.DbExecuteReader(@"
			SELECT
			DataId,
			Description 
			FROM Categories WHERE DataId = @DataId",
				new SqlCeParameter("@DataId", DataId));

				using (Rdr)
				{
					// If no row has this DataId, nothing is written.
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

		public static void Import( PageDatabase Database, XmlReader Reader )
		{
			Guid DataId;

			string DataIdStr;
			// A missing or empty DataId attribute gets a fresh Guid, so the element becomes a new
			// category; a malformed value makes new Guid throw.
			if (Reader.MoveToAttribute("DataId"))
			{
				DataIdStr = Reader.Value;
				if (DataIdStr != "")
				{
					DataId = new Guid(DataIdStr);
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

			string Description = "";
			if (Reader.MoveToAttribute("Description"))
			{
				Description = Reader.Value;
			}

			SqlCeParameter[] Parms = new SqlCeParameter[] { 
				new SqlCeParameter("@DataId",DataId), 
				new SqlCeParameter("@Description",Description), 
			};

			// Elements with an empty or missing Description are skipped entirely.
			if (Description != "")
			{
				if (Database.DbExecuteScalar(
					"SELECT DataId FROM Categories WHERE (DataId = @DataId)",
					new SqlCeParameter("@DataId", DataId)) != null)
				{
					Database.DbExecute(
						"UPDATE Categories SET Description = @Description WHERE (DataId = @DataId)",
						true,
						Parms );
				}
				else
				{
					Database.DbExecute(
						"INSERT INTO Categories (DataId, Description) VALUES (@DataId, @Description)",
						true,
						Parms);
				}
			}

		}

		#endregion

		public string Name
		{
			get
			{
				if (mName == null)
				{
					mName = (string)Database.DbExecuteScalar(@"SELECT Description FROM Categories WHERE (DataId = @DataId)",
						new SqlCeParameter("@DataId", DataId));
					// No matching row yields an empty name, which is cached so the query is not
					// repeated.
					if (mName == null)
					{
						mName = "";
					}
				}
				return mName;
			}
			set
			{
				mName = value;

				Database.DbExecute(
					@"UPDATE Categories SET Description = @Value WHERE (DataId = @DataId)",
					true,
					new SqlCeParameter("@Value", value),
					new SqlCeParameter("@DataId", DataId)
					);

			}
		}

		public void Delete()
		{
			try
			{
				Database.Begin( true, true );

				SqlCeParameter CatId = new SqlCeParameter("@CatId", DataId);
				// Links are removed before the category row; if either delete throws, the
				// transaction is aborted and the exception rethrown.
				Database.DbExecute(
					"DELETE FROM CategoryLinks WHERE (CatId = @CatId)",
					true,
					CatId);

				CatId = new SqlCeParameter("@CatId", DataId);
				Database.DbExecute(
					"DELETE FROM Categories WHERE (DataId = @CatId)",
					true,
					CatId);
			}
			catch ( Exception e )
			{
				Database.AbortTransaction();
				throw e;
			}
			finally
			{
				Database.End();
			}
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Hashes by DataId only, so two Category objects for the same row hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return DataId.GetHashCode();
		}
	}
}
