/*
 * A form hosting one DataViewerControl that shows a single page, an XML document or a message
 * string. Callers set Database and Source, and optionally AllowEditing, before showing it. Load
 * builds the font from the database configuration, subscribes to viewer notifications and loads
 * the source by its runtime type. A request to open another viewer starts a nested modal instance
 * that shares the database and the edit setting, and this viewer is refreshed when it closes.
 * Closing saves the data, and resizing or input-panel changes fit the viewer into the visible
 * area.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenriLix.Data;
using System.Xml;

namespace RenriLix
{
	public class DisplayOnePageDlg : Form
	{
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private DataViewerControl dataViewerControl1;
    private MainMenu mainMenu1;
    private Microsoft.WindowsCE.Forms.InputPanel inputPanel;

		#region Member Variables

		PageDatabase mDatabase;
		/// <summary>
		/// May hold a Page, an XmlDocument or a string; any other value, including null, leaves the
		/// viewer unloaded.
		/// </summary>
		object mSource;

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplayOnePageDlg));
            this.dataViewerControl1 = new RenriLix.DataViewerControl();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
            this.SuspendLayout();
            // 
            // dataViewerControl1
            // 
            this.dataViewerControl1.AllowPageEditing = false;
            this.dataViewerControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataViewerControl1.Location = new System.Drawing.Point(0, 0);
            this.dataViewerControl1.Name = "dataViewerControl1";
            this.dataViewerControl1.NeedsRefresh = false;
            this.dataViewerControl1.Size = new System.Drawing.Size(240, 268);
            this.dataViewerControl1.TabIndex = 0;
            // 
            // DisplayOnePageDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.dataViewerControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "DisplayOnePageDlg";
            this.Load += new System.EventHandler(this.DisplayOnePageDlg_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.DisplayOnePageDlg_Closing);
            this.Resize += new System.EventHandler(this.DisplayOnePageDlg_Resize);
            this.inputPanel.EnabledChanged += new System.EventHandler(this.inputPanel_EnabledChanged);
            this.ResumeLayout(false);

        }
		#endregion

		public DisplayOnePageDlg()
		{
			InitializeComponent();
		}

		#region Properties
		public PageDatabase Database
		{
			get { return mDatabase; }
			set { mDatabase = value; }
		}

		public object Source
		{
			get { return mSource; }
			set { mSource = value; }
		}

		public bool AllowEditing
		{
			get { return dataViewerControl1.AllowPageEditing; }
			set { dataViewerControl1.AllowPageEditing = value; }
		}

		#endregion

		private void DisplayOnePageDlg_Load(object sender, EventArgs e)
		{
			// mDatabase must be set before Load runs. FontStyle.Regular is zero, so OR-ing the two
			// choices gives Bold, Italic, both or neither.
			dataViewerControl1.Init(mDatabase, new Font(mDatabase.Config.MobileViewFontName, mDatabase.Config.MobileViewFontSize, (mDatabase.Config.MobileViewFontBold ? FontStyle.Bold : FontStyle.Regular) | (mDatabase.Config.MobileViewFontItalic ? FontStyle.Italic : FontStyle.Regular)));
			dataViewerControl1.ViewerNotification += new DataViewerControl.ViewerNoficiationDelegate(ViewerNoficationHandler);
			if (Source is Page)
			{
				dataViewerControl1.LoadViewer(Source as Page);
			}
			else if (Source is XmlDocument)
			{
				dataViewerControl1.LoadViewer(Source as XmlDocument);
			}
			else if (Source is String)
			{
				dataViewerControl1.LoadViewerMessage(Source as string);
			}
		}

		private void ViewerNoficationHandler(DataViewerControl Sender, DataViewerControl.ViewerAction Action, object Data, ref bool Allow)
		{
			switch (Action)
			{
				// Navigation is always allowed here; None and UpdatedPages are ignored.
				case DataViewerControl.ViewerAction.CheckNavigate:
					Allow = true;
					break;
				case DataViewerControl.ViewerAction.Navigated:
					Text = dataViewerControl1.Title;
					break;
				case DataViewerControl.ViewerAction.WantClose:
					Close();
					break;
				case DataViewerControl.ViewerAction.WantOpenNewViewer:
					OpenNewView(Data);
					break;
			}
		}

		private void OpenNewView(object Source)
		{
			// The child blocks until it closes and may change pages, so this viewer is refreshed
			// afterwards.
			DisplayOnePageDlg Dlg = new DisplayOnePageDlg();
			Dlg.Database = mDatabase;
			Dlg.AllowEditing = AllowEditing;
			Dlg.Source = Source;
			Dlg.ShowDialog();
			Dlg.Dispose();
			dataViewerControl1.RefreshViewer();
		}

		private void DisplayOnePageDlg_Closing(object sender, CancelEventArgs e)
		{
			// Saving happens on every close, and the close is never cancelled here.
			dataViewerControl1.SaveData();
		}

    private void DoSizing()
    {
      // Size the control area of the page below the input area.
      if (this.Width > 0 && this.Height > 0)
      {
        int availableHeight = this.ClientSize.Height;
        int availableWidth = this.ClientSize.Width;
        // While the input panel is enabled, the visible desktop area replaces the client size so
        // the viewer stays clear of the keyboard.
        if (inputPanel.Enabled)
        {
          // it should always do this sizing, so that the enable arrow remains visible when needed
          availableHeight = inputPanel.VisibleDesktop.Height;
          availableWidth = inputPanel.VisibleDesktop.Width;
        }
        dataViewerControl1.Top = 0;
        dataViewerControl1.Left = 0;
        dataViewerControl1.Height = availableHeight - dataViewerControl1.Top;
        dataViewerControl1.Width = availableWidth;
      }
    }

    private void inputPanel_EnabledChanged(object sender, EventArgs e)
    {
      DoSizing();
    }

    private void DisplayOnePageDlg_Resize(object sender, EventArgs e)
    {
      DoSizing();
    }
	}
}
