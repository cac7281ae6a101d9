/*
 * Parses one layout tag's text into an element name and two parallel lists of attribute names and
 * values, lets the user edit them, and rebuilds the tag on OK. The constructor fills the pick
 * lists from the element enum, a fixed table of attribute names, and names read from the database.
 * Typing an attribute name refills the value box with matching suggestions. Set and Remove change
 * the lists and redraw the list box. OK escapes the values, adds the empty-element slash if
 * checked, and stores the result in Xml.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using RenriLix.Data;

namespace RenriLix
{
	/// <summary>
	/// Edits one layout tag: its element name and attributes. The tag text comes in and goes out
	/// without its angle brackets, e.g. Link Action="OpenPage" / (the / of an empty element
	/// stays inside).
	/// </summary>
	public class EditPageXmlElementDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox ElementCtr;
		private System.Windows.Forms.ListBox AttributesCtr;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox AttrNameCtr;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox AttrValueCtr;
		private System.Windows.Forms.Button SetBt;
		private System.Windows.Forms.Button RemoveBt;
		private System.Windows.Forms.CheckBox EmptyChk;
		private System.Windows.Forms.Button OkBt;
		private System.Windows.Forms.Button CancelBt;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The attributes the viewer reads, offered as names.
		/// </summary>
		private static readonly string[] ATTRIBUTE_NAMES = new string[] {
			"Action", "AllowAdvanced", "AllowBrowse", "AllowOptions", "AlternateCaption", "Block", "BlockSize",
			"Caption", "Choices", "ConditionalField", "ConditionalValue", "DefaultValue", "Description", "EditList",
			"Filter", "IfPageType", "List", "Menu", "Name", "Open", "PageId", "PageType", "Preview", "ReadOnly",
			"Restrict", "SearchId", "SearchName", "ShowAdvanced", "ShowAsText", "ShowButton", "ShowSelection",
			"SortDirection", "SortField", "Source", "SourcePage", "Type", "View" };

		/// <summary>
		/// Index i of each list is one attribute, and the list box shows them in the same order, so
		/// SelectedIndex indexes both lists.
		/// </summary>
		private List<string> mAttrNames = new List<string>();
		private List<string> mAttrValues = new List<string>();

		private List<string> mFieldNames = new List<string>();
		private List<string> mListNames = new List<string>();
		private string[] mPageTypeNames;

		/// <summary>
		/// Starts as the text passed in, so a cancelled dialog hands back the input unchanged.
		/// </summary>
		private string mXml;

		public EditPageXmlElementDlg( string ElementText, PageDatabase Database )
		{
			InitializeComponent();

			// Every element kind except None is offered; the combo box stays editable, so other
			// names can still be typed.
			foreach (string Name in Enum.GetNames( typeof( PageElementType ) ))
			{
				if (Name != "None")
				{
					ElementCtr.Items.Add( Name );
				}
			}
			AttrNameCtr.Items.AddRange( ATTRIBUTE_NAMES );

			LoadNames( Database );

			// An empty text means a new element, which gets no closing tag unless unchecked.
			string Text = ElementText.Trim();
			// The box starts ticked for a trailing slash, or for an empty text, which stands for a
			// new element. The slash is then cut off before parsing.
			EmptyChk.Checked = Text == "" || Text.EndsWith( "/" );
			if (Text.EndsWith( "/" ))
			{
				Text = Text.Substring( 0, Text.Length - 1 );
			}

			// The element name is everything before the first whitespace, equals sign or quote;
			// for example, Link Action="OpenPage" gives Link, and the attributes are parsed from
			// the rest of the text.
			Match ElementName = Regex.Match( Text, @"^[^\s=""']*" );
			ElementCtr.Text = ElementName.Value;
			// Each match is name="value" or name='value', with optional spaces around the equals
			// sign. Group 2 holds a double-quoted value and group 3 a single-quoted one, and text
			// in neither form is skipped. Values are HTML-decoded here, and EscapeValue re-encodes
			// them on OK.
			foreach (Match Attr in Regex.Matches( Text.Substring( ElementName.Length ), @"([^\s=]+)\s*=\s*(?:""([^""]*)""|'([^']*)')" ))
			{
				mAttrNames.Add( Attr.Groups[1].Value );
				mAttrValues.Add( WebUtility.HtmlDecode( Attr.Groups[2].Success ? Attr.Groups[2].Value : Attr.Groups[3].Value ) );
			}
			ShowAttributes();
			mXml = ElementText;
		}

		/// <summary>
		/// The edited tag, set on OK.
		/// </summary>
		public string Xml
		{
			get { return mXml; }
		}

		/// <summary>
		/// Field names are the Name attributes of the Edit elements in the page type layouts.
		/// </summary>
		private void LoadNames( PageDatabase Database )
		{
			try
			{
				Database.Begin();
				foreach (Page PageType in Database.GetPageTypes())
				{
					XmlDocument Doc = PageType.GetLayoutDocument( false );
					foreach (XmlElement Element in Doc.GetElementsByTagName( "*" ))
					{
						string Name = Element.GetAttribute( "Name" );
						// A name is added only the first time it appears; the Contains check is
						// case-sensitive, while the sort that follows ignores case.
						if (Element.LocalName.StartsWith( "Edit", StringComparison.OrdinalIgnoreCase ) && Name != "" && !mFieldNames.Contains( Name ))
						{
							mFieldNames.Add( Name );
						}
					}
				}
				mFieldNames.Sort( StringComparer.OrdinalIgnoreCase );

				using (SqlCeDataReader Rdr = Database.DbExecuteReader( "SELECT Name FROM Lists ORDER BY Name" ))
				{
					while (Rdr.Read())
					{
						mListNames.Add( Rdr.GetString( 0 ) );
					}
				}

				mPageTypeNames = Database.GetPageTypeNames();
			}
			finally
			{
				Database.End();
			}
		}

		private void ShowAttributes()
		{
			AttributesCtr.Items.Clear();
			for (int i = 0; i < mAttrNames.Count; i++)
			{
				AttributesCtr.Items.Add( string.Format( "{0}=\"{1}\"", mAttrNames[i], mAttrValues[i] ) );
			}
		}

		private int FindAttribute( string Name )
		{
			for (int i = 0; i < mAttrNames.Count; i++)
			{
				// Matching ignores case, so setting action updates an existing Action rather than
				// adding a second one.
				if (string.Compare( mAttrNames[i], Name, StringComparison.OrdinalIgnoreCase ) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Escapes a value for a double-quoted attribute. Line breaks are kept as character
		/// references so they survive parsing.
		/// </summary>
		private static string EscapeValue( string Value )
		{
			// The ampersand is replaced first so that entities added by later replacements are not
			// escaped twice; for example, a"b becomes a&quot;b, not a&amp;quot;b.
			return Value.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ).Replace( "\"", "&quot;" )
				.Replace( "\r", "&#xD;" ).Replace( "\n", "&#xA;" );
		}

		private void AttributesCtr_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			int Inx = AttributesCtr.SelectedIndex;
			if (Inx >= 0)
			{
				AttrNameCtr.Text = mAttrNames[Inx];
				AttrValueCtr.Text = mAttrValues[Inx];
			}
		}

		/// <summary>
		/// Offers the values that fit the attribute: actions, field names, list names or page type
		/// names.
		/// </summary>
		private void AttrNameCtr_TextChanged( object sender, System.EventArgs e )
		{
			// The typed value is saved and put back after the refill, so changing the suggestions
			// leaves it in place.
			string Value = AttrValueCtr.Text;
			AttrValueCtr.Items.Clear();
			switch (AttrNameCtr.Text.Trim().ToLower())
			{
				case "action":
					foreach (string Name in Enum.GetNames( typeof( PageFieldAction ) ))
					{
						if (Name != "None")
						{
							AttrValueCtr.Items.Add( Name );
						}
					}
					break;
				case "name":
					AttrValueCtr.Items.AddRange( mFieldNames.ToArray() );
					break;
				case "list":
					AttrValueCtr.Items.AddRange( mListNames.ToArray() );
					break;
				case "pagetype":
				case "ifpagetype":
					AttrValueCtr.Items.AddRange( mPageTypeNames );
					break;
			}
			AttrValueCtr.Text = Value;
		}

		/// <summary>
		/// Adds the attribute in the boxes, or changes its value when the element has it already.
		/// </summary>
		private void SetBt_Click( object sender, System.EventArgs e )
		{
			string Name = AttrNameCtr.Text.Trim();
			// A blank name is ignored, so OK can call this with empty boxes without adding
			// anything.
			if (Name == "")
			{
				return;
			}
			int Inx = FindAttribute( Name );
			if (Inx < 0)
			{
				mAttrNames.Add( Name );
				mAttrValues.Add( AttrValueCtr.Text );
				Inx = mAttrNames.Count - 1;
			}
			else
			{
				mAttrValues[Inx] = AttrValueCtr.Text;
			}
			ShowAttributes();
			// Selecting the row fires SelectedIndexChanged, which writes the stored name and value
			// back into the boxes.
			AttributesCtr.SelectedIndex = Inx;
		}

		private void RemoveBt_Click( object sender, System.EventArgs e )
		{
			int Inx = AttributesCtr.SelectedIndex;
			if (Inx >= 0)
			{
				mAttrNames.RemoveAt( Inx );
				mAttrValues.RemoveAt( Inx );
				ShowAttributes();
				AttrNameCtr.Text = "";
				AttrValueCtr.Text = "";
			}
		}

		/// <summary>
		/// An attribute typed in the boxes but not yet set is kept as well.
		/// </summary>
		private void OkBt_Click( object sender, System.EventArgs e )
		{
			string ElementName = ElementCtr.Text.Trim();
			if (ElementName == "")
			{
				MessageBox.Show( "You must choose an element.", "Element blank" );
				return;
			}
			// Adds any name and value left in the boxes, or overwrites the attribute of the same
			// name, before the tag is built.
			SetBt_Click( sender, e );

			StringBuilder Tag = new StringBuilder( ElementName );
			for (int i = 0; i < mAttrNames.Count; i++)
			{
				Tag.AppendFormat( " {0}=\"{1}\"", mAttrNames[i], EscapeValue( mAttrValues[i] ) );
			}
			if (EmptyChk.Checked)
			{
				// The slash goes inside the tag text after a space, as in Link Action="OpenPage"
				// /.
				Tag.Append( " /" );
			}
			mXml = Tag.ToString();

			DialogResult = DialogResult.OK;
			Close();
		}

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
			this.label1 = new System.Windows.Forms.Label();
			this.ElementCtr = new System.Windows.Forms.ComboBox();
			this.AttributesCtr = new System.Windows.Forms.ListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.AttrNameCtr = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.AttrValueCtr = new System.Windows.Forms.ComboBox();
			this.SetBt = new System.Windows.Forms.Button();
			this.RemoveBt = new System.Windows.Forms.Button();
			this.EmptyChk = new System.Windows.Forms.CheckBox();
			this.OkBt = new System.Windows.Forms.Button();
			this.CancelBt = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(50, 17);
			this.label1.Text = "Element";
			// 
			// ElementCtr
			// 
			this.ElementCtr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.ElementCtr.Location = new System.Drawing.Point(56, 3);
			this.ElementCtr.Name = "ElementCtr";
			this.ElementCtr.Size = new System.Drawing.Size(181, 22);
			this.ElementCtr.TabIndex = 1;
			// 
			// AttributesCtr
			// 
			this.AttributesCtr.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.AttributesCtr.HorizontalScrollbar = true;
			this.AttributesCtr.Location = new System.Drawing.Point(3, 31);
			this.AttributesCtr.Name = "AttributesCtr";
			this.AttributesCtr.Size = new System.Drawing.Size(234, 95);
			this.AttributesCtr.TabIndex = 2;
			this.AttributesCtr.SelectedIndexChanged += new System.EventHandler(this.AttributesCtr_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.Location = new System.Drawing.Point(3, 135);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(50, 17);
			this.label2.Text = "Name";
			// 
			// AttrNameCtr
			// 
			this.AttrNameCtr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.AttrNameCtr.Location = new System.Drawing.Point(56, 132);
			this.AttrNameCtr.Name = "AttrNameCtr";
			this.AttrNameCtr.Size = new System.Drawing.Size(181, 22);
			this.AttrNameCtr.TabIndex = 3;
			this.AttrNameCtr.TextChanged += new System.EventHandler(this.AttrNameCtr_TextChanged);
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label3.Location = new System.Drawing.Point(3, 161);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(50, 17);
			this.label3.Text = "Value";
			// 
			// AttrValueCtr
			// 
			this.AttrValueCtr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.AttrValueCtr.Location = new System.Drawing.Point(56, 158);
			this.AttrValueCtr.Name = "AttrValueCtr";
			this.AttrValueCtr.Size = new System.Drawing.Size(181, 22);
			this.AttrValueCtr.TabIndex = 4;
			// 
			// SetBt
			// 
			this.SetBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.SetBt.Location = new System.Drawing.Point(56, 185);
			this.SetBt.Name = "SetBt";
			this.SetBt.Size = new System.Drawing.Size(60, 23);
			this.SetBt.TabIndex = 5;
			this.SetBt.Text = "Set";
			this.SetBt.Click += new System.EventHandler(this.SetBt_Click);
			// 
			// RemoveBt
			// 
			this.RemoveBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.RemoveBt.Location = new System.Drawing.Point(120, 185);
			this.RemoveBt.Name = "RemoveBt";
			this.RemoveBt.Size = new System.Drawing.Size(60, 23);
			this.RemoveBt.TabIndex = 6;
			this.RemoveBt.Text = "Remove";
			this.RemoveBt.Click += new System.EventHandler(this.RemoveBt_Click);
			// 
			// EmptyChk
			// 
			this.EmptyChk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.EmptyChk.Location = new System.Drawing.Point(3, 213);
			this.EmptyChk.Name = "EmptyChk";
			this.EmptyChk.Size = new System.Drawing.Size(234, 20);
			this.EmptyChk.TabIndex = 7;
			this.EmptyChk.Text = "Empty element (ends with />)";
			// 
			// OkBt
			// 
			this.OkBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OkBt.Location = new System.Drawing.Point(81, 240);
			this.OkBt.Name = "OkBt";
			this.OkBt.Size = new System.Drawing.Size(75, 23);
			this.OkBt.TabIndex = 8;
			this.OkBt.Text = "OK";
			this.OkBt.Click += new System.EventHandler(this.OkBt_Click);
			// 
			// CancelBt
			// 
			this.CancelBt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBt.Location = new System.Drawing.Point(162, 240);
			this.CancelBt.Name = "CancelBt";
			this.CancelBt.Size = new System.Drawing.Size(75, 23);
			this.CancelBt.TabIndex = 9;
			this.CancelBt.Text = "Cancel";
			// 
			// EditPageXmlElementDlg
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.CancelBt;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.CancelBt);
			this.Controls.Add(this.OkBt);
			this.Controls.Add(this.EmptyChk);
			this.Controls.Add(this.RemoveBt);
			this.Controls.Add(this.SetBt);
			this.Controls.Add(this.AttrValueCtr);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.AttrNameCtr);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.AttributesCtr);
			this.Controls.Add(this.ElementCtr);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "EditPageXmlElementDlg";
			this.Text = "Layout Element";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
