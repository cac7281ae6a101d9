/*
 * Runs a four-tab setup wizard (Welcome, Purpose, Select Options, Finish) when a data file is
 * opened for the first time. The database constructor loads the on-disk templates from the
 * database's workspace and fills the purpose tree with their distinct purposes. It then gives the
 * templates to AddFromTemplateCtr. Moving to the options tab reselects the templates for each
 * checked purpose. When the form closes, the selected templates are imported, unless the user
 * closed without Finish and answered No to the prompt.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using RenriLix;
using RenriLix.Data;
using System.ComponentModel;

namespace RenriLix
{
	/// <summary>
    /// Summary description for NewFileWizardDlg.
	/// </summary>
	public class NewFileWizardDlg : System.Windows.Forms.Form
	{
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private Label label1;
        private AddFromTemplateControl AddFromTemplateCtr;
        private TabPage tabPage4;
        private Button button1;
        private Label label3;
        private TreeView PurposeCtr;
        private Label label2;
        /// <summary>
        /// Set only by the Finish button, so that closing from there skips the confirmation prompt.
        /// </summary>
        private bool mFinished;
        private RenriLix.Data.PageDatabase Database;
        /// <summary>
        /// True only when the workspace returned at least one on-disk template.
        /// </summary>
        private bool mHasTemplates;
		
        /// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (components != null)
				    components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.PurposeCtr = new System.Windows.Forms.TreeView();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.AddFromTemplateCtr = new RenriLix.AddFromTemplateControl();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.button1 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 294);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(0, 0);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(240, 267);
            this.tabPage1.Text = "Welcome";
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.label1.Location = new System.Drawing.Point(7, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(226, 248);
            this.label1.Text = "This is the first time this file has been opened.  This wizard will allow you to" +
                " do some first time setup. ";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.PurposeCtr);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Location = new System.Drawing.Point(0, 0);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(232, 265);
            this.tabPage2.Text = "Purpose";
            // 
            // PurposeCtr
            // 
            this.PurposeCtr.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.PurposeCtr.CheckBoxes = true;
            this.PurposeCtr.Indent = 20;
            this.PurposeCtr.Location = new System.Drawing.Point(7, 50);
            this.PurposeCtr.Name = "PurposeCtr";
            this.PurposeCtr.ShowLines = false;
            this.PurposeCtr.ShowPlusMinus = false;
            this.PurposeCtr.ShowRootLines = false;
            this.PurposeCtr.Size = new System.Drawing.Size(218, 212);
            this.PurposeCtr.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.label2.Location = new System.Drawing.Point(4, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(221, 44);
            this.label2.Text = "Choose a one or more purposes for this database if applicable. ";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.AddFromTemplateCtr);
            this.tabPage3.Location = new System.Drawing.Point(0, 0);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(240, 267);
            this.tabPage3.Text = "Select Options";
            // 
            // AddFromTemplateCtr
            // 
            this.AddFromTemplateCtr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AddFromTemplateCtr.Location = new System.Drawing.Point(0, 0);
            this.AddFromTemplateCtr.Name = "AddFromTemplateCtr";
            this.AddFromTemplateCtr.Size = new System.Drawing.Size(240, 267);
            this.AddFromTemplateCtr.TabIndex = 1;
            // 
            // tabPage4
            // 
            this.tabPage4.AutoScroll = true;
            this.tabPage4.Controls.Add(this.button1);
            this.tabPage4.Controls.Add(this.label3);
            this.tabPage4.Location = new System.Drawing.Point(0, 0);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(240, 267);
            this.tabPage4.Text = "Finish";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(49, 102);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(134, 30);
            this.button1.TabIndex = 3;
            this.button1.Text = "Finish";
            this.button1.Click += new System.EventHandler(this.FinishButton_Click);
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.label3.Location = new System.Drawing.Point(7, 4);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(225, 95);
            this.label3.Text = "That\'s it!  Click on Finish to complete the setup and begin using the data.";
            // 
            // NewFileWizardDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.tabControl1);
            this.Name = "NewFileWizardDlg";
            this.Text = "Set up new file";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.NewFileWizardDlg_Closing);
            this.Load += new System.EventHandler(this.NewFileWizardDlg_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Turns off the tab-change handler while the constructor and Load change tabs in code, so
        /// no template reselection happens then.
        /// </summary>
        private bool DoEvents = true;
        
        public NewFileWizardDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
        
        public bool HasTemplates
        {
            get { return mHasTemplates; }
        }

        public NewFileWizardDlg(PageDatabase Database)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            DoEvents = false;
            this.Database = Database;
            Template[] OnDiskTemplates = Database.Workspace.GetOnDiskTemplates();
            
            // With no templates, all four tabs stay, the purpose tree stays empty and
            // AddFromTemplateCtr.Init is never called.
            if (OnDiskTemplates.Length > 0)
            {
                List<string> Purposes = new List<string>(10);

                // Skips empty purposes and removes duplicates. For example, purposes "A", "", "A",
                // "B" produce the nodes A and B.
                foreach (Template template in OnDiskTemplates)
                    if (template.Purpose != "" && !Purposes.Contains(template.Purpose))
                        Purposes.Add(template.Purpose);

                if (Purposes.Count == 0)
                {
                    // Removes the Purpose tab at index 1, leaving three tabs. The handler's Count
                    // == 4 test then stops any purpose-based reselection.
                    tabControl1.TabPages.RemoveAt(1);
                    tabPage2.Dispose();
                }
                else 
                    foreach (string Purpose in Purposes)
                        PurposeCtr.Nodes.Add(new TreeNode(Purpose));
                
                AddFromTemplateCtr.Init(Database, OnDiskTemplates, false);
                mHasTemplates = true;
            }
            DoEvents = true;
        }

        private void FinishButton_Click(object sender, EventArgs e)
        {
            mFinished = true;
            this.Close();
        }

        private void NewFileWizardDlg_Closing(object sender, CancelEventArgs e)
        {
            // Without Finish, the user is asked first. Answering No returns without importing. The
            // form still closes in either case, because e.Cancel is never set.
            if (!mFinished)
                if (MessageBox.Show("Do you want to add the selected data?", "Add data", MessageBoxButtons.YesNo, MessageBoxIcon.None, MessageBoxDefaultButton.Button1) == DialogResult.No)
                {
                    return;
                }
            
            Template[] Templates = AddFromTemplateCtr.GetSelectedTemplates();

            // An empty selection skips the import.
            if (Templates.Length > 0)
            {
                try
                {
                    // The wait cursor is reset in the finally block even if ImportData throws.
                    Cursor.Current = Cursors.WaitCursor;
                    Database.ImportData(Templates);
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 2 is the options tab only while the Purpose tab is present, which is what the
            // count of 4 checks. The selection is cleared first, so a template picked by hand on
            // that tab is dropped each time the user returns to it.
            if (DoEvents && tabControl1.SelectedIndex == 2 && tabControl1.TabPages.Count == 4)
            {
                AddFromTemplateCtr.ClearSelected();
                foreach (TreeNode node in PurposeCtr.Nodes)
                    if (node.Checked)
                        AddFromTemplateCtr.SelectTemplates(node.Text);
            }
        }

        private void NewFileWizardDlg_Load(object sender, EventArgs e)
        {

            // Starts the wizard on the Welcome tab without firing the reselection logic.
            DoEvents = false;
            tabControl1.SelectedIndex = 0;
            DoEvents = true;
        }
    }
}
