/*
 * Keeps the application's settings as typed fields with built-in defaults, and stores them in the
 * General table as string rows keyed by Area and Name. Read walks every row through a direct
 * reader over PK_General and routes each row to one field by a nested switch on area and name,
 * parsing the text into the field's type. Write deletes the whole table and inserts one row per
 * persisted field through SetValue, using the same area and name strings that Read matches. Both
 * methods put their work between Database.Begin and Database.End, with End in a finally block. The
 * archive settings are not part of either method, so they exist only in memory.
 */
using System;
using System.Text;

using System.Data.SqlServerCe;

namespace RenriLix.Data
{
    /// <summary>
    /// Summary description for Configuration.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Kept as the raw Value text under Security/Password, with no parsing in either direction.
        /// </summary>
        private string mPassword = "";
        private string mDesktopViewFontName = "Verdana";
        private float mDesktopViewFontSize = 10f;
        private bool mDesktopViewFontBold = false;
        private bool mDesktopViewFontItalic = false;

        private string mMobileViewFontName = "Tahoma";
        private float mMobileViewFontSize = 8f;
        private bool mMobileViewFontBold = false;
        private bool mMobileViewFontItalic = false;

        /// <summary>
        /// DaysAgoToArchive, ArchiveFileName and ArchiveToFile are not written by Write or read by
        /// Read, so changes to them are lost when the instance is discarded.
        /// </summary>
        private int mDaysAgoToArchive = 180;
        private string mArchiveFileName = "";
        private bool mArchiveToFile = true;

        private bool mMobileAutoBackup = false;
        private bool mDesktopAutoBackup = false;

        /// <summary>
        /// Every new instance starts as a new file with a fresh random identifier. Read replaces
        /// both only when matching Data rows exist, so until Write has saved them each new
        /// Configuration gets a different identifier.
        /// </summary>
        private bool mIsNewFile = true;
        private Guid mFileIdentifier = Guid.NewGuid();
        /// <summary>
        /// Holds the enum's default value until Read parses a DatabaseType row or
        /// ChangeDatabaseType sets it.
        /// </summary>
        private DatabaseType mDatabaseType;

        private int mTransactionCount = 0;
        private int mLastCompactionTransactionCount = 0;
        private DateTime mLastCompactionTimestamp = DateTime.MinValue;
        /// <summary>
        /// Defaults to a fixed early date rather than DateTime.MinValue as the compaction timestamp
        /// does, so the two "never happened" values are not the same.
        /// </summary>
        private DateTime mLastBackupTimestamp = new DateTime(1900, 1, 1);

        /// <summary>
        /// These defaults stay in effect when the table has no DataMajorVersion or DataMinorVersion
        /// row.
        /// </summary>
        private int mDataMajorVersion = 3;
        private int mDataMinorVersion = 2;

        /// <summary>
        /// The raw stored setting; the PeriodicallyCompactDatabase getter can report false even
        /// when this is true.
        /// </summary>
        private bool mPeriodicallyCompactDatabase = true;

        private string mBackupSource = "";

        public Configuration()
        {
        }

        /// <summary>
        /// Loads fields from the table in place. A field with no row, or with an unknown area or
        /// name, keeps its current value. Each row is parsed inside its own try with an empty
        /// catch, so one bad value leaves only that field unchanged and the loop goes on to the
        /// next row. Errors from Begin or from opening the reader are not caught here; they
        /// propagate after End runs.
        /// </summary>
        public void Read(PageDatabase Database)
        {
            try
            {
                Database.Begin();

                // Columns are read by position: 0 is the area, 1 is the name and 2 is the value.
                using (SqlCeDataReader DR = Database.DbExecuteDirectReader("GENERAL", "PK_General", null))
                    while (DR.Read())
                        try
                        {
                            // A NULL value becomes an empty string. For parsed fields this makes
                            // the parse throw, and the field keeps its old value. For example, a
                            // NULL FontSize row leaves 10 in place.
                            string Value = "";
                            if (!DR.IsDBNull(2))
                                Value = DR.GetString(2);

                            string Area = DR.GetString(0);
                            string Name = DR.GetString(1);

                            // String switches compare with case sensitivity, so an area or name
                            // that differs only in case is ignored.
                            switch (Area)
                            {
                                
                                case "Startup":
                                    switch (Name)
                                    {
                                        case "PeriodicallyCompactDatabase":
                                            mPeriodicallyCompactDatabase = Boolean.Parse(Value);
                                            break;
                                    }
                                    break;
                                case "DesktopApplication":
                                    switch (Name)
                                    {
                                        case "AutoBackup":
                                            mDesktopAutoBackup = Boolean.Parse(Value);
                                            break;
                                    }
                                    break;
                                case "MobileApplication":
                                    switch (Name)
                                    {
                                        case "AutoBackup":
                                            mMobileAutoBackup = Boolean.Parse(Value);
                                            break;
                                    }
                                    break;
                                case "Security":
                                    switch (Name)
                                    {
                                        case "Password":
                                            mPassword = Value;
                                            break;
                                    }
                                    break;
                                case "DesktopViewer":
                                    switch (Name)
                                    {
                                        case "FontName":
                                            mDesktopViewFontName = Value;
                                            break;
                                        case "FontSize":
                                            // float.Parse uses the current culture, which matches
                                            // the float.ToString call in Write. Under a
                                            // comma-decimal culture, 10.5 is written as "10,5" and
                                            // read back correctly only while the culture stays the
                                            // same.
                                            mDesktopViewFontSize = float.Parse(Value);
                                            break;
                                        case "FontBold":
                                            mDesktopViewFontBold = Boolean.Parse(Value);
                                            break;
                                        case "FontItalic":
                                            mDesktopViewFontItalic = Boolean.Parse(Value);
                                            break;
                                    }
                                    break;
                                case "MobileViewer":
                                    switch (Name)
                                    {
                                        case "FontName":
                                            mMobileViewFontName = Value;
                                            break;
                                        case "FontSize":
                                            mMobileViewFontSize = float.Parse(Value);
                                            break;
                                        case "FontBold":
                                            mMobileViewFontBold = Boolean.Parse(Value);
                                            break;
                                        case "FontItalic":
                                            mMobileViewFontItalic = Boolean.Parse(Value);
                                            break;
                                    }
                                    break;
                                case "Data":
                                    switch (Name)
                                    {
                                        case "IsNewFile":
                                            mIsNewFile = Boolean.Parse(Value);
                                            break;
                                        case "FileIdentifier":
                                            // Accepts the standard hyphenated form that
                                            // Guid.ToString produces in Write.
                                            mFileIdentifier = new Guid(Value);
                                            break;
                                        case "TransactionCount":
                                            mTransactionCount = int.Parse(Value);
                                            break;
                                        case "LastCompactionTransactionCount":
                                            mLastCompactionTransactionCount = int.Parse(Value);
                                            break;
                                        case "LastCompactionTimestamp":
                                            // DateTime.Parse reads the current-culture text that
                                            // DateTime.ToString writes, so it round-trips only
                                            // under the same culture.
                                            mLastCompactionTimestamp = DateTime.Parse(Value);
                                            break;
                                        case "DatabaseType":
                                            // The match is case-sensitive (ignoreCase is false)
                                            // against the enum member name that ToString writes in
                                            // Write. An unknown name throws and is swallowed, so
                                            // the previous type is kept.
                                            mDatabaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), Value, false);
                                            break;
                                        case "LastBackupTimestamp":
                                            mLastBackupTimestamp = DateTime.Parse(Value);
                                            break;
                                        case "DataMajorVersion":
                                            mDataMajorVersion = int.Parse(Value);
                                            break;
                                        case "DataMinorVersion":
                                            mDataMinorVersion = int.Parse(Value);
                                            break;
                                    }
                                    break;
                                case "BackupType":
                                    switch (Name)
                                    {
                                        case "BackupSource":
                                            mBackupSource = Value;
                                            break;
                                    }
                                    break;    
                            }
                        }
                        catch
                        {
                        }
            }
            finally
            {
                Database.End();
            }
        }

        /// <summary>
        /// Replaces the whole stored configuration with the current field values. Any exception,
        /// including one from a single insert, propagates after End runs in the finally block.
        /// </summary>
        public void Write(PageDatabase Database)
        {
            try
            {
                Database.Begin(true, false);

                // SetValue only inserts and never updates, so the table must be emptied first.
                // Otherwise each Write would add a second row for every Area and Name. This also
                // drops any rows this class does not write.
                Database.DbExecute("DELETE General", true);

                SetValue(Database, "Startup", "PeriodicallyCompactDatabase", mPeriodicallyCompactDatabase.ToString());

                SetValue(Database, "DesktopApplication", "AutoBackup", mDesktopAutoBackup.ToString());
                SetValue(Database, "MobileApplication", "AutoBackup", mMobileAutoBackup.ToString());

                SetValue(Database, "Security", "Password", mPassword);

                SetValue(Database, "DesktopViewer", "FontName", mDesktopViewFontName);
                SetValue(Database, "DesktopViewer", "FontSize", mDesktopViewFontSize.ToString());
                SetValue(Database, "DesktopViewer", "FontBold", mDesktopViewFontBold.ToString());
                SetValue(Database, "DesktopViewer", "FontItalic", mDesktopViewFontItalic.ToString());

                SetValue(Database, "MobileViewer", "FontName", mMobileViewFontName);
                SetValue(Database, "MobileViewer", "FontSize", mMobileViewFontSize.ToString());
                SetValue(Database, "MobileViewer", "FontBold", mMobileViewFontBold.ToString());
                SetValue(Database, "MobileViewer", "FontItalic", mMobileViewFontItalic.ToString());

                SetValue(Database, "Data", "FileIdentifier", mFileIdentifier.ToString());
                SetValue(Database, "Data", "DatabaseType", mDatabaseType.ToString());
                SetValue(Database, "Data", "TransactionCount", mTransactionCount.ToString());
                SetValue(Database, "Data", "LastCompactionTransactionCount", mLastCompactionTransactionCount.ToString());
                // Both timestamps are written with current-culture ToString, which is the format
                // Read's DateTime.Parse expects.
                SetValue(Database, "Data", "LastCompactionTimestamp", mLastCompactionTimestamp.ToString());
                SetValue(Database, "Data", "LastBackupTimestamp", mLastBackupTimestamp.ToString());
                SetValue(Database, "Data", "DataMajorVersion", mDataMajorVersion.ToString());
                SetValue(Database, "Data", "DataMinorVersion", mDataMinorVersion.ToString());

                // Writes the in-memory flag, so it stays false only if MarkFileIsNotNew was called
                // before this Write.
                SetValue(Database, "Data", "IsNewFile", mIsNewFile.ToString());

                SetValue(Database, "BackupType", "BackupSource", mBackupSource);
            }
            finally
            {
                Database.End();
            }
        }

        /// <summary>
        /// Adds exactly one parameterised row and does not check for an existing row with the same
        /// Area and Name. A caller outside Write must clear any such row first, or the table will
        /// hold duplicates.
        /// </summary>
        public void SetValue(PageDatabase Database, string Area, string Name, string Value)
        {
            Database.DbExecute("INSERT INTO General (Area, Name, Value) VALUES (@Area, @Name, @Value)", true,
                new SqlCeParameter("@Area", Area),
                new SqlCeParameter("@Name", Name),
                new SqlCeParameter("@Value", Value));
        }

        public string Password
        {
            get { return mPassword; }
            set { mPassword = value; }
        }

        public string DesktopViewFontName
        {
            get { return mDesktopViewFontName; }
            set { mDesktopViewFontName = value; }
        }

        public float DesktopViewFontSize
        {
            get { return mDesktopViewFontSize; }
            set { mDesktopViewFontSize = value; }
        }

        public bool DesktopViewFontBold
        {
            get { return mDesktopViewFontBold; }
            set { mDesktopViewFontBold = value; }
        }

        public bool DesktopViewFontItalic
        {
            get { return mDesktopViewFontItalic; }
            set { mDesktopViewFontItalic = value; }
        }

        public string MobileViewFontName
        {
            get { return mMobileViewFontName; }
            set { mMobileViewFontName = value; }
        }

        public float MobileViewFontSize
        {
            get { return mMobileViewFontSize; }
            set { mMobileViewFontSize = value; }
        }

        public bool MobileViewFontBold
        {
            get { return mMobileViewFontBold; }
            set { mMobileViewFontBold = value; }
        }

        public bool MobileViewFontItalic
        {
            get { return mMobileViewFontItalic; }
            set { mMobileViewFontItalic = value; }
        }

        public int DaysAgoToArchive
        {
            get { return mDaysAgoToArchive; }
            set { mDaysAgoToArchive = value; }
        }

        public string ArchiveFileName
        {
            get { return mArchiveFileName; }
            set { mArchiveFileName = value; }
        }

        public bool ArchiveToFile
        {
            get { return mArchiveToFile; }
            set { mArchiveToFile = value; }
        }

        public bool MobileAutoBackup
        {
            get { return mMobileAutoBackup; }
            set { mMobileAutoBackup = value; }
        }

        public bool DesktopAutoBackup
        {
            get { return mDesktopAutoBackup; }
            set { mDesktopAutoBackup = value; }
        }

        /// <summary>
        /// Read-only. MarkFileIsNotNew clears it, and only Read can make it true again.
        /// </summary>
        public bool IsNewFile
        {
            get { return mIsNewFile; }
        }

        public void MarkFileIsNotNew()
        {
            mIsNewFile = false;
        }

        /// <summary>
        /// Read-only: it comes from the constructor's new Guid or from a FileIdentifier row parsed
        /// by Read.
        /// </summary>
        public Guid FileIdentifier
        {
            get { return mFileIdentifier; }
        }

        public DatabaseType DatabaseType
        {
            get { return mDatabaseType; }
        }

        /// <summary>
        /// Changes only the in-memory value; the change is saved on the next Write. It also changes
        /// what PeriodicallyCompactDatabase returns.
        /// </summary>
        public void ChangeDatabaseType(DatabaseType NewType)
        {
            mDatabaseType = NewType;
        }

        public int TransactionCount
        {
            get { return mTransactionCount; }
            set { mTransactionCount = value; }
        }

        public int LastCompactionTransactionCount
        {
            get { return mLastCompactionTransactionCount; }
            set { mLastCompactionTransactionCount = value; }
        }

        public DateTime LastCompactionTimestamp
        {
            get { return mLastCompactionTimestamp; }
            set { mLastCompactionTimestamp = value; }
        }
        
        public DateTime LastBackupTimestamp
        {
            get { return mLastBackupTimestamp; }
            set { mLastBackupTimestamp = value; }
        }

        public int DataMajorVersion
        {
            get { return mDataMajorVersion; }
            set { mDataMajorVersion = value; }
        }

        public int DataMinorVersion
        {
            get { return mDataMinorVersion; }
            set { mDataMinorVersion = value; }
        }

        /// <summary>
        /// The getter returns false for every type other than Standard, whatever is stored. The
        /// setter and Write use the raw field, so a stored true survives. Example: with a
        /// non-Standard type and the field set to true, the getter returns false, yet Write saves
        /// "True", and switching back to Standard makes the getter return true again.
        /// </summary>
        public bool PeriodicallyCompactDatabase
        {
            get { if (DatabaseType != DatabaseType.Standard) return false; return mPeriodicallyCompactDatabase; }
            set { mPeriodicallyCompactDatabase = value; }
        }

        public string BackupSource
        {
            get { return mBackupSource; }
            set { mBackupSource = value; }
        }

    }
}
