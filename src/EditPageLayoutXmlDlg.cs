/*
 * Lets the user edit a page's layout XML as plain text on a Windows CE device, check it through
 * RenriLix.Data.Page against the page database, preview it, and hand the result back through
 * TheXml. The caller sets TheXml before the form loads, and Load copies it into the text box. Only
 * Done writes the edited text back into mTheXml, clears the database page cache and closes with
 * OK. Revert and the closing prompt both compare against mTheXml, so it holds the starting text
 * until then. Layout tracks the form size and the soft input panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Xml;
using RenriLix.Data;


namespace RenriLix
{
    /// <summary>
    /// Dialog for editing the layout XML of a page.
    /// </summary>
    public class EditPageLayoutXmlDlg : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
        private System.Windows.Forms.MenuItem EditMenu;
        private System.Windows.Forms.Label ExplanationLabel;
        private System.Windows.Forms.MenuItem AddElementMenu;
        private System.Windows.Forms.MenuItem TestXMLMenu;
        private System.Windows.Forms.MenuItem RevertMenu;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem PreviewMenu;
        private System.Windows.Forms.TextBox LayoutCtr;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem DoneEditingMenu;
        private System.Windows.Forms.MenuItem CancelMenu;
        private System.Windows.Forms.MenuItem ViewMenu;
        private System.Windows.Forms.MenuItem WordWrapMenu;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem LargestTextSizeMenu;
        private System.Windows.Forms.MenuItem LargeTextSizeMenu;
        private System.Windows.Forms.MenuItem NormalTextSizeMenu;
        private System.Windows.Forms.MenuItem SmallTextSizeMenu;
        private System.Windows.Forms.MenuItem SmallestTextSizeMenu;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem CopyMenu;
        private System.Windows.Forms.MenuItem CutMenu;
        private System.Windows.Forms.MenuItem PasteMenu;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem SelectAllMenu;
        
        
        /// <summary>
        /// Starting XML supplied by the caller. It stays unchanged while editing so that Revert and
        /// the closing check have something to compare against, and Done is the only place that
        /// replaces it.
        /// </summary>
        private string mTheXml;

        /// <summary>
        /// Set only by the constructor that takes a database. The test, parse, preview, element
        /// dialog and cache clear all use it.
        /// </summary>
        private RenriLix.Data.PageDatabase Database;

        private System.ComponentModel.IContainer components;

        public EditPageLayoutXmlDlg()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// The database is stored before InitializeComponent runs, so it is already in place when
        /// any event handler fires.
        /// </summary>
        public EditPageLayoutXmlDlg(RenriLix.Data.PageDatabase Database) 
        {
            //
            // Required for Windows Form Designer support
            //
            this.Database = Database;
            InitializeComponent();
        }
        /// <summary>
        /// Must be set before the form loads, because Load copies it into the text box. After an OK
        /// result it holds the accepted text.
        /// </summary>
        public string TheXml
        {
            get { return mTheXml; }
            set { mTheXml = value; }
        }
        /// <summary>
        /// Fits the tab control to the usable area. When the input panel is enabled, VisibleDesktop
        /// gives the screen area not covered by the panel. For example, with a visible desktop
        /// height of 188 and the tab control at Top 0, the tabs get height 188 instead of the
        /// form's full height. The size guard skips layout while the form has no size yet.
        /// </summary>
        private void DoSizing()
        {
            
            if (Width > 0 && Height > 0)
            {
                int AvailableHeight = Height;
                int AvailableWidth = Width;

               
                if (inputPanel.Enabled)
                {
                    Rectangle r = inputPanel.VisibleDesktop;
                    AvailableHeight = r.Height;
                    AvailableWidth = inputPanel.VisibleDesktop.Width;
                }


                tabControl1.Width = AvailableWidth;

                
                // Subtracting Top places the tab control's bottom edge at the available height.
                tabControl1.Height = AvailableHeight - tabControl1.Top;
            }
        }
        /// <summary>
        /// Runs when the soft keyboard is shown or hidden, so the text box is not hidden behind it.
        /// </summary>
        private void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
        {
            
            DoSizing();
        }

        private void EditPageLayoutXmlDlg_Resize(object sender, System.EventArgs e)
        {
            
            DoSizing();
        }

        /// <summary>
        /// Parses the text box into an XmlDocument. Any exception is shown to the user and turns
        /// into a null result. Preview only calls this after TestXmlLayout has passed.
        /// </summary>
        private XmlDocument GetXmlLayout()
        {
            try
            {
                
                return RenriLix.Data.Page.GetXmlLayout(Database, LayoutCtr.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "The XML has an error");
                return null;
              
            }
        }

        /// <summary>
        /// Returns true when Page.TestXmlLayout throws nothing. Otherwise it shows the exception
        /// message and returns false. Test, Done and Preview all rely on this single check.
        /// </summary>
        private bool TestXmlLayout()
        {
            try
            {
                RenriLix.Data.Page.TestXmlLayout(Database, LayoutCtr.Text);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "The XML has an error");
                return false;

            }
        }

        private void TestXml_Click(object sender, System.EventArgs e)
        {
            if (TestXmlLayout())
            {
                MessageBox.Show("The XML has no errors", "No errors",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// mTheXml still holds the starting text here, because only Done changes it.
        /// </summary>
        private void Revert_Click(object sender, System.EventArgs e)
        {
            if (MessageBox.Show("This will restore the layout XML to what it was when you first started.  Are you sure?", "Revert to original layout?", 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                LayoutCtr.Text = mTheXml;
                LayoutCtr.Focus();
            }

        }

        private void Done_Click(object sender, System.EventArgs e)
        {
            // Empty text is accepted without testing, so Done can clear a page's layout.
            if ((LayoutCtr.Text == "" || TestXmlLayout()))
            {
                mTheXml = LayoutCtr.Text;
                // The page cache is cleared only for accepted edits. Cancel leaves it untouched.
                Database.ClearPageCache();
                // Because mTheXml now equals the text box, the Closing handler finds no difference
                // and does not prompt.
                DialogResult = DialogResult.OK;

                Close();
            }

        }

        private void Cancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Every close path, including Cancel Editing, reaches this handler. Unsaved differences
        /// trigger a prompt, and choosing Cancel there sets e.Cancel, which keeps the form open.
        /// </summary>
        private void EditPageLayoutXmlDlg_FormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (mTheXml != LayoutCtr.Text)
            {
                if (MessageBox.Show("About to close this form.  Changes will be lost.  If you want to save changes, click on the Edit Menu and then Done.", "About to lose changes", 
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
               {
                    
                e.Cancel = true;
                }

            }

        }

        /// <summary>
        /// Validates first, then parses again in GetXmlLayout. The preview shows the page
        /// read-only, as a modal dialog, using the same database.
        /// </summary>
        private void PreviewBt_Click(object sender, System.EventArgs e)
        {
            //First, make sure the XML is valid
            if (TestXmlLayout())
            {
                DisplayOnePageDlg dlgDisplayOnePage = new DisplayOnePageDlg();

                dlgDisplayOnePage.Source = GetXmlLayout();

                dlgDisplayOnePage.AllowEditing = false;

                dlgDisplayOnePage.Database = Database;

                dlgDisplayOnePage.ShowDialog();
            }
        }

        /// <summary>
        /// Fills the editor from the value the caller supplied.
        /// </summary>
        private void EditPageLayoutXmlDlg_Load(object sender, System.EventArgs e)
        {
            LayoutCtr.Text = mTheXml; 
        }

        /// <summary>
        /// With wrapping on, only a vertical scroll bar is needed. With it off, long lines need a
        /// horizontal one too.
        /// </summary>
        private void WordWrapMenu_Click(object sender, System.EventArgs e)
        {
            WordWrapMenu.Checked = !WordWrapMenu.Checked;

            if (WordWrapMenu.Checked)
            {
                LayoutCtr.ScrollBars = ScrollBars.Vertical;
                LayoutCtr.WordWrap = true;
            }
            else
            {
                LayoutCtr.ScrollBars = ScrollBars.Both;
                LayoutCtr.WordWrap = false;

            }
        }

        /// <summary>
        /// Each of the five size handlers sets bold Tahoma at its own size (Largest 11, Large 10,
        /// Normal 9, Small 8, Smallest 7) and checks only its own item. Clicking the item that is
        /// already checked does nothing.
        /// </summary>
        private void LargestTextSizeMenu_Click(object sender, System.EventArgs e)
        {
            if (!LargestTextSizeMenu.Checked)
            {
                Font oldFont = LayoutCtr.Font;

                LayoutCtr.Font = new Font("Tahoma", 11, FontStyle.Bold);

                // The replaced font is disposed because the text box no longer uses it, unless it
                // is the same object as the form's Font, which is still in use.
                if (oldFont != this.Font)
                    oldFont.Dispose();

                LargestTextSizeMenu.Checked = true;

                LargeTextSizeMenu.Checked = false;
                NormalTextSizeMenu.Checked = false;
                SmallTextSizeMenu.Checked = false;
                SmallestTextSizeMenu.Checked = false;
            }
        }

        /// <summary>
        /// Same pattern at 10 points.
        /// </summary>
        private void LargeTextSizeMenu_Click(object sender, System.EventArgs e)
        {
            if (!LargeTextSizeMenu.Checked)
            {
                Font oldFont = LayoutCtr.Font;

                LayoutCtr.Font = new Font("Tahoma", 10, FontStyle.Bold);

                if (oldFont != this.Font)
                    oldFont.Dispose();

                LargestTextSizeMenu.Checked = false;

                LargeTextSizeMenu.Checked = true;
                NormalTextSizeMenu.Checked = false;
                SmallTextSizeMenu.Checked = false;
                SmallestTextSizeMenu.Checked = false;
            }
        }

        /// <summary>
        /// Same pattern at 9 points, the size the designer starts with.
        /// </summary>
        private void NormalTextSizeMenu_Click(object sender, System.EventArgs e)
        {
            if (!NormalTextSizeMenu.Checked)
            {
                Font oldFont = LayoutCtr.Font;

                LayoutCtr.Font = new Font("Tahoma", 9, FontStyle.Bold);

                if (oldFont != this.Font)
                    oldFont.Dispose();

                LargestTextSizeMenu.Checked = false;
                LargeTextSizeMenu.Checked = false;

                NormalTextSizeMenu.Checked = true;

                SmallTextSizeMenu.Checked = false;
                SmallestTextSizeMenu.Checked = false;
            }
        }

        /// <summary>
        /// Same pattern at 8 points.
        /// </summary>
        private void SmallTextSizeMenu_Click(object sender, System.EventArgs e)
        {
            if (!SmallTextSizeMenu.Checked)
            {
                Font oldFont = LayoutCtr.Font;

                LayoutCtr.Font = new Font("Tahoma", 8, FontStyle.Bold);

                if (oldFont != this.Font)
                    oldFont.Dispose();

                LargestTextSizeMenu.Checked = false;
                LargeTextSizeMenu.Checked = false;
                NormalTextSizeMenu.Checked = false;

                SmallTextSizeMenu.Checked = true;

                SmallestTextSizeMenu.Checked = false;
            }
        }

        /// <summary>
        /// Same pattern at 7 points.
        /// </summary>
        private void SmallestTextSizeMenu_Click(object sender, System.EventArgs e)
        {
            if (!SmallestTextSizeMenu.Checked)
            {
                Font oldFont = LayoutCtr.Font;

                LayoutCtr.Font = new Font("Tahoma", 7, FontStyle.Bold);

                if (oldFont != this.Font)
                    oldFont.Dispose();

                LargestTextSizeMenu.Checked = false;
                LargeTextSizeMenu.Checked = false;
                NormalTextSizeMenu.Checked = false;
                SmallTextSizeMenu.Checked = false;

                SmallestTextSizeMenu.Checked = true;
            }
        }

        /// <summary>
        /// Copy, Cut and Paste pass the text box's window handle to WinUtil.
        /// </summary>
        private void CopyMenu_Click(object sender, System.EventArgs e)
        {
            WinUtil.Copy(LayoutCtr.Handle);
        }

        private void CutMenu_Click(object sender, System.EventArgs e)
        {
            WinUtil.Cut(LayoutCtr.Handle);
        }

        private void PasteMenu_Click(object sender, System.EventArgs e)
        {
            WinUtil.Paste(LayoutCtr.Handle);
        }

        private void SelectAllMenu_Click(object sender, System.EventArgs e)
        {
            LayoutCtr.SelectAll();
        }

        /// <summary>
        /// Finds the tag around the caret by scanning back to the nearest '&lt;' or '&gt;' and
        /// forward to the next '&gt;' or '&lt;'. The text between them goes to
        /// EditPageXmlElementDlg, and the result replaces that span. Example with "&lt;a&gt;&lt;b
        /// x='1'/&gt;" and the caret at 5: the back scan stops at '&lt;' (3), the forward scan at
        /// '&gt;' (12), positions 3 to 11 are selected, "b x='1'/" is edited, and the result is
        /// inserted after a '&lt;' while the original '&gt;' stays.
        /// </summary>
        private void AddField_Click(object sender, System.EventArgs e)
        {
            bool bAddingTag = false;

            int InitialPos = LayoutCtr.SelectionStart;
            int SavePos = InitialPos;

            // With no selection, the scan starts one character left of the caret, so a caret just
            // after '>' counts as outside a tag. With a selection, the scan starts at the
            // selection start.
            if (LayoutCtr.SelectionLength == 0)
                InitialPos--;

            string workingString = LayoutCtr.Text;
            
            //Backup to a < or >.
            while (InitialPos >= 0 && (workingString[InitialPos] != '<' && workingString[InitialPos] != '>'))
            {
                InitialPos--;
            }


            // Empty text, no '<' before the caret, or a '>' found first all mean the caret is
            // outside a tag, so a new element is inserted at the caret.
            if (workingString.Length == 0 || InitialPos < 0 || workingString[InitialPos] == '>')
            {
                // Outside a tag, the element dialog starts empty and the result is inserted at the
                // caret as a complete tag.
                workingString = "";
                LayoutCtr.SelectionLength = 0;
                bAddingTag = true;
            }
            else
            {
                int EndPos = InitialPos;

                // Steps past the '<' itself unless it is the last character.
                if (workingString.Length > (InitialPos + 1))
                    EndPos++;

                while (EndPos < workingString.Length && (workingString[EndPos] != '>' && workingString[EndPos] != '<'))
                {
                    EndPos++;
                }

                // Reaching another '<' before any '>' means the current tag has no closing
                // bracket, so the replacement gets its own '>'.
                if (EndPos < workingString.Length && workingString[EndPos] == '<')
                    bAddingTag = true;




                LayoutCtr.SelectionStart = InitialPos;
                SavePos = InitialPos;

                // The selection stops before the terminator, so a closing '>' or the next tag's
                // '<' survives the replacement.
                LayoutCtr.SelectionLength = EndPos - InitialPos;

                // Takes only the characters strictly between the opening '<' and the terminator.
                workingString = workingString.Substring(InitialPos + 1, EndPos - InitialPos - 1);
            }

            EditPageXmlElementDlg dlg = 
               new EditPageXmlElementDlg(workingString, Database);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string XmlToInsert;

                if (bAddingTag)
                    XmlToInsert = string.Format("<{0}>", dlg.Xml);
                else
                    XmlToInsert = string.Format("<{0}", dlg.Xml);

                // Replaces the selection, or inserts at the caret when the length is 0. The new
                // text is then reselected from SavePos, which is either the tag's '<' or the
                // original caret.
                LayoutCtr.SelectedText = XmlToInsert;
                LayoutCtr.SelectionStart = SavePos;
                LayoutCtr.SelectionLength = XmlToInsert.Length;
                LayoutCtr.Focus();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Container components are released only on an explicit Dispose, not from a finalizer.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditPageLayoutXmlDlg));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.EditMenu = new System.Windows.Forms.MenuItem();
            this.AddElementMenu = new System.Windows.Forms.MenuItem();
            this.TestXMLMenu = new System.Windows.Forms.MenuItem();
            this.RevertMenu = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.PreviewMenu = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.DoneEditingMenu = new System.Windows.Forms.MenuItem();
            this.CancelMenu = new System.Windows.Forms.MenuItem();
            this.ViewMenu = new System.Windows.Forms.MenuItem();
            this.WordWrapMenu = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.LargestTextSizeMenu = new System.Windows.Forms.MenuItem();
            this.LargeTextSizeMenu = new System.Windows.Forms.MenuItem();
            this.NormalTextSizeMenu = new System.Windows.Forms.MenuItem();
            this.SmallTextSizeMenu = new System.Windows.Forms.MenuItem();
            this.SmallestTextSizeMenu = new System.Windows.Forms.MenuItem();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.ExplanationLabel = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.LayoutCtr = new System.Windows.Forms.TextBox();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.CopyMenu = new System.Windows.Forms.MenuItem();
            this.CutMenu = new System.Windows.Forms.MenuItem();
            this.PasteMenu = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.SelectAllMenu = new System.Windows.Forms.MenuItem();
            this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.EditMenu);
            this.mainMenu1.MenuItems.Add(this.ViewMenu);
            // 
            // EditMenu
            // 
            this.EditMenu.MenuItems.Add(this.AddElementMenu);
            this.EditMenu.MenuItems.Add(this.TestXMLMenu);
            this.EditMenu.MenuItems.Add(this.RevertMenu);
            this.EditMenu.MenuItems.Add(this.menuItem4);
            this.EditMenu.MenuItems.Add(this.PreviewMenu);
            this.EditMenu.MenuItems.Add(this.menuItem1);
            this.EditMenu.MenuItems.Add(this.DoneEditingMenu);
            this.EditMenu.MenuItems.Add(this.CancelMenu);
            this.EditMenu.Text = "Edit";
            // 
            // AddElementMenu
            // 
            this.AddElementMenu.Text = "Add / Edit Element";
            this.AddElementMenu.Click += new System.EventHandler(this.AddField_Click);
            // 
            // TestXMLMenu
            // 
            this.TestXMLMenu.Text = "Test XML";
            this.TestXMLMenu.Click += new System.EventHandler(this.TestXml_Click);
            // 
            // RevertMenu
            // 
            this.RevertMenu.Text = "Revert to Original XML";
            this.RevertMenu.Click += new System.EventHandler(this.Revert_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "-";
            // 
            // PreviewMenu
            // 
            this.PreviewMenu.Text = "Preview";
            this.PreviewMenu.Click += new System.EventHandler(this.PreviewBt_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "-";
            // 
            // DoneEditingMenu
            // 
            this.DoneEditingMenu.Text = "Done Editing";
            this.DoneEditingMenu.Click += new System.EventHandler(this.Done_Click);
            // 
            // CancelMenu
            // 
            this.CancelMenu.Text = "Cancel Editing";
            this.CancelMenu.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // ViewMenu
            // 
            this.ViewMenu.MenuItems.Add(this.WordWrapMenu);
            this.ViewMenu.MenuItems.Add(this.menuItem5);
            this.ViewMenu.MenuItems.Add(this.menuItem6);
            this.ViewMenu.Text = "View";
            // 
            // WordWrapMenu
            // 
            this.WordWrapMenu.Checked = true;
            this.WordWrapMenu.Text = "Word Wrap";
            this.WordWrapMenu.Click += new System.EventHandler(this.WordWrapMenu_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "-";
            // 
            // menuItem6
            // 
            this.menuItem6.MenuItems.Add(this.LargestTextSizeMenu);
            this.menuItem6.MenuItems.Add(this.LargeTextSizeMenu);
            this.menuItem6.MenuItems.Add(this.NormalTextSizeMenu);
            this.menuItem6.MenuItems.Add(this.SmallTextSizeMenu);
            this.menuItem6.MenuItems.Add(this.SmallestTextSizeMenu);
            this.menuItem6.Text = "Text Size";
            // 
            // LargestTextSizeMenu
            // 
            this.LargestTextSizeMenu.Text = "Largest";
            this.LargestTextSizeMenu.Click += new System.EventHandler(this.LargestTextSizeMenu_Click);
            // 
            // LargeTextSizeMenu
            // 
            this.LargeTextSizeMenu.Text = "Large";
            this.LargeTextSizeMenu.Click += new System.EventHandler(this.LargeTextSizeMenu_Click);
            // 
            // NormalTextSizeMenu
            // 
            this.NormalTextSizeMenu.Checked = true;
            this.NormalTextSizeMenu.Text = "Normal";
            this.NormalTextSizeMenu.Click += new System.EventHandler(this.NormalTextSizeMenu_Click);
            // 
            // SmallTextSizeMenu
            // 
            this.SmallTextSizeMenu.Text = "Small";
            this.SmallTextSizeMenu.Click += new System.EventHandler(this.SmallTextSizeMenu_Click);
            // 
            // SmallestTextSizeMenu
            // 
            this.SmallestTextSizeMenu.Text = "Smallest";
            this.SmallestTextSizeMenu.Click += new System.EventHandler(this.SmallestTextSizeMenu_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.None;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 265);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.ExplanationLabel);
            this.tabPage1.Location = new System.Drawing.Point(0, 0);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(240, 238);
            this.tabPage1.Text = "Start";
            // 
            // ExplanationLabel
            // 
            this.ExplanationLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ExplanationLabel.Location = new System.Drawing.Point(0, 0);
            this.ExplanationLabel.Name = "ExplanationLabel";
            this.ExplanationLabel.Size = new System.Drawing.Size(240, 238);
            this.ExplanationLabel.Text = resources.GetString("ExplanationLabel.Text");
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.LayoutCtr);
            this.tabPage2.Location = new System.Drawing.Point(0, 0);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(232, 236);
            this.tabPage2.Text = "Edit Page XML";
            // 
            // LayoutCtr
            // 
            this.LayoutCtr.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.LayoutCtr.ContextMenu = this.contextMenu1;
            this.LayoutCtr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LayoutCtr.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.LayoutCtr.Location = new System.Drawing.Point(0, 0);
            this.LayoutCtr.Multiline = true;
            this.LayoutCtr.Name = "LayoutCtr";
            this.LayoutCtr.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.LayoutCtr.Size = new System.Drawing.Size(232, 236);
            this.LayoutCtr.TabIndex = 0;
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.CopyMenu);
            this.contextMenu1.MenuItems.Add(this.CutMenu);
            this.contextMenu1.MenuItems.Add(this.PasteMenu);
            this.contextMenu1.MenuItems.Add(this.menuItem8);
            this.contextMenu1.MenuItems.Add(this.SelectAllMenu);
            // 
            // CopyMenu
            // 
            this.CopyMenu.Text = "Copy";
            this.CopyMenu.Click += new System.EventHandler(this.CopyMenu_Click);
            // 
            // CutMenu
            // 
            this.CutMenu.Text = "Cut";
            this.CutMenu.Click += new System.EventHandler(this.CutMenu_Click);
            // 
            // PasteMenu
            // 
            this.PasteMenu.Text = "Paste";
            this.PasteMenu.Click += new System.EventHandler(this.PasteMenu_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Text = "-";
            // 
            // SelectAllMenu
            // 
            this.SelectAllMenu.Text = "Select All";
            this.SelectAllMenu.Click += new System.EventHandler(this.SelectAllMenu_Click);
            // 
            // inputPanel
            // 
            this.inputPanel.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
            // 
            // EditPageLayoutXmlDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.tabControl1);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "EditPageLayoutXmlDlg";
            this.Resize += new System.EventHandler(this.EditPageLayoutXmlDlg_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.EditPageLayoutXmlDlg_FormClosing);
            this.Load += new System.EventHandler(this.EditPageLayoutXmlDlg_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
