/*
 * Handles the context-menu actions for the page element the user last targeted (mTargetElement),
 * and builds image previews for binary fields. The search shortcuts rewrite the element's value
 * and mark it changed. The binary actions first resolve the element's tag into a
 * DisplayElementTagInfo and do nothing unless it and its Field exist, then load, save, edit or
 * clear the stored file through SetPageElementBinary, GetPageElementBinary and
 * ClearPageElementBinary. Editing and previews both write the stored data to a uniquely named file
 * in the workspace temp directory and delete it afterwards. Previews are scaled to the primary
 * screen's working area through the imaging factory.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using RenriLix.Data;
using RenriLix.Properties;
using OpenNETCF.Drawing.Imaging;
using OpenNETCF.Runtime.InteropServices.ComTypes;

namespace RenriLix
{
	public partial class DataViewerControl : UserControl
	{
		#region Display Navigation and History
		/// <summary>
		/// Record of a visited page. ToString and GetHashCode both use only Title, so two items
		/// with the same title hash alike whatever their Layout or Page.
		/// </summary>
		public class HistoryItem
		{
			public readonly string Title;
			public readonly string Layout;
			public readonly Page Page;
			public HistoryItem(string Title, string Layout, Page Page)
			{
				this.Title = Title;
				this.Layout = Layout;
				this.Page = Page;
			}
			public override string ToString()
			{
				return Title;
			}
			public override int GetHashCode()
			{
				return Title.GetHashCode();
			}
		}
		#endregion

		#region Page Generation Functions

		#region Menu Actions
    private void LessThanOrEqualMenu_Click(object sender, EventArgs e)
		{
			// The current text passes through StripOfSearchExtras before "<=" is prefixed, so a
			// value returned there as 10 is stored as <=10. Marking the element changed is what
			// lets the edit be picked up.
			Display.SetPageElementValue(mTargetElement, "<=" + StripOfSearchExtras(Display.GetPageElementValue(mTargetElement)));
			Display.MarkElementChanged(mTargetElement, true);
		}
    #endregion

		private void SearchForTodayMenu_Click(object sender, EventArgs e)
		{
			// Replaces whatever was typed with the literal marker "{today}" instead of combining
			// it with the existing value.
			Display.SetPageElementValue(mTargetElement, "{today}");
			Display.MarkElementChanged(mTargetElement, true);
		}

		private void SearchForNowMenu_Click(object sender, EventArgs e)
		{
			Display.SetPageElementValue(mTargetElement, "{now}");
			Display.MarkElementChanged(mTargetElement, true);
		}

		private void LoadDocumentOrFileMenu_Click(object sender, EventArgs e)
		{
			if (mTargetElement != null)
			{
				DisplayElementTagInfo Info = (DisplayElementTagInfo)Display.GetPageElementTag(mTargetElement);
				if (Info != null && Info.Field != null)
				{
					// get the filename
					OpenFileDialog Dlg = new OpenFileDialog();
					Dlg.Filter = "Image Files|*.bmp;*.jpg;*.gif;*.png|Word Documents|*.doc|Excel Files|*.xls|All Files|*.*";
					Dlg.FilterIndex = 0;
					if (Dlg.ShowDialog() == DialogResult.OK)
					{
						SetPageElementBinary(Dlg.FileName, mTargetElement);
					}
				}
			}
		}

		private void LoadPictureMenu_Click(object sender, EventArgs e)
		{
			if (mTargetElement != null)
			{
				DisplayElementTagInfo Info = (DisplayElementTagInfo)Display.GetPageElementTag(mTargetElement);
				if (Info != null && Info.Field != null)
				{
					// Picture load only
					MessageBox.Show("This will load a reduced size image in the database in order to save space.  If you want to load the full size image, then use \"Load Document or File\" instead.", "Load thumbnail");
					OpenFileDialog Dlg = new OpenFileDialog();
					Dlg.Filter = "Image Files|*.bmp;*.jpg|All Files|*.*";
					Dlg.FilterIndex = 1;
					if (Dlg.ShowDialog() == DialogResult.OK)
					{
						// The check is taken before storing because the file is stored either way,
						// and the result only decides whether the user is told afterwards.
						bool ImageFile = IsImageFilename(Dlg.FileName);
						SetPageElementBinary(Dlg.FileName, mTargetElement);
						if (!ImageFile)
						{
							MessageBox.Show("You picked a file that was not an image.  It was stored in the database normally.");
						}
					}
				}
			}
		}

		private void SaveToFileMenu_Click(object sender, EventArgs e)
		{
			if (mTargetElement != null)
			{
				DisplayElementTagInfo Info = (DisplayElementTagInfo)Display.GetPageElementTag(mTargetElement);
				if (Info != null && Info.Field != null && Info.Field.FieldType == PageFieldType.Binary)
				{
					// get the filename
					SaveFileDialog Dlg = new SaveFileDialog();
					// The filter comes from the extension of the stored value, which serves as the
					// stored filename; "report.doc" gives ".DOC Files|*.DOC".
					Dlg.Filter = string.Format("{0} Files|*{0}", Path.GetExtension(Info.Field.Value).ToUpper());
					Dlg.FileName = Info.Field.Value;
					if (Dlg.ShowDialog() == DialogResult.OK)
					{
						GetPageElementBinary(mTargetElement, Dlg.FileName);
					}
				}
			}
		}

		private void EditDocumentMenu_Click(object sender, EventArgs e)
		{
			if (mTargetElement != null)
			{
				DisplayElementTagInfo Info = (DisplayElementTagInfo)Display.GetPageElementTag(mTargetElement);
				if (Info != null && Info.Field != null)
				{
					// save it to the temp directory
					string DestFilename = Path.Combine(mDatabase.Workspace.TempDir, Info.Field.Value);
					// NameStr keeps a {0} slot, so when "photo.jpg" already exists the loop tries
					// "photo [2].jpg", then "photo [3].jpg", until a free name is found.
					string NameStr = Path.Combine(Path.GetDirectoryName(DestFilename), Path.GetFileNameWithoutExtension(DestFilename)
						+ " [{0}]"
						+ Path.GetExtension(DestFilename));
					int NameCount = 2;
					while (File.Exists(DestFilename))
					{
						DestFilename = string.Format(NameStr, NameCount++);
					}
					GetPageElementBinary(mTargetElement, DestFilename);

					// let them view/edit it
					EditConfirmationDlg Dlg = new EditConfirmationDlg(DestFilename, !Info.Page.IsReadOnly && AllowPageEditing && !mDatabase.IsReadOnly);
					if (Dlg.ShowDialog() == DialogResult.OK)
					{
						// Repeats the store until it succeeds or the user answers No. No returns
						// at once, skipping the deletion below.
						while (true)
						{
							// update/save it
							try
							{
								SetPageElementBinary(DestFilename, mTargetElement);
							}
							catch (Exception Err)
							{
								if (MessageBox.Show(string.Format("Error updating the file \"{0}\":  {1}\r\n Is the file closed in the application?  Click Yes to try again.", Info.Field.Value, Err.Message), "Error.  Try again?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
								{
									return;
								}
								continue;
							}
							break;
						}
					}

					// delete it
					try
					{
						// Deletion errors are ignored, for example when another application still
						// holds the file open.
						File.Delete(DestFilename);
					}
					catch
					{
					}
				}
			}
		}

		private void ClearDataMenu_Click(object sender, EventArgs e)
		{
			if (mTargetElement != null)
			{
				DisplayElementTagInfo Info = (DisplayElementTagInfo)Display.GetPageElementTag(mTargetElement);
				if (Info != null && Info.Field != null)
				{
					// Button2 makes Cancel the default, so pressing Enter does not clear the data.
					if (MessageBox.Show("Warning, you are about to clear the data for this image or document from the database.  Are you sure?", "Clear Data?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
					{
						ClearPageElementBinary(mTargetElement);
					}
				}
			}
		}
    #endregion

		#region Supporting Functions

		/// <summary>
		/// Object kept as a display element's tag, linking it to its Page, Field and XML element.
		/// The copy constructor copies these three references, not the objects they point to.
		/// </summary>
		class DisplayElementTagInfo
		{
			public Page Page;
			public Field Field;
			public XmlElement XmlElement;

			public DisplayElementTagInfo()
			{ 
			}

			public DisplayElementTagInfo(DisplayElementTagInfo CopyFrom)
			{
				Page = CopyFrom.Page;
				Field = CopyFrom.Field;
				XmlElement = CopyFrom.XmlElement;
			}
		}

		/// <summary>
		/// Returns true only when the image had to be scaled down. On any exception Img becomes the
		/// Resources.HasData icon and the result is false.
		/// </summary>
		private bool GetThumbnailImageFromFile(string Filename, out Image Img)
		{
			Img = null;

			OpenNETCF.Drawing.Imaging.IBitmapImage Bitmap;

			try
			{
				ImagingFactory Factory = new ImagingFactoryClass();
				using (StreamOnFile Stream = new StreamOnFile(Filename))
				{
					// IImageinterface
					IImage ImageInterface;
					Factory.CreateImageFromStream(Stream, out ImageInterface);

					// make it fit at least one dimension on the screen
					ImageInfo Info;
					ImageInterface.GetImageInfo(out Info);

					int ScreenWidth = Screen.PrimaryScreen.WorkingArea.Width;
					int ScreenHeight = Screen.PrimaryScreen.WorkingArea.Height;

					int ImageWidth = (int)Info.Width;
					int ImageHeight = (int)Info.Height;

					bool ReducedSize;

					// With a 240x320 working area, a 640x480 image becomes 240x180 and a 480x640
					// image becomes 240x320. Only one side is fitted, so a square 400x400 takes
					// the height branch and becomes 320x320, which is still wider than the screen.
					if (ImageWidth <= ScreenWidth && ImageHeight <= ScreenHeight)
					{
						// no scaling needed
						ReducedSize = false;
					}
					else
					{
						// scaled down, keep ratio
						ReducedSize = true;

						if (ImageWidth > ImageHeight)
						{
							// its is a horizontal image, so make it the screen width and place holder height
							ImageWidth = ScreenWidth;

							float ratio = (float)Info.Height / (float)Info.Width;

							ImageHeight = (int)(ratio * ImageWidth);
						}
						else
						{
							// its is a vertical image, so make it the screen height and place holder width
							ImageHeight = ScreenHeight;

							float ratio = (float)Info.Width / (float)Info.Height;

							ImageWidth = (int)(ratio * ImageHeight);
						}
					}

					// IBitmapImage
					Factory.CreateBitmapFromImage(ImageInterface, (uint)ImageWidth, (uint)ImageHeight, Info.PixelFormat, InterpolationHint.InterpolationHintDefault, out Bitmap);

					// Converts the imaging bitmap interface into a managed Image that can be
					// drawn.
					Img = ImageUtils.IBitmapImageToBitmap(Bitmap);

					return ReducedSize;
				}
			}
			catch
			{
				Img = Resources.HasData;
				return false;
			}
		}


		/// <summary>
		/// Returns a scaled picture when previews are wanted and the stored name is an image name,
		/// otherwise the HasData icon. A failed decode also falls back to that icon inside
		/// GetThumbnailImageFromFile.
		/// </summary>
		Image GetFieldImageHasData(Field f, bool PreviewIfPossible)
		{
			if (PreviewIfPossible && IsImageFilename(f.Value))
			{
				// Attempt to show a real picture of it.
				// save it to the temp directory
				string TempFilename = Path.Combine(mDatabase.Workspace.TempDir, f.Value);
				string NameStr = Path.Combine(Path.GetDirectoryName(TempFilename), Path.GetFileNameWithoutExtension(TempFilename)
					+ " [{0}]"
					+ Path.GetExtension(TempFilename));
				int NameCount = 2;
				while (File.Exists(TempFilename))
				{
					TempFilename = string.Format(NameStr, NameCount++);
				}
				// The stored data is written to disk because GetThumbnailImageFromFile reads only
				// from a file.
				f.GetAssociatedLob().SaveToFile(TempFilename);

				// try to statically scale the image - PocketPC
				Image ReducedSizeImage;
				GetThumbnailImageFromFile(TempFilename, out ReducedSizeImage);

				// delete it
				File.Delete(TempFilename);

				return ReducedSizeImage;
			}
			else
			{
				return Resources.HasData;
			}
		}

		#endregion

		#region CE Only Functions
		private void MakePhoneCall(Page p)
		{
			// Shows the dialog modally for the given page, and its result is ignored.
			MakePhoneCallDlg Dlg = new MakePhoneCallDlg(p);
			Dlg.ShowDialog();
		}

		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Viewer Notification

		/// <summary>
		/// Passed through ViewerNoficiationDelegate. Allow is by reference so a handler can permit
		/// or refuse an action; DisplayOnePageDlg sets it true for CheckNavigate.
		/// </summary>
		public enum ViewerAction
		{
			None,
			WantOpenNewViewer,
			UpdatedPages,
			CheckNavigate,
			Navigated,
			WantClose,
		}
		public delegate void ViewerNoficiationDelegate(DataViewerControl Sender, ViewerAction Action, object Data, ref bool Allow);

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TemplateNameCtr = new System.Windows.Forms.TextBox();
			this.SaveBt = new System.Windows.Forms.Button();
			this.BrowserPanel = new System.Windows.Forms.Panel();
			this.CategoryLink = new System.Windows.Forms.LinkLabel();
			this.PageTypeLink = new System.Windows.Forms.LinkLabel();
			this.Display = new RenriLix.WikiPageDisplayControl();
			this.CategoriesMenu = new System.Windows.Forms.ContextMenu();
			this.CategoriesChooserMenu = new System.Windows.Forms.MenuItem();
			this.CategoriesSeparator = new System.Windows.Forms.MenuItem();
			this.SearchFieldMenu = new System.Windows.Forms.ContextMenu();
			this.ContainsAnyOfTheseWordsMenu = new System.Windows.Forms.MenuItem();
			this.ContainsThisExactTextMenu = new System.Windows.Forms.MenuItem();
			this.EqualsThisExactTextMenu = new System.Windows.Forms.MenuItem();
			this.DoesNotEqualThisExactTextMenu = new System.Windows.Forms.MenuItem();
			this.BeginsWithThisTextMenu = new System.Windows.Forms.MenuItem();
			this.EndsWithThisTextMenu = new System.Windows.Forms.MenuItem();
			this.CompareSearchFieldMenu = new System.Windows.Forms.ContextMenu();
			this.GreaterThanMenu = new System.Windows.Forms.MenuItem();
			this.GreaterThanOrEqualMenu = new System.Windows.Forms.MenuItem();
			this.EqualToMenu = new System.Windows.Forms.MenuItem();
			this.NotEqualToMenu = new System.Windows.Forms.MenuItem();
			this.LessThanMenu = new System.Windows.Forms.MenuItem();
			this.LessThanOrEqualMenu = new System.Windows.Forms.MenuItem();
			this.ContainsValueMenu = new System.Windows.Forms.MenuItem();
			this.DateSearchForStuffDividerMenu = new System.Windows.Forms.MenuItem();
			this.SearchForTodayMenu = new System.Windows.Forms.MenuItem();
			this.SearchForNowMenu = new System.Windows.Forms.MenuItem();
			this.BinaryMenu = new System.Windows.Forms.ContextMenu();
			this.LoadDocumentOrFileMenu = new System.Windows.Forms.MenuItem();
			this.SaveToFileMenu = new System.Windows.Forms.MenuItem();
			this.EditDocumentMenu = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.ClearDataMenu = new System.Windows.Forms.MenuItem();
			this.GeneralUseMenu = new System.Windows.Forms.ContextMenu();
			this.BrowserPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// TemplateNameCtr
			// 
			this.TemplateNameCtr.Location = new System.Drawing.Point(0, 0);
			this.TemplateNameCtr.Name = "TemplateNameCtr";
			this.TemplateNameCtr.Size = new System.Drawing.Size(100, 25);
			this.TemplateNameCtr.TabIndex = 0;
			// 
			// SaveBt
			// 
			this.SaveBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.SaveBt.Location = new System.Drawing.Point(653, 570);
			this.SaveBt.Name = "SaveBt";
			this.SaveBt.Size = new System.Drawing.Size(109, 32);
			this.SaveBt.TabIndex = 1;
			this.SaveBt.Text = "Save";
			// 
			// BrowserPanel
			// 
			this.BrowserPanel.Controls.Add(this.CategoryLink);
			this.BrowserPanel.Controls.Add(this.PageTypeLink);
			this.BrowserPanel.Controls.Add(this.Display);
			this.BrowserPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.BrowserPanel.Location = new System.Drawing.Point(0, 0);
			this.BrowserPanel.Name = "BrowserPanel";
			this.BrowserPanel.Size = new System.Drawing.Size(431, 352);
			// 
			// CategoryLink
			// 
			this.CategoryLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.CategoryLink.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Underline);
			this.CategoryLink.Location = new System.Drawing.Point(125, 335);
			this.CategoryLink.Name = "CategoryLink";
			this.CategoryLink.Size = new System.Drawing.Size(303, 17);
			this.CategoryLink.TabIndex = 5;
			this.CategoryLink.Text = "Categories";
			this.CategoryLink.Visible = false;
			this.CategoryLink.Click += new System.EventHandler(this.CategoryLink_Click);
			// 
			// PageTypeLink
			// 
			this.PageTypeLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.PageTypeLink.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Underline);
			this.PageTypeLink.Location = new System.Drawing.Point(2, 335);
			this.PageTypeLink.Name = "PageTypeLink";
			this.PageTypeLink.Size = new System.Drawing.Size(117, 17);
			this.PageTypeLink.TabIndex = 5;
			this.PageTypeLink.Text = "Page Type";
			this.PageTypeLink.Visible = false;
			this.PageTypeLink.Click += new System.EventHandler(this.PageTypeLink_Click);
			// 
			// Display
			// 
			this.Display.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.Display.BackColor = System.Drawing.Color.White;
			this.Display.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Display.Location = new System.Drawing.Point(0, 0);
			this.Display.Name = "Display";
			this.Display.Size = new System.Drawing.Size(431, 334);
			this.Display.TabIndex = 4;
			this.Display.ElementClicked += new RenriLix.WikiPageDisplayControl.ElementClickedDelegate(this.Display_ElementClicked);
			this.Display.ElementLeave += new RenriLix.WikiPageDisplayControl.ElementLeaveDelegate(this.Display_ElementLeave);
			this.Display.ElementChanged += new RenriLix.WikiPageDisplayControl.ElementChangedDelegate(this.Display_ElementChanged);
			this.Display.ElementEnter += new RenriLix.WikiPageDisplayControl.ElementEnterDelegate(this.Display_ElementEnter);
			// 
			// CategoriesMenu
			// 
			this.CategoriesMenu.MenuItems.Add(this.CategoriesChooserMenu);
			this.CategoriesMenu.MenuItems.Add(this.CategoriesSeparator);
			// 
			// CategoriesChooserMenu
			// 
			this.CategoriesChooserMenu.Text = "Choose Categories";
			this.CategoriesChooserMenu.Click += new System.EventHandler(this.CategoriesChooserMenu_Click);
			// 
			// CategoriesSeparator
			// 
			this.CategoriesSeparator.Text = "-";
			// 
			// SearchFieldMenu
			// 
			this.SearchFieldMenu.MenuItems.Add(this.ContainsAnyOfTheseWordsMenu);
			this.SearchFieldMenu.MenuItems.Add(this.ContainsThisExactTextMenu);
			this.SearchFieldMenu.MenuItems.Add(this.EqualsThisExactTextMenu);
			this.SearchFieldMenu.MenuItems.Add(this.DoesNotEqualThisExactTextMenu);
			this.SearchFieldMenu.MenuItems.Add(this.BeginsWithThisTextMenu);
			this.SearchFieldMenu.MenuItems.Add(this.EndsWithThisTextMenu);
			// 
			// ContainsAnyOfTheseWordsMenu
			// 
			this.ContainsAnyOfTheseWordsMenu.Text = "Contains Any of These Words";
			this.ContainsAnyOfTheseWordsMenu.Click += new System.EventHandler(this.ContainsAnyOfTheseWordsMenu_Click);
			// 
			// ContainsThisExactTextMenu
			// 
			this.ContainsThisExactTextMenu.Text = "Contains This Exact Text";
			this.ContainsThisExactTextMenu.Click += new System.EventHandler(this.ContainsThisExactTextMenu_Click);
			// 
			// EqualsThisExactTextMenu
			// 
			this.EqualsThisExactTextMenu.Text = "Equals This Exact Text";
			this.EqualsThisExactTextMenu.Click += new System.EventHandler(this.EqualsThisExactTextMenu_Click);
			// 
			// DoesNotEqualThisExactTextMenu
			// 
			this.DoesNotEqualThisExactTextMenu.Text = "Does Not Equal This Text";
			this.DoesNotEqualThisExactTextMenu.Click += new System.EventHandler(this.DoesNotEqualThisExactTextMenu_Click);
			// 
			// BeginsWithThisTextMenu
			// 
			this.BeginsWithThisTextMenu.Text = "Begins With This Text";
			this.BeginsWithThisTextMenu.Click += new System.EventHandler(this.BeginsWithThisTextMenu_Click);
			// 
			// EndsWithThisTextMenu
			// 
			this.EndsWithThisTextMenu.Text = "Ends With This Text";
			this.EndsWithThisTextMenu.Click += new System.EventHandler(this.EndsWithThisTextMenu_Click);
			// 
			// CompareSearchFieldMenu
			// 
			this.CompareSearchFieldMenu.MenuItems.Add(this.GreaterThanMenu);
			this.CompareSearchFieldMenu.MenuItems.Add(this.GreaterThanOrEqualMenu);
			this.CompareSearchFieldMenu.MenuItems.Add(this.EqualToMenu);
			this.CompareSearchFieldMenu.MenuItems.Add(this.NotEqualToMenu);
			this.CompareSearchFieldMenu.MenuItems.Add(this.LessThanMenu);
			this.CompareSearchFieldMenu.MenuItems.Add(this.LessThanOrEqualMenu);
			this.CompareSearchFieldMenu.MenuItems.Add(this.ContainsValueMenu);
			this.CompareSearchFieldMenu.MenuItems.Add(this.DateSearchForStuffDividerMenu);
			this.CompareSearchFieldMenu.MenuItems.Add(this.SearchForTodayMenu);
			this.CompareSearchFieldMenu.MenuItems.Add(this.SearchForNowMenu);
			// 
			// GreaterThanMenu
			// 
			this.GreaterThanMenu.Text = "Greater Than";
			this.GreaterThanMenu.Click += new System.EventHandler(this.GreaterThanMenu_Click);
			// 
			// GreaterThanOrEqualMenu
			// 
			this.GreaterThanOrEqualMenu.Text = "Greater Than or Equal To";
			this.GreaterThanOrEqualMenu.Click += new System.EventHandler(this.GreaterThanOrEqualMenu_Click);
			// 
			// EqualToMenu
			// 
			this.EqualToMenu.Text = "Equal To";
			this.EqualToMenu.Click += new System.EventHandler(this.EqualsThisExactTextMenu_Click);
			// 
			// NotEqualToMenu
			// 
			this.NotEqualToMenu.Text = "Not Equal To";
			this.NotEqualToMenu.Click += new System.EventHandler(this.DoesNotEqualThisExactTextMenu_Click);
			// 
			// LessThanMenu
			// 
			this.LessThanMenu.Text = "Less Than";
			this.LessThanMenu.Click += new System.EventHandler(this.LessThanMenu_Click);
			// 
			// LessThanOrEqualMenu
			// 
			this.LessThanOrEqualMenu.Text = "Less Than or Equal To";
			this.LessThanOrEqualMenu.Click += new System.EventHandler(this.LessThanOrEqualMenu_Click);
			// 
			// ContainsValueMenu
			// 
			this.ContainsValueMenu.Text = "Contains Value";
			this.ContainsValueMenu.Click += new System.EventHandler(this.ContainsAnyOfTheseWordsMenu_Click);
			// 
			// DateSearchForStuffDividerMenu
			// 
			this.DateSearchForStuffDividerMenu.Text = "-";
			// 
			// SearchForTodayMenu
			// 
			this.SearchForTodayMenu.Text = "Search For \"Today\"";
			this.SearchForTodayMenu.Click += new System.EventHandler(this.SearchForTodayMenu_Click);
			// 
			// SearchForNowMenu
			// 
			this.SearchForNowMenu.Text = "Search For \"Now\"";
			this.SearchForNowMenu.Click += new System.EventHandler(this.SearchForNowMenu_Click);
			// 
			// BinaryMenu
			// 
			this.BinaryMenu.MenuItems.Add(this.LoadDocumentOrFileMenu);
			this.BinaryMenu.MenuItems.Add(this.SaveToFileMenu);
			this.BinaryMenu.MenuItems.Add(this.EditDocumentMenu);
			this.BinaryMenu.MenuItems.Add(this.menuItem5);
			this.BinaryMenu.MenuItems.Add(this.ClearDataMenu);
			// 
			// LoadDocumentOrFileMenu
			// 
			this.LoadDocumentOrFileMenu.Text = "Load File";
			this.LoadDocumentOrFileMenu.Click += new System.EventHandler(this.LoadDocumentOrFileMenu_Click);
			// 
			// SaveToFileMenu
			// 
			this.SaveToFileMenu.Text = "Save File";
			this.SaveToFileMenu.Click += new System.EventHandler(this.SaveToFileMenu_Click);
			// 
			// EditDocumentMenu
			// 
			this.EditDocumentMenu.Text = "Edit/View File";
			this.EditDocumentMenu.Click += new System.EventHandler(this.EditDocumentMenu_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// ClearDataMenu
			// 
			this.ClearDataMenu.Text = "Clear Data";
			this.ClearDataMenu.Click += new System.EventHandler(this.ClearDataMenu_Click);
			// 
			// DataViewerControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.BrowserPanel);
			this.Name = "DataViewerControl";
			this.Size = new System.Drawing.Size(431, 352);
			this.BrowserPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
  }
}
