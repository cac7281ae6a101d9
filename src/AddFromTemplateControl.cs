/*
 * Lets the user tick templates to add, shown as a tree grouped by class, with a read-only text box
 * describing the selected node. Init loads templates from a file, a folder or an array. It builds
 * one gray, expanded top node per class and hangs each template and its dependents under it,
 * optionally leaving out templates whose page already exists in the database. Checking or
 * unchecking a node carries the new state down its subtree through the AfterCheck handler, and
 * GetSelectedTemplates collects the checked templates for the caller.
 */
using System;
using System.Windows.Forms;


namespace RenriLix
{
	public class AddFromTemplateControl : System.Windows.Forms.UserControl
	{
		public AddFromTemplateControl()
		{			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Switches the tree icons to 32 by 32 when either side of the primary screen exceeds
            // 500 pixels; a 240 by 320 screen keeps the designer size.
            if (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width > 500 ||
                System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height > 500)
            {
                TreeImages.ImageSize = new System.Drawing.Size(32, 32);
            }
		}

		/// <summary>
		/// Set by the array Init before any node is built, because AddNode queries it to hide
		/// templates whose pages already exist.
		/// </summary>
		RenriLix.Data.PageDatabase Database;

		#region WinForms Designer code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddFromTemplateControl));
			this.TemplatesCtr = new System.Windows.Forms.TreeView();
			this.TreeImages = new System.Windows.Forms.ImageList();
			this.DescriptionCtr = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// TemplatesCtr
			// 
			this.TemplatesCtr.CheckBoxes = true;
			this.TemplatesCtr.ImageIndex = 0;
			this.TemplatesCtr.ImageList = this.TreeImages;
			this.TemplatesCtr.Indent = 20;
			this.TemplatesCtr.Location = new System.Drawing.Point(0, 0);
			this.TemplatesCtr.Name = "TemplatesCtr";
			this.TemplatesCtr.SelectedImageIndex = 0;
			this.TemplatesCtr.Size = new System.Drawing.Size(253, 116);
			this.TemplatesCtr.TabIndex = 0;
			this.TemplatesCtr.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TemplatesCtr_AfterCheck);
			this.TemplatesCtr.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TemplatesCtr_AfterSelect);
			// 
			// TreeImages
			// 
			this.TreeImages.Images.Clear();
			this.TreeImages.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.TreeImages.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			// 
			// DescriptionCtr
			// 
			this.DescriptionCtr.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.DescriptionCtr.Location = new System.Drawing.Point(0, 116);
			this.DescriptionCtr.Multiline = true;
			this.DescriptionCtr.Name = "DescriptionCtr";
			this.DescriptionCtr.ReadOnly = true;
			this.DescriptionCtr.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.DescriptionCtr.Size = new System.Drawing.Size(253, 133);
			this.DescriptionCtr.TabIndex = 1;
			// 
			// AddFromTemplateControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
			this.Controls.Add(this.DescriptionCtr);
			this.Controls.Add(this.TemplatesCtr);
			this.Name = "AddFromTemplateControl";
			this.Size = new System.Drawing.Size(253, 249);
			this.Resize += new System.EventHandler(this.AddFromTemplateControl_Resize);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		private System.Windows.Forms.TreeView TemplatesCtr;
		private System.Windows.Forms.TextBox DescriptionCtr;
		private System.Windows.Forms.ImageList TreeImages;

		/// <summary>
		/// Splits the control between tree and description: side by side when wider than tall,
		/// stacked otherwise. For 240 by 320, the tree gets 240 by 160, and the description starts
		/// at 161 with the same size.
		/// </summary>
		private void AddFromTemplateControl_Resize(object sender, EventArgs e)
		{
			TemplatesCtr.Top = 0;
			TemplatesCtr.Left = 0;

			if (Width > Height)
			{
				TemplatesCtr.Width = Width / 2;
				TemplatesCtr.Height = Height;
				DescriptionCtr.Top = 0;
				DescriptionCtr.Left = TemplatesCtr.Right + 1;
			}
			else
			{
				TemplatesCtr.Width = Width;
				TemplatesCtr.Height = Height / 2;
				DescriptionCtr.Top = TemplatesCtr.Bottom + 1;
				DescriptionCtr.Left = 0;
			}

			DescriptionCtr.Width = TemplatesCtr.Width;
			DescriptionCtr.Height = TemplatesCtr.Height;
		}

		/// <summary>
		/// Builds the node for a template and its dependents and returns whether it holds anything
		/// that can be added. A plain template always counts; a group counts only if some dependent
		/// counted, and an empty group is dropped without being attached. Children are added to the
		/// new node before it is attached to the parent.
		/// </summary>
		private bool AddNode(TreeNode ParentNode, RenriLix.Data.Template t, 
			bool HideExisting)
		{
			// A DataId that is not a valid Guid throws and the exception is swallowed, so such a
			// template stays visible.
			if (HideExisting && t.DataId != null)
			{
				try
				{
					Guid gid = new Guid(t.DataId);
					if (Database.HasPage(gid))
					{
						return false;
					}
				}
				catch
				{
				}
			}

			bool HasAddingChildren = false;
			
			TreeNode n = new TreeNode();
			n.Checked = false;
			if (t.DependentTemplates != null)
			{
				foreach (RenriLix.Data.Template child in t.DependentTemplates)
				{
					if (AddNode(n, child, HideExisting))
					{
						HasAddingChildren = true;
					}
				}
			}

			if (!t.IsGroup)
			{
				HasAddingChildren = true;
				n.ImageIndex = 1;
				n.SelectedImageIndex = 1;
			}
			else
			{
				if (!HasAddingChildren)
				{
					//Don't add the group, because there's nothing inside...
					return false;
				}
				n.ImageIndex = 0;
				n.SelectedImageIndex = 0;
			}

			n.Text = t.Name;
			n.Tag = t;
			ParentNode.Nodes.Add(n);




			return HasAddingChildren;
		}

		public void Init(RenriLix.Data.PageDatabase Database, bool HideExisting)
		{
			Init(Database, Database.Workspace.GetOnDiskTemplates(), HideExisting);
		}

        /// <summary>
        /// A path naming a file reads that file; a folder reads each file in it separately, so one
        /// unreadable file doesn't stop the rest. Read errors are discarded, and a path that is
        /// neither a file nor a folder gives an empty tree.
        /// </summary>
        public void Init(RenriLix.Data.PageDatabase Database,
            string TemplatesLocation, bool HideExisting)
        {
            System.Collections.Generic.List<RenriLix.Data.Template> tmpls =
                new System.Collections.Generic.List<RenriLix.Data.Template>();

            if (System.IO.File.Exists(TemplatesLocation))
            {

                //It may be a file...
                try
                {
                    RenriLix.Data.Template.Read(TemplatesLocation, Database.Workspace, tmpls);
                }
                catch { }
            }
            else if (System.IO.Directory.Exists(TemplatesLocation))
            {

                //It may be a folder...
                string[] fileNames = System.IO.Directory.GetFiles(TemplatesLocation);
                foreach (string s in fileNames)
                {
                    try
                    {
                        RenriLix.Data.Template.Read(s, Database.Workspace, tmpls);
                    }
                    catch { }
                }
            }

            Init(Database, 
                tmpls.ToArray(), 
                HideExisting);
        }

		/// <summary>
		/// Replaces the whole tree. Class nodes are keyed by class name in a sorted list, so they
		/// appear in sorted order whatever the order of Templates; a class whose templates were all
		/// hidden gets no top node.
		/// </summary>
		public void Init(RenriLix.Data.PageDatabase Database, RenriLix.Data.Template[] Templates, 
			bool HideExisting)
		{
			TemplatesCtr.Nodes.Clear();
			
			System.Collections.Generic.SortedList<string, TreeNode> classes = 
				new System.Collections.Generic.SortedList<string,TreeNode>();
			
			TreeNode classnode;
			int idx;
				
			this.Database = Database;
			foreach (RenriLix.Data.Template t in Templates)
			{
				idx = classes.IndexOfKey(t.Class);
				if (idx < 0)
				{
					classnode = new TreeNode();
					classnode.Text = t.Class;
					classnode.ImageIndex = 0;
					classnode.SelectedImageIndex = 0;
					classes.Add(t.Class, classnode);
				}
				else
				{
					classnode = classes.Values[idx];
				}
				

				AddNode(classnode, t, HideExisting);				
			}

			foreach (TreeNode n in classes.Values)
			{
				if (n.Nodes.Count > 0)
				{
					TemplatesCtr.Nodes.Add(n);
					n.ForeColor = System.Drawing.Color.Gray;
					n.Expand();
				}
			}
		}

        /// <summary>
        /// Walks depth first, so parents come before their children in the result; class nodes
        /// carry no Tag and are never returned, even when checked.
        /// </summary>
        void GetSelectedTemplatesInNode(TreeNode n,
            System.Collections.Generic.List<RenriLix.Data.Template> Selected)
        {
            if (n.Tag != null && n.Checked)
            {
                Selected.Add(n.Tag as RenriLix.Data.Template);
            }

            foreach (TreeNode child in n.Nodes)
            {
                GetSelectedTemplatesInNode(child, Selected);
            }
        }

        public RenriLix.Data.Template[] GetSelectedTemplates()
        {
            System.Collections.Generic.List<RenriLix.Data.Template> selected =
                new System.Collections.Generic.List<RenriLix.Data.Template>();

            foreach (TreeNode n in TemplatesCtr.Nodes)
            {
                GetSelectedTemplatesInNode(n, selected);
            }
            return selected.ToArray();
        }

		/// <summary>
		/// Unchecks only top-level nodes; the AfterCheck handler carries each change down that
		/// node's subtree.
		/// </summary>
		public void ClearSelected()
		{
			foreach (TreeNode n in TemplatesCtr.Nodes)
			{				
				n.Checked = false;
			}
		}
		
		/// <summary>
		/// Checks every node, at any depth, whose template has the given purpose; each check also
		/// raises AfterCheck, which ticks that node's subtree.
		/// </summary>
		void SelectTemplates(TreeNodeCollection ParentCollection, string Purpose)
		{
			foreach (TreeNode n in ParentCollection)
			{
				RenriLix.Data.Template t = n.Tag as RenriLix.Data.Template;
				if (t != null && t.Purpose == Purpose)
				{
					n.Checked = true;
				}
				SelectTemplates(n.Nodes, Purpose);
			}
		}

		public void SelectTemplates(string Purpose)
		{
			SelectTemplates(TemplatesCtr.Nodes, Purpose);
		}

		/// <summary>
		/// Shows the node text, then the template's description, creator and remarks, each only
		/// when non-empty; a class node has no template and shows just its name.
		/// </summary>
		private void TemplatesCtr_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			this.DescriptionCtr.Text = "";
			if (TemplatesCtr.SelectedNode != null)
			{
				RenriLix.Data.Template t = TemplatesCtr.SelectedNode.Tag as RenriLix.Data.Template;
				
				System.Text.StringBuilder sb = new System.Text.StringBuilder(128);
				sb.Append(TemplatesCtr.SelectedNode.Text);
				sb.Append("\r\n");
				if (t != null)
				{								
					if (!String.IsNullOrEmpty(t.Description))
					{
						sb.Append(t.Description);
						sb.Append("\r\n");
					}
					
					if (!String.IsNullOrEmpty(t.Creator))
					{
						sb.Append("Created by: " + t.Creator + "\r\n");
					}				
					
					if (!String.IsNullOrEmpty(t.Remarks))
					{
						sb.Append("Remarks:\r\n" + t.Remarks + "\r\n");
					}
				}
				this.DescriptionCtr.Text = sb.ToString();
			}			
		}
		
		/// <summary>
		/// Cleared while code writes Checked values so the AfterCheck handler leaves those writes
		/// alone, and set again when the writing finishes.
		/// </summary>
		bool mDoEvents = true;


		void SetLineageChecked(TreeNode Node, bool Checked)
		{
			mDoEvents = false;
			while (Node != null)
			{
				Node.Checked = Checked;
				Node = Node.Parent;
			}
			mDoEvents = true;
		}

		void SetTreeChecked(TreeNode Node, bool Checked)
		{
			mDoEvents = false;			
			Node.Checked = Checked;

			foreach (TreeNode child in Node.Nodes)
			{
				SetTreeChecked(child, Checked);
			}
			mDoEvents = true;
		}
		
		/// <summary>
		/// On a user check or uncheck, applies the node's new state to the node and all its
		/// descendants.
		/// </summary>
		private void TemplatesCtr_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (mDoEvents)
			{
				if (e.Node.Checked)
				{
					SetTreeChecked(e.Node, e.Node.Checked);
				}
				else
				{
					SetTreeChecked(e.Node, e.Node.Checked);
				}
			}
		}
	}
}
