/*
 * Routes navigation requests for pages, XML documents and messages. Each goes either to a new
 * viewer through the host notification or into this viewer once a CheckNavigate query approves it,
 * while page-type pages open a template editing dialog instead. It also builds or reuses a page
 * search from a set element's attributes, and writes the search id back into the element so the
 * same element finds that search again. The remaining helpers escape strings and trim newlines
 * from text before adding it to the display.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Xml;
using RenriLix.Data;
using OpenNETCF.Drawing;

namespace RenriLix {
	public partial class DataViewerControl : System.Windows.Forms.UserControl, IDisposable {
        /// <summary>
        /// The host's answer to the CheckNavigate notification decides whether the in-place load
        /// goes ahead.
        /// </summary>
        bool CheckCanNavigate(object Target) {
            return CallViewerNofication(ViewerAction.CheckNavigate, Target);
        }

        void OpenNewOrNavigate(bool OpenNew, Page Page) {
            if (Page.IsPageType) {
                EditOneTemplateDlg Dlg = new EditOneTemplateDlg();
                Dlg.Source = Page;
                // Resets the cursor before the modal dialog appears; a refresh follows only on OK,
                // and the dialog is disposed either way.
                Cursor.Current = Cursors.Default;
                if (Dlg.ShowDialog() == DialogResult.OK) {
                    RefreshViewer(true);
                }
                Dlg.Dispose();
            }
            else {
                if (OpenNew) {
                    CallViewerNofication(ViewerAction.WantOpenNewViewer, Page);
                }
                else if (CheckCanNavigate(Page)) {
                    LoadViewer(Page);
                }
            }
        }

        void OpenNewOrNavigate(bool OpenNew, XmlDocument Doc) {
            if (OpenNew) {
                CallViewerNofication(ViewerAction.WantOpenNewViewer, Doc);
            }
            else if (CheckCanNavigate(Doc)) {
                LoadViewer(Doc);
            }
        }

        void OpenNewOrNavigate(bool OpenNew, string Message) {
            if (OpenNew) {
                CallViewerNofication(ViewerAction.WantOpenNewViewer, Message);
            }
            else if (CheckCanNavigate(Message)) {
                LoadViewerMessage(Message);
            }
        }

        PageSearch CreateSearchFromSet(XmlElement Element, int DefaultBlockSize, SetSource DefaultSource, Page DefaultActivePage) {
            SetSort Sort = SetSort.Default;
            SetSource Source = DefaultSource;
            Page Activepage = DefaultActivePage;
            int TargetSearchId = 0;
            string SortField = null;
            int BlockStartIndex = 0;
            int BlockSize = DefaultBlockSize;

            // A missing SearchId means zero. A non-numeric value makes int.Parse throw, unlike
            // BlockSize, which falls back to the default.
            if (Element.GetAttribute("SearchId") != "") {
                TargetSearchId = int.Parse(Element.GetAttribute("SearchId"));
            }

            if (Element.GetAttribute("BlockSize") != "") {
                try {
                    // Placeholders are resolved against DefaultActivePage, because SourcePage is
                    // applied only later. Any parse failure restores DefaultBlockSize.
                    BlockSize = int.Parse(GetFieldFillableString(Activepage, Element.GetAttribute("BlockSize")));
                }
                catch {
                    BlockSize = DefaultBlockSize;
                }
            }
            if (Element.GetAttribute("Block") != "") {
                BlockStartIndex = int.Parse(Element.GetAttribute("Block"));
            }

            PageSearch Search = GetPageSearch(TargetSearchId);
            // Source, sort, source page and filter apply only to a search that is not yet
            // initialised, so a reused search keeps its earlier settings. Block size and block
            // index are reapplied on every call.
            if (!Search.IsInited) {
                // Source is an enum
                if (Element.GetAttribute("Source") != "") {
                    Source = (SetSource)Enum.Parse(typeof(SetSource), Element.GetAttribute("Source"), true);
                }

                // SortField is a string
                if (Element.GetAttribute("SortField") != "") {
                    SortField = GetFieldFillableString(null, Element.GetAttribute("SortField"));
                    Sort = SetSort.NoteFieldAscending;
                    // Any direction starting with "d" in any case, such as "Desc", selects
                    // descending; anything else stays ascending.
                    if (GetFieldFillableString(null, Element.GetAttribute("SortDirection")).ToLower().StartsWith("d")) {
                        Sort = SetSort.NoteFieldDescending;
                    }
                }

                // SourcePage
                if (Element.GetAttribute("SourcePage") != "") {
                    Activepage = mDatabase.RequestPage(new Guid(Element.GetAttribute("SourcePage")));
                }

                Search.Init(Source, Activepage, GetFieldFillableString(Activepage, Element.GetAttribute("Filter")), Sort, SortField);
            }
            Element.SetAttribute("SearchId", Search.SearchId.ToString());
            Search.SetBlockSize(BlockSize);
            Search.BlockIndex = BlockStartIndex;
            return Search;
        }

        /// <summary>
        /// The ampersand is replaced first so the entities added afterwards are not escaped twice.
        /// Only CRLF pairs become the newline reference, and "&gt;" is left as is.
        /// </summary>
        string ConvertStringToAttribute(string Str) {
            return Str.Replace("&", "&amp;").Replace("<", "&lt;")
            .Replace("\r\n", "&#10;").Replace("\"", "&quot;");
        }

        /// <summary>
        /// The same ampersand-first order applies here; each CRLF becomes a line break tag.
        /// </summary>
        string ConvertStringToHtml(string Str) {
            return Str.Replace("&", "&amp;")
            .Replace("<", "&lt;").Replace(">", "&gt;")
            .Replace("\r\n", "<br/>");
        }
    
        void AddTextElement(string Str, DisplayElementTagInfo TagInfo) {
            // Remove leading & trailing crlf crlfs
            int NumChars = 0;
            // Whitespace before each newline is dropped with it, and each newline adds one break.
            // For example, " \r\n\r\nHi" yields two breaks and then "Hi".
            while (NumChars < Str.Length) {
                char Ch = Str[NumChars];
                if (Ch == '\n') {
                    if (NumChars < Str.Length - 1) {
                        Str = Str.Substring(NumChars + 1);
                    }
                    else {
                        Str = String.Empty;
                    }
                    NumChars = 0;
                    Display.AddBreakElement();
                }
                else if (char.IsWhiteSpace(Ch)) {
                    NumChars++;
                }
                else {
                    break;
                }
            }
            // Returns only when the newlines used up the whole string; whitespace-only text
            // without a newline is still added.
            if (Str == "") {
                return;
            }
            bool CutTrailingNewline = false;
            // Index 0 is never examined. Only the last newline, together with a preceding carriage
            // return and any whitespace after it, is cut and replaced by one break. For example,
            // "Hi\r\n\r\n" becomes "Hi\r\n" plus one break.
            for (NumChars = Str.Length - 1; NumChars > 0; NumChars--) {
                char Ch = Str[NumChars];
                if (Ch == '\n') {
                    if (NumChars > 1 && Str[NumChars - 1] == '\r') {
                        Str = Str.Substring(0, NumChars - 1);
                    }
                    else {
                        Str = Str.Substring(0, NumChars);
                    }
                    CutTrailingNewline = true;
                    break;
                }
                else if (!char.IsWhiteSpace(Ch)) {
                    break;
                }
            }

            Display.AddTextElement(Str, TagInfo, true);
            if (CutTrailingNewline) {
                Display.AddBreakElement();
            }
        }
        /// <summary>
        /// Each ampersand becomes an underscore; nothing else changes.
        /// </summary>
        string ProcessText(string Text) {
            return Text.Replace('&', '_');
        }
	}
}
