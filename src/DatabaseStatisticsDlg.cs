/*
 * Shows a read-only two-column grid of name/value statistics about an open page database. The
 * caller assigns Database before showing the form, and the form's Load handler calls
 * Database.GetStatistics to fill a dictionary. It then copies selected entries into a DataTable,
 * sizes the columns, and binds the table to the grid. If Database is null, the grid is left empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using RenriLix.Data;

namespace RenriLix
{
    public class DatabaseStatisticsDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Must be set before the form loads; Load reads it only once.
        /// </summary>
        public PageDatabase Database;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGrid StatsGrid;
        private System.ComponentModel.IContainer components;

        public DatabaseStatisticsDlg()
        {
            InitializeComponent();
        }

        private void DatabaseStatisticsDlg_Load(object sender, System.EventArgs e)
        {
            // Without a database nothing is bound, and the grid shows no rows.
            if (Database != null)
            {
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    Dictionary<string, object> stats = new Dictionary<string, object>(10);
                    // GetStatistics fills the dictionary. The indexer reads below throw
                    // KeyNotFoundException for any missing key except BackupFile, which is checked
                    // first.
                    Database.GetStatistics(stats);
                    System.Data.DataTable statsTable = new System.Data.DataTable("Stats");
                    statsTable.Columns.Add("Name", typeof(string));
                    statsTable.Columns.Add("Value", typeof(string));

                    DataGridTableStyle gridStyle = new DataGridTableStyle();
                    DataGridColumnStyle col = new DataGridTextBoxColumn();
                    col.MappingName = "Name";
                    col.Width = (int)(StatsGrid.ClientRectangle.Width * 0.4);
                    gridStyle.GridColumnStyles.Add(col);
                    col = new DataGridTextBoxColumn();
                    col.MappingName = "Value";
                    col.Width = StatsGrid.ClientRectangle.Width;
                    gridStyle.GridColumnStyles.Add(col);
                    // Must equal the DataTable name "Stats", or the grid ignores this style and
                    // its column widths.
                    gridStyle.MappingName = "Stats";
                    StatsGrid.TableStyles.Add(gridStyle);

                    statsTable.Rows.Add("File name", Path.GetFileName(Database.FileName));
                    statsTable.Rows.Add("File location", Path.GetDirectoryName(Path.GetFullPath(Database.FileName)));
                    statsTable.Rows.Add("Database Type", stats["DatabaseType"]);
                    statsTable.Rows.Add("Total pages", stats["PageCount"]);
                    statsTable.Rows.Add("Total fields", stats["FieldCount"]);
                    statsTable.Rows.Add("Total links", stats["LinkCount"]);
                    statsTable.Rows.Add("Total categories", stats["CategoryCount"]);
                    statsTable.Rows.Add("Total lists", stats["ListCount"]);
                    statsTable.Rows.Add("Transaction Count", stats["TransactionCount"]);
                    statsTable.Rows.Add("Last Compaction Date/Time", stats["LastCompactionTimestamp"]);
                    statsTable.Rows.Add("File size", stats["FileSize"]);
                    statsTable.Rows.Add("Last Backup Date/Time", stats["LastBackupTimestamp"]);
                    if (stats.ContainsKey("BackupFile"))
                    {
						statsTable.Rows.Add("BackupFile", stats["BackupFile"]);
                    }
                    statsTable.Rows.Add("Memory Load", stats["MemoryLoad"] + "%");
                    // The boxed value must be an int, or the cast throws; for example, 52428800 is
                    // divided by 1,000,000 and shows as "52.43M".
                    statsTable.Rows.Add("Available Memory", string.Format("{0:0.00}M", ((int)stats["AvailablePhysicalMemory"]) / 1000000.0f));
                    statsTable.AcceptChanges();
                    
                    //Compute the column width
                    float columnSize = this.StatsGrid.ClientRectangle.Width / 2;
                    using (Graphics g = this.CreateGraphics())
                    {
                        foreach (System.Data.DataRow row in statsTable.Rows)
                        {
                            float size = g.MeasureString((string)row[1], this.Font).Width + 30;
                            if (size > columnSize)
                            {
                                columnSize = size;
                            }
                        }
                    }
                    // col still refers to the Value column from the second assignment, so only
                    // that column is resized.
                    col.Width = (int)columnSize;

                    StatsGrid.DataSource = statsTable;
                }
                finally
                {
                    // Runs even when a missing key or failed cast throws, so the wait cursor is
                    // always cleared.
                    Cursor.Current = Cursors.Default;
                }
            }
        }
        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // components is disposed only when Dispose is called explicitly and has been assigned.
            if( disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.StatsGrid = new System.Windows.Forms.DataGrid();
            this.SuspendLayout();

            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(226, 22);
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((
                System.Windows.Forms.AnchorStyles.Top
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Text = "Database Statistics";

            this.StatsGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((
                System.Windows.Forms.AnchorStyles.Top
                | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.StatsGrid.BackgroundColor = System.Drawing.Color.FromArgb(128,128,128);
            this.StatsGrid.ColumnHeadersVisible = false;
            this.StatsGrid.Location = new System.Drawing.Point(0, 26);
            this.StatsGrid.Name = "StatsGrid";
            this.StatsGrid.RowHeadersVisible = false;
            this.StatsGrid.Size = new System.Drawing.Size(240, 265);
            this.StatsGrid.TabIndex = 2;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.StatsGrid);
            this.Controls.Add(this.label1);
            this.MinimizeBox = false;
            this.Name = "DatabaseStatisticsDlg";
            this.Text = "Database Statistics";
            this.Load += new System.EventHandler(DatabaseStatisticsDlg_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
