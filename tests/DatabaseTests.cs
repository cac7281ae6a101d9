/*
 * Exercises the database layer against a real file and a registry key made for each test.
 * TestWorkspace builds an AppWorkspace on that key and a temporary folder, creates and opens files
 * there, and on disposal closes any page database still open before deleting the key and the
 * folder. Each test works inside one using block, so this cleanup also runs when an assertion
 * throws. Damage fills a file with rows and then writes seeded random bytes over its middle; the
 * verification, repair and compaction tests build on it. The evaluation test writes an
 * EvaluationStart value to the key to move the trial clock back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using RenriLix.Data;
using Xunit;

// The forms and the shared Program.Workspace are not for tests running side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenriLix.Tests
{
	/// <summary>
	/// A workspace on a registry key and a folder of its own, removed afterwards.
	/// </summary>
	public class TestWorkspace : IDisposable
	{
		/// <summary>
		/// Key name and folder each take a fresh Guid, so every workspace gets its own registry
		/// values and files.
		/// </summary>
		public readonly string KeyName = "Software\\RenriLixTests\\" + Guid.NewGuid();
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "rlx-" + Guid.NewGuid());
		public readonly RegistryKey Key;
		public readonly AppWorkspace Workspace = new AppWorkspace(false);
		/// <summary>
		/// The program beside the tests (xunit may run a shadow copy elsewhere).
		/// </summary>
		public static readonly string AppPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RenriLix.exe");

		public TestWorkspace() : this(null) { }

		/// <summary>
		/// When a start is given, its tick count is written as decimal text before Init reads the
		/// key; null leaves the value absent. For example, DateTime.Now.AddDays(-30) sets a start
		/// thirty days back.
		/// </summary>
		public TestWorkspace( DateTime? EvaluationStart )
		{
			Directory.CreateDirectory(Folder);
			Key = Registry.CurrentUser.CreateSubKey(KeyName);
			if (EvaluationStart != null)
			{
				Key.SetValue("EvaluationStart", EvaluationStart.Value.Ticks.ToString());
			}
			// Init must come last, after the key and any EvaluationStart value exist, because it
			// is handed the key.
			Workspace.Init(Key, AppPath);
		}

		/// <summary>
		/// The file is created in the workspace's own folder but not opened, so Dispose removes it
		/// along with the folder.
		/// </summary>
		public string NewFile( string Name = "Test.gb" )
		{
			string FileName = Path.Combine(Folder, Name);
			Workspace.CreateNewDatabase(FileName);
			return FileName;
		}

		/// <summary>
		/// A new file, opened through the workspace.
		/// </summary>
		public PageDatabase Open()
		{
			// A failed open stops the test here, instead of later through a null PageDatabase.
			Assert.Equal(OpenDatabaseResult.Success, Workspace.OpenDatabase(NewFile(), "", true));
			return Workspace.PageDatabase;
		}

		public void Dispose()
		{
			// Close(true) in a test already sets PageDatabase to null, so this only closes a
			// database a test left open, and it does so before the key and folder are removed.
			if (Workspace.PageDatabase != null)
			{
				Workspace.PageDatabase.Close(false);
			}
			Key.Close();
			// DeleteSubKeyTree also removes any subkeys written beneath the Guid key.
			Registry.CurrentUser.DeleteSubKeyTree(KeyName);
			Directory.Delete(Folder, true);
		}
	}

	public class DatabaseTests
	{
		[Fact]
		public void NewFileOpensAndKeepsItsConfiguration()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				Assert.True(db.Config.IsNewFile);
				Assert.Equal(t.Workspace.PageDatabase.FileName, t.Workspace.LastFileOpened);
				db.Config.MarkFileIsNotNew();
				db.Config.MobileViewFontName = "Courier";
				// The config changes reach the file only through Write. Close(true) then leaves
				// PageDatabase null, and the reopen below relies on that.
				db.Config.Write(db);
				db.Close(true);
				Assert.Null(t.Workspace.PageDatabase);

				Assert.Equal(OpenDatabaseResult.Success, t.Workspace.OpenDatabase(t.Workspace.LastFileOpened, "", true));
				Assert.False(t.Workspace.PageDatabase.Config.IsNewFile);
				Assert.Equal("Courier", t.Workspace.PageDatabase.Config.MobileViewFontName);
			}
		}

		[Fact]
		public void WrongPasswordIsRefused()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				string FileName = db.FileName;
				// The password is stored when the file closes. Both the empty and the wrong
				// password then give BadPassword and leave no database open.
				db.Config.Password = "secret";
				db.Close(true);
				Assert.Equal(OpenDatabaseResult.BadPassword, t.Workspace.OpenDatabase(FileName, "", true));
				Assert.Null(t.Workspace.PageDatabase);
				Assert.Equal(OpenDatabaseResult.BadPassword, t.Workspace.OpenDatabase(FileName, "wrong", false));
				Assert.Equal(OpenDatabaseResult.Success, t.Workspace.OpenDatabase(FileName, "secret", false));
			}
		}

		[Fact]
		public void CategoriesAreCreatedRenamedExportedImportedAndDeleted()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				Category c = db.CreateNewCategory();
				c.Name = "Work";
				db.CreateNewCategory().Name = "Home";
				// The list already holds "" before the call; the names follow it sorted, with Home
				// before Work although Work was created first.
				List<string> Names = new List<string> { "" };
				db.GetCategoryNames(Names);
				Assert.Equal(new[] { "", "Home", "Work" }, Names);

				StringBuilder Xml = new StringBuilder();
				using (XmlWriter w = XmlWriter.Create(Xml))
				{
					c.Export(w);
				}
				// Export runs before Delete, so the XML still carries the category's DataId.
				// Importing it back lets that old DataId find the category again, with its name.
				c.Delete();
				Assert.Single(db.GetCategories());

				using (XmlReader r = XmlReader.Create(new StringReader(Xml.ToString())))
				{
					// ReadToFollowing leaves the reader on the Category element, where Import
					// expects to start.
					r.ReadToFollowing("Category");
					Category.Import(db, r);
				}
				Assert.Equal("Work", new Category(db, c.DataId).Name);
				Assert.Equal(2, db.GetCategories().Length);
			}
		}

		[Fact]
		public void ListsAreRenamedWithTheirLayoutReferencesExportedAndImported()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				// The content is one text node with its items separated by \n; GetContentAsArray
				// splits it into red and blue.
				using (XmlReader r = XmlReader.Create(new StringReader("<List Name=\"Colours\">red\nblue</List>")))
				{
					r.MoveToContent();
					DataList.Import(db, r);
				}
				DataList List = db.GetDataList("Colours");
				Assert.Equal(new[] { "red", "blue" }, List.GetContentAsArray());
				Page p = db.CreateNewPage(PagePurpose.User, null);
				p.SetLayout("<Page><EditChoice Name=\"Colour\" List=\"Colours\"/></Page>");

				// Renaming with true also rewrites the layouts that name the list. ClearPageCache
				// makes RequestPage load the page again, so the check sees the stored layout
				// rather than a cached copy.
				List.SetName("Shades", true);
				Assert.Null(db.GetDataList("Colours"));
				db.ClearPageCache();
				Assert.Contains("List=\"Shades\"", db.RequestPage(p.DataId).GetLayoutDocument(false).OuterXml);

				StringBuilder Xml = new StringBuilder();
				using (XmlWriter w = XmlWriter.Create(Xml))
				{
					List.Export(w);
				}
				List.Delete();
				Assert.Null(db.GetDataList("Shades"));
				using (XmlReader r = XmlReader.Create(new StringReader(Xml.ToString())))
				{
					r.ReadToFollowing("List");
					DataList.Import(db, r);
				}
				// After the round trip through Export and Import, the items are joined by \r\n,
				// although the first import read \n.
				Assert.Equal("red\r\nblue", db.GetDataList("Shades").Contents);
			}
		}

		[Fact]
		public void StatisticsHoldEveryKeyTheDialogReads()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				PageDatabase db = t.Open();
				db.CreateNewCategory();
				Dictionary<string, object> Stats = new Dictionary<string, object>();
				db.GetStatistics(Stats);
				// The new file has just the one category, so CategoryCount is 1. PageCount is
				// above zero even though no page was created here.
				Assert.Equal(1, Stats["CategoryCount"]);
				Assert.True((int)Stats["PageCount"] > 0);
				Assert.IsType<int>(Stats["AvailablePhysicalMemory"]);
				// A missing key would throw KeyNotFoundException from the indexer, so this loop
				// checks both that each key is present and that its value is not null.
				foreach (string Key in new[] { "DatabaseType", "FieldCount", "LinkCount", "ListCount", "TransactionCount", "LastCompactionTimestamp", "FileSize", "LastBackupTimestamp", "MemoryLoad" })
				{
					Assert.NotNull(Stats[Key]);
				}
			}
		}

		/// <summary>
		/// Overwrites pages in the middle of the file, after filling it with enough rows to span
		/// many pages.
		/// </summary>
		internal static void Damage( TestWorkspace t, string FileName )
		{
			Assert.Equal(OpenDatabaseResult.Success, t.Workspace.OpenDatabase(FileName, "", false));
			PageDatabase db = t.Workspace.PageDatabase;
			// 400 categories with names over 200 characters each make the file large enough that
			// its middle falls inside stored rows.
			for (int i = 0; i < 400; i++)
			{
				db.CreateNewCategory().Name = "Category " + i + new string('x', 200);
			}
			db.Close(true);
			using (FileStream f = new FileStream(FileName, FileMode.Open))
			{
				// 8192 bytes are written starting at half the file's length. Random(1) has a fixed
				// seed, so every run writes the same damage.
				f.Position = f.Length / 2;
				byte[] Junk = new byte[8192];
				new Random(1).NextBytes(Junk);
				f.Write(Junk, 0, Junk.Length);
			}
		}

		[Fact]
		public void DamagedFileFailsVerificationAndIsRepaired()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				string FileName = t.NewFile();
				Damage(t, FileName);
				// With VerifyOnOpen set, the damaged file reports FailedVerify; after
				// RepairDatabase the same open succeeds.
				t.Workspace.VerifyOnOpen = true;
				Assert.Equal(OpenDatabaseResult.FailedVerify, t.Workspace.OpenDatabase(FileName, "", true));
				t.Workspace.RepairDatabase(FileName);
				Assert.Equal(OpenDatabaseResult.Success, t.Workspace.OpenDatabase(FileName, "", true));
			}
		}

		[Fact]
		public void FileThatCannotBeReadIsRepairedOnceWhenOpened()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				string FileName = t.NewFile();
				Damage(t, FileName);
				using (FileStream f = new FileStream(FileName, FileMode.Open))
				{
					// Everything past the first 4096 bytes is overwritten with seeded random
					// bytes. Opening with false then throws, while opening with true succeeds.
					byte[] Junk = new byte[f.Length - 4096];
					new Random(2).NextBytes(Junk);
					f.Position = 4096;
					f.Write(Junk, 0, Junk.Length);
				}
				Assert.ThrowsAny<Exception>(() => t.Workspace.OpenDatabase(FileName, "", false));
				Assert.Equal(OpenDatabaseResult.Success, t.Workspace.OpenDatabase(FileName, "", true));
			}
		}

		[Fact]
		public void CompactOrRepairTellsWhetherDamageWasFound()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				string FileName = t.NewFile();
				// The call returns false for a sound file, true when it finds the damage, and
				// false again after that repair. A file that is not a database at all throws
				// instead.
				Assert.False(t.Workspace.CompactOrRepairDatabase(FileName));
				Damage(t, FileName);
				Assert.True(t.Workspace.CompactOrRepairDatabase(FileName));
				Assert.False(t.Workspace.CompactOrRepairDatabase(FileName));
				File.WriteAllText(FileName, "not a database");
				Assert.ThrowsAny<Exception>(() => t.Workspace.CompactOrRepairDatabase(FileName));
			}
		}

		[Fact]
		public void EvaluationRunsTwentyFiveDaysThenTheProgramOnlyReads()
		{
			using (TestWorkspace t = new TestWorkspace())
			{
				Assert.Equal(RegistrationStatusEnum.Unregistered, t.Workspace.RegistrationStatus);
				// With no EvaluationStart on the key, 25 days remain and files open writable. With
				// a start thirty days back, 0 days remain, the status is Reader and files open
				// read-only. The key 1234-5678 is refused in both cases and leaves the status
				// unchanged.
				Assert.Equal(25, t.Workspace.EvaluationDaysLeft);
				Assert.False(t.Open().IsReadOnly);
				Assert.False(t.Workspace.RegisterProduct("User", "1234-5678"));
			}
			using (TestWorkspace t = new TestWorkspace(DateTime.Now.AddDays(-30)))
			{
				Assert.Equal(RegistrationStatusEnum.Reader, t.Workspace.RegistrationStatus);
				Assert.Equal(0, t.Workspace.EvaluationDaysLeft);
				Assert.True(t.Open().IsReadOnly);
				Assert.False(t.Workspace.RegisterProduct("User", "1234-5678"));
				Assert.Equal(RegistrationStatusEnum.Reader, t.Workspace.RegistrationStatus);
			}
		}
	}
}
