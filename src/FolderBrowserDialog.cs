/*
 * Lets the user pick, create and rename folders in a tree rooted at the top of the file system,
 * "\". On Load the root and its first level of sub-folders are read. Each expansion then reads one
 * level further, using the paths kept in node Tags, so the tree stays one level ahead of what is
 * shown. SelectedPath is read on Load to choose the starting node and is rewritten from the
 * selected node when the form closes. Renames are typed into a text box laid over the top of the
 * tree and are committed when that box loses focus or the form closes; a failed rename keeps the
 * form open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace RenriLix
{
	public class FolderBrowserDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label DescriptionLabel;
		private System.Windows.Forms.TreeView FolderTree;
		private System.Windows.Forms.TextBox FolderNameCtr;
		private System.Windows.Forms.MenuItem NewFolderMenu;
		private System.Windows.Forms.MenuItem EditFolderMenu;
		/// <summary>
		/// Holds the single folder icon that every node uses; the constructor enlarges it on large
		/// screens.
		/// </summary>
		private System.Windows.Forms.ImageList imageList1;

        public bool ShowNewFolderButton = true;
        /// <summary>
        /// Copied into DescriptionLabel when the form loads, replacing the designer text.
        /// </summary>
        public string Description = "Pick a folder";
        /// <summary>
        /// Works as both input and output: on Load it names the folder to preselect, with "\" or
        /// "/" as separators, and on closing it receives the selected node's path, with a doubled
        /// leading backslash reduced to one.
        /// </summary>
        public string SelectedPath = "\\";

		
		public FolderBrowserDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // On a screen wider or taller than 500 pixels, icons grow from the ImageList default
            // of 16 by 16 to 32 by 32; either dimension alone is enough, so a 480 by 640 screen
            // qualifies.
            if (Screen.PrimaryScreen.Bounds.Width > 500 || Screen.PrimaryScreen.Bounds.Height > 500)
            {
                imageList1.ImageSize = new Size(32, 32);
            }

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderBrowserDialog));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.NewFolderMenu = new System.Windows.Forms.MenuItem();
			this.EditFolderMenu = new System.Windows.Forms.MenuItem();
			this.DescriptionLabel = new System.Windows.Forms.Label();
			this.FolderTree = new System.Windows.Forms.TreeView();
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.FolderNameCtr = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			//
			// mainMenu1
			//
			this.mainMenu1.MenuItems.Add(this.NewFolderMenu);
			this.mainMenu1.MenuItems.Add(this.EditFolderMenu);
			//
			// NewFolderMenu
			//
			this.NewFolderMenu.Text = "New Folder";
			this.NewFolderMenu.Click += new System.EventHandler(this.NewFolderMenu_Click);
			//
			// EditFolderMenu
			//
			this.EditFolderMenu.Text = "Edit Folder";
			this.EditFolderMenu.Click += new System.EventHandler(this.EditFolderMenu_Click);
			//
			// DescriptionLabel
			//
			this.DescriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.DescriptionLabel.Location = new System.Drawing.Point(3, 0);
			this.DescriptionLabel.Name = "DescriptionLabel";
			this.DescriptionLabel.Size = new System.Drawing.Size(234, 24);
			this.DescriptionLabel.Text = "Pick a Folder";
			//
			// FolderTree
			//
			this.FolderTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.FolderTree.ImageIndex = 0;
			this.FolderTree.ImageList = this.imageList1;
			this.FolderTree.Indent = 20;
			this.FolderTree.Location = new System.Drawing.Point(0, 27);
			this.FolderTree.Name = "FolderTree";
			this.FolderTree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.FolderTree_BeforeExpand);
			this.FolderTree.PathSeparator = "\\";
			this.FolderTree.SelectedImageIndex = 0;
			this.FolderTree.Size = new System.Drawing.Size(240, 241);
			this.FolderTree.TabIndex = 1;
			//
			// imageList1
			//
			this.imageList1.Images.Clear();
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			//
			// FolderNameCtr
			//
			this.FolderNameCtr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.FolderNameCtr.Location = new System.Drawing.Point(0, 27);
			this.FolderNameCtr.Name = "FolderNameCtr";
			this.FolderNameCtr.Size = new System.Drawing.Size(240, 25);
			this.FolderNameCtr.TabIndex = 2;
			this.FolderNameCtr.Visible = false;
			this.FolderNameCtr.LostFocus += new System.EventHandler(this.FolderNameCtr_LostFocus);
			//
			// BrowseFolderDialog
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.FolderNameCtr);
			this.Controls.Add(this.FolderTree);
			this.Controls.Add(this.DescriptionLabel);
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.Name = "FolderBrowserDialog";
			this.Text = "BrowseFolderDialog";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.BrowseFolderDialog_Closing);
			this.Load += new System.EventHandler(this.BrowseFolderDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Builds a file-system path from the selected node's FullPath, which joins node texts with
        /// the tree's "\" separator; with nothing selected it falls back to the root "\".
        /// </summary>
        private string GetCurrentPath()
        {
            if (FolderTree.SelectedNode != null)
            {
                // Change the "\\Root" to be just "\"
                string s = FolderTree.SelectedNode.FullPath;

                // Handle case where the root isn't "\"
                if (s.StartsWith("\\\\"))
                {
                    // Two leading backslashes become one, so a FullPath of \\Windows is returned
                    // as \Windows; any other path is returned unchanged.
                    s = s.Substring(1);
                }
                return s;
            }
            else
            {
                // default
                return "\\";
            }

        }

        /// <summary>
        /// Creates an empty folder under the selected one, named New Folder or, if that is taken,
        /// New Folder2, New Folder3 and so on. It then adds the folder to the tree, selects it and
        /// opens the rename box on it. Nothing happens when no node is selected.
        /// </summary>
        private void NewFolderMenu_Click(object sender, EventArgs e)
        {
			if (FolderTree.SelectedNode != null)
			{
				// Create the new folder under the current node
                string s = "{0}\\New Folder{1}";
                // Numbering starts at 2 because the first candidate has no number; with New Folder
                // and New Folder2 both present, the loop settles on New Folder3.
                int i = 2;
                string Folder = string.Format(s, GetCurrentPath(), "");
                while (Directory.Exists(Folder))
                {
                    Folder = string.Format(s, GetCurrentPath(), i++);
                }
                Directory.CreateDirectory(Folder);

                // add the new folder to the tree
                TreeNode n = new TreeNode(Path.GetFileName(Folder));
			    // The node gets no Tag, so later expansions of its parent do not try to read its
			    // sub-folders; a newly made folder has none.
			    FolderTree.SelectedNode.Nodes.Add(n);
                FolderTree.SelectedNode = n;

                // let user edit the folder name
                // we can't wait until we are back in this app because
				// The edit control won't show and they would have to
				// double-click on the item
                EditCurrentFolder();
            }
        }

        /// <summary>
        /// Starts an in-place rename: copies the node text into the hidden text box, shows the box
        /// and moves the tree to start one pixel below it. DoEvents lets the box appear before it
        /// takes focus, and SelectAll means typing replaces the whole old name.
        /// </summary>
        private void EditCurrentFolder()
        {
			if (FolderTree.SelectedNode != null)
			{
                FolderNameCtr.Text = FolderTree.SelectedNode.Text;
                FolderNameCtr.Visible = true;
                FolderTree.Top = FolderNameCtr.Bottom + 1;
                System.Windows.Forms.Application.DoEvents();
                FolderNameCtr.Focus();
                FolderNameCtr.SelectAll();
            }
        }

        // Renames the current folder
        private bool FinishEditName()
        {
            // Acts only while the rename box is showing; otherwise it returns true, so the closing
            // handler carries on.
            if (FolderTree.SelectedNode != null && FolderNameCtr.Visible == true)
            {
                string OldFolder = GetCurrentPath();
                // The new path keeps the old parent and swaps in the typed name, so \My
                // Documents\New Folder renamed to Notes gives \My Documents\Notes.
                string NewFolder = string.Format("{0}\\{1}", System.IO.Path.GetDirectoryName(OldFolder), FolderNameCtr.Text);
                try
                {
                    // An unchanged name skips the move, so leaving the box without typing is not
                    // treated as an error.
                    if (FolderNameCtr.Text != FolderTree.SelectedNode.Text)
                        System.IO.Directory.Move(OldFolder, NewFolder);
                }
                catch (Exception ex)
                {
                    // On failure the box stays visible with its text and regains focus, and the
                    // false result makes the closing handler cancel, so the user can correct the
                    // name.
                    MessageBox.Show(ex.Message, "Could not rename folder");
                    System.Windows.Forms.Application.DoEvents();
                    FolderNameCtr.Focus();
					return false;
                }

                // we have to fixup the Tree node's name 
                FolderTree.SelectedNode.Text = FolderNameCtr.Text;
                FolderNameCtr.Text = "";
                FolderNameCtr.Visible = false;
                // Both controls start at the same designer position, so moving the tree back to
                // the box's Top restores the layout from before EditCurrentFolder.
                FolderTree.Top = FolderNameCtr.Top;
            }
			return true;
        }

        private void FolderNameCtr_LostFocus(object sender, EventArgs e)
        {
            // The result is dropped here; a failed rename has already left the box open and
            // focused.
            FinishEditName();
        }

        private void EditFolderMenu_Click(object sender, EventArgs e)
        {
            EditCurrentFolder();
        }

        /// <summary>
        /// The tree is built from the root before the starting node is chosen, because SelectPath
        /// begins at the first root node. The wait cursor is restored in finally even if reading a
        /// folder throws.
        /// </summary>
        private void BrowseFolderDialog_Load(object sender, EventArgs e)
        {
            DescriptionLabel.Text = Description;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                TreeNode node = AddDirectory("\\", FolderTree.Nodes);
                // Expanding the root raises BeforeExpand, which reads the sub-folders of each
                // first-level folder.
                node.Expand();
                SelectPath(SelectedPath);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Walks down from the root one path segment at a time, matching child text exactly, and
        /// selects the deepest node reached. A path of length 0 or 1 selects the root. For
        /// \Windows\Fonts the segments are Windows and Fonts; if Fonts is missing, Windows is
        /// selected. A trailing separator gives an empty last segment that matches nothing, so the
        /// node before it is selected.
        /// </summary>
        private void SelectPath(string Path)
        {
            // pick a node in the to select
            TreeNode node = FolderTree.Nodes[0];
            if (Path.Length > 1)
            {
                if (Path[0] == '\\' || Path[0] == '/')
                {
                    Path = Path.Substring(1);
                }
                string[] Paths = Path.Substring(0).Split('\\', '/');
                for (int i = 0; i < Paths.Length; i++)
                {
                    // Expanding the Node makes it load all its child nodes
                    node.Expand();

                    // Now search for the next node in the tree
                    TreeNode FoundNode = null;
                    foreach (TreeNode child in node.Nodes)
                    {
                        if (child.Text == Paths[i])
                        {
                            FoundNode = child;
                            break;
                        }
                    }
                    // if we didn't find the one we want then we are done
                    if (FoundNode == null)
                    {
                        break;
                    }
                    // We found this node.  Descend into the tree.
                    node = FoundNode;
                }
            }

            FolderTree.SelectedNode = node;
        }

        /// <summary>
        /// Adds the folder with its sub-folders; theirs are read when their parent expands, so
        /// only what is shown is read.
        /// </summary>
        private TreeNode AddDirectory(string Dir, TreeNodeCollection ParentCollection)
        {
            TreeNode NewChild = new TreeNode(System.IO.Path.GetFileName(Dir));
            ParentCollection.Add(NewChild);
            AddSubFolders(Dir, NewChild);
            return NewChild;
        }

        /// <summary>
        /// Each sub-folder keeps its path in Tag until its own sub-folders are read.
        /// </summary>
        private void AddSubFolders(string Dir, TreeNode Node)
        {
            foreach (string child in System.IO.Directory.GetDirectories(Dir))
            {
                TreeNode SubFolder = new TreeNode(System.IO.Path.GetFileName(child));
                // Dir loses its trailing backslashes before the join, so the root "\" and the
                // folder \Windows give single separators: \Windows and \Windows\Fonts.
                SubFolder.Tag = string.Format("{0}\\{1}", Dir.TrimEnd('\\'), SubFolder.Text);
                Node.Nodes.Add(SubFolder);
            }
        }

        /// <summary>
        /// Before a node opens, reads the sub-folders of each child whose Tag still holds a path,
        /// then clears that Tag so the read is not repeated. This keeps the tree one level ahead,
        /// so each visible child already shows whether it can expand.
        /// </summary>
        private void FolderTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            foreach (TreeNode node in e.Node.Nodes)
            {
                if (node.Tag != null)
                {
                    try
                    {
                        // A folder the process may not list is left without children, and its Tag
                        // is still cleared below, so the denied read is not retried.
                        AddSubFolders((string)node.Tag, node);
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    node.Tag = null;
                }
            }
        }

        // Translate the selection from the tree into a path
        private void BrowseFolderDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With no node selected, SelectedPath and DialogResult are left as they were.
            if (FolderTree.SelectedNode != null)
            {
                // A pending rename is committed first; if it fails, the close is cancelled and the
                // rename box stays up.
                if (!FinishEditName())
                {
                    e.Cancel = true;
                    return;
                }

                // FullPath gets the same reduction of two leading backslashes to one that
                // GetCurrentPath applies.
                SelectedPath = FolderTree.SelectedNode.FullPath;
                if (SelectedPath.StartsWith("\\\\"))
                {
                    SelectedPath = SelectedPath.Substring(1);
                }
                // Closing from the title bar accepts the folder, as the ok button does on the device.
                DialogResult = DialogResult.OK;
            }

        }


	}
}
