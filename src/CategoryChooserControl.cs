/*
 * Lets the user list, add, rename and delete the categories of a page database, and, when bound to
 * a page, tick which categories that page belongs to. One of the two public Init overloads fills
 * the tree with one node per category, keeping the Category in the node's Tag. The private Init
 * then shows the control and fits its layout. Edits stay in the tree nodes and in a list of
 * removed categories until Save writes them all to the database inside one Begin/End bracket. New
 * nodes carry no Tag until Save creates their category.
 */
namespace RenriLix
{
    //*******************************************************************************
    //
    // Category Chooser Control
    //
    //*******************************************************************************

    using System;
    using System.Windows.Forms;

    public class CategoryChooserControl : UserControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set by either Init overload and used by Save, so an Init call must come before Save.
        /// </summary>
        private RenriLix.Data.PageDatabase mDatabase;
        /// <summary>
        /// Stays null when the control is set up from a database alone, which makes Save skip the
        /// page-linking pass.
        /// </summary>
        private RenriLix.Data.Page mPage;

        public CategoryChooserControl()
        {
            InitializeComponent();
        }

        public void Init(RenriLix.Data.PageDatabase Database)
        {
            // No check boxes in this mode, since there is no page whose membership could be
            // ticked.
            CategoryViewCtr.CheckBoxes = false;
            this.mDatabase = Database;

            // Load the categories

            TreeNode CatNode;
            foreach (RenriLix.Data.Category NextCat in mDatabase.GetCategories())
            {
                CatNode = new TreeNode();
                CatNode.Text = NextCat.Name;
                CatNode.Tag = NextCat;
                this.CategoryViewCtr.Nodes.Add(CatNode);
            }

            Init();
        }

        /// <summary>
        /// Takes the database from the page itself, and starts every category the page already has
        /// as ticked.
        /// </summary>
        public void Init(RenriLix.Data.Page Page)
        {
            CategoryViewCtr.CheckBoxes = true;
            this.mDatabase = Page.Database;
            this.mPage = Page;

            // Load the categories, and put checkmarks beside selected ones

            TreeNode CatNode;
            foreach (RenriLix.Data.Category NextCat in mDatabase.GetCategories())
            {
                CatNode = new TreeNode();
                CatNode.Text = NextCat.Name;
                CatNode.Tag = NextCat;
                if (this.mPage.HasCategory(NextCat))
                {
                    CatNode.Checked = true;
                }
                this.CategoryViewCtr.Nodes.Add(CatNode);
            }

            Init();
        }

        private void NameCtr_TextChanged(object sender, System.EventArgs e)
        {
            // Renames the selected node as the user types; the category object is renamed only
            // when Save runs.
            if (this.CategoryViewCtr.SelectedNode != null)
            {
                this.CategoryViewCtr.SelectedNode.Text = NameCtr.Text;
            }
        }

        private void AddBt_Click(object sender, System.EventArgs e)
        {
            // The node gets no Tag, which is how Save recognises it as a category that still has
            // to be created.
            TreeNode NewNode = new TreeNode();
            NewNode.Text = "New Category";
            this.CategoryViewCtr.Nodes.Add(NewNode);
            this.CategoryViewCtr.SelectedNode = NewNode;
            this.NameCtr.Focus();
            this.NameCtr.SelectAll();
        }

        /// <summary>
        /// Categories removed from the tree; Save deletes them from the database after it has
        /// applied names and links.
        /// </summary>
        private System.Collections.Generic.List<RenriLix.Data.Category> mDeleted = new System.Collections.Generic.List<RenriLix.Data.Category>();

        private void CategoryViewCtr_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (this.CategoryViewCtr.SelectedNode == null)
            {
                this.NameCtr.Enabled = false;
            }
            else
            {
                this.NameCtr.Enabled = true;
                // Setting the text raises TextChanged, which writes the same text back to the
                // node, so nothing changes.
                this.NameCtr.Text = this.CategoryViewCtr.SelectedNode.Text;
            }
        }

        public void Save()
        {
            try
            {
                this.mDatabase.Begin();
                // Add new, and change existing

                int NumCats = 1;
                // First pass: trims each name, renames blank ones Category1, Category2 and so on
                // in tree order (NumCats counts only the blank ones), creates a category for each
                // untagged node and renames changed ones. It must run before the linking pass,
                // which needs every node's Tag to hold a Category.
                foreach (TreeNode NextNode in this.CategoryViewCtr.Nodes)
                {
                    NextNode.Text = NextNode.Text.Trim();
                    if (NextNode.Text == "")
                    {
                        NextNode.Text = "Category" + (NumCats++);
                    }
                    RenriLix.Data.Category Cat = NextNode.Tag as RenriLix.Data.Category;
                    if (Cat == null)
                    {
                        Cat = this.mDatabase.CreateNewCategory();
                        NextNode.Tag = Cat;
                    }
                    // Assigns only when the name differs, so unchanged categories are not written.
                    if (Cat.Name != NextNode.Text)
                    {
                        Cat.Name = NextNode.Text;
                    }
                }

                // Now add and remove this page from belonging to these categories
                if (this.mPage != null)
                {
                    foreach (TreeNode NextNode in this.CategoryViewCtr.Nodes)
                    {
                        RenriLix.Data.Category Cat = NextNode.Tag as RenriLix.Data.Category;
                        // Links or unlinks only where the tick differs from the page's current
                        // membership, so matching nodes cause no database call.
                        if (NextNode.Checked && !this.mPage.HasCategory(Cat))
                        {
                            this.mPage.LinkCategory(Cat);
                        }
                        else if (!NextNode.Checked && this.mPage.HasCategory(Cat))
                        {
                            this.mPage.UnlinkCategory(Cat);
                        }
                    }
                }

                // Deletion comes last; removed categories are no longer in the tree, so neither
                // pass above touches them.
                foreach (RenriLix.Data.Category NextCat in this.mDeleted)
                {
                    NextCat.Delete();
                }
            }
            finally
            {
                // End runs even when a step throws, closing the bracket opened by Begin.
                this.mDatabase.End();
            }
        }

        private void DeleteBt_Click(object sender, System.EventArgs e)
        {
            if (this.CategoryViewCtr.SelectedNode != null)
            {
                // Example: with three nodes, deleting index 2 leaves two, so Inx drops to 1 and
                // the new last node is selected; deleting the only node gives -1 and selects
                // nothing.
                int Inx = this.CategoryViewCtr.SelectedNode.Index;
                RenriLix.Data.Category Cat = this.CategoryViewCtr.SelectedNode.Tag as RenriLix.Data.Category;
                // Only saved categories are queued for deletion; an unsaved new node simply
                // disappears.
                if (Cat != null)
                {
                    this.mDeleted.Add(Cat);
                }
                this.CategoryViewCtr.Nodes.RemoveAt(Inx);
                if (Inx >= CategoryViewCtr.Nodes.Count)
                {
                    Inx--;
                }
                if (Inx >= 0)
                {
                    this.CategoryViewCtr.SelectedNode = this.CategoryViewCtr.Nodes[Inx];
                }
            }
        }

        private void Init()
        {
            this.Show();
            System.Drawing.Rectangle ClientRect = this.ClientRectangle;
            // If the Add button sticks out past the right edge, both buttons move to 5 pixels
            // inside it, and the tree and name box shrink to leave a 5-pixel gap. For example, a
            // client right edge of 250 gives a button left of 250-92-5 = 153 and a tree width of
            // 153-5-3 = 145.
            if (AddBt.Right > ClientRect.Right)
            {
                this.AddBt.Left = ClientRect.Right - this.AddBt.Width - 5;
                this.DeleteBt.Left = this.AddBt.Left;
                this.CategoryViewCtr.Width = this.AddBt.Left - 5 - this.CategoryViewCtr.Left;
                this.NameCtr.Width = CategoryViewCtr.Width;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.NameCtr = new System.Windows.Forms.TextBox();
            this.AddBt = new System.Windows.Forms.Button();
            this.CategoryViewCtr = new System.Windows.Forms.TreeView();
            this.DeleteBt = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // NameCtr
            // 
            this.NameCtr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.NameCtr.Enabled = false;
            this.NameCtr.Location = new System.Drawing.Point(3, 3);
            this.NameCtr.Name = "NameCtr";
            this.NameCtr.Size = new System.Drawing.Size(200, 25);
            this.NameCtr.TabIndex = 0;
            this.NameCtr.TextChanged += new System.EventHandler(this.NameCtr_TextChanged);
            // 
            // AddBt
            // 
            this.AddBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.AddBt.Location = new System.Drawing.Point(209, 62);
            this.AddBt.Name = "AddBt";
            this.AddBt.Size = new System.Drawing.Size(92, 23);
            this.AddBt.TabIndex = 1;
            this.AddBt.Text = "Add New";
            this.AddBt.Click += new System.EventHandler(this.AddBt_Click);
            // 
            // CategoryViewCtr
            // 
            this.CategoryViewCtr.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.CategoryViewCtr.Indent = 20;
            this.CategoryViewCtr.Location = new System.Drawing.Point(3, 32);
            this.CategoryViewCtr.Name = "CategoryViewCtr";
            this.CategoryViewCtr.ShowLines = false;
            this.CategoryViewCtr.ShowPlusMinus = false;
            this.CategoryViewCtr.ShowRootLines = false;
            this.CategoryViewCtr.Size = new System.Drawing.Size(200, 289);
            this.CategoryViewCtr.TabIndex = 2;
            this.CategoryViewCtr.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.CategoryViewCtr_AfterSelect);
            // 
            // DeleteBt
            // 
            this.DeleteBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DeleteBt.Location = new System.Drawing.Point(209, 113);
            this.DeleteBt.Name = "DeleteBt";
            this.DeleteBt.Size = new System.Drawing.Size(92, 23);
            this.DeleteBt.TabIndex = 1;
            this.DeleteBt.Text = "Delete";
            this.DeleteBt.Click += new System.EventHandler(this.DeleteBt_Click);
            // 
            // CategoryChooserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.CategoryViewCtr);
            this.Controls.Add(this.DeleteBt);
            this.Controls.Add(this.AddBt);
            this.Controls.Add(this.NameCtr);
            this.Name = "CategoryChooserControl";
            this.Size = new System.Drawing.Size(308, 324);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TextBox NameCtr;
        private System.Windows.Forms.Button AddBt;
        private System.Windows.Forms.TreeView CategoryViewCtr;
        private System.Windows.Forms.Button DeleteBt;

    }
}
