/*
 * Connects a rendered page display to its database: it fills the display from an XML layout, keeps
 * a back/forward history of viewed layouts, moves binary field content between files and page
 * fields, and expands search sets and field placeholders. Loading a layout resolves its SourcePage
 * attribute to the topmost page, clears the searches and referenced pages stored for the previous
 * view, builds a list of view names, renders through AddNode and then records a history entry.
 * mHistory and mCurrentHistoryIndex are shared by the history and navigation methods. Most
 * database work is wrapped in mDatabase.Begin and End, with End in a finally block so it runs even
 * when loading or saving throws.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenriLix.Data;
using Microsoft.WindowsCE.Forms;
using System.Xml;
using System.Drawing;
using System.Data.SqlServerCe;
using System.IO;
using System.Runtime.InteropServices;
using OpenNETCF.Phone;
using OpenNETCF.Drawing;

namespace RenriLix
{
    public partial class DataViewerControl : UserControl
    {
        /// <summary>
        /// Shows the NoData resource for a null field or a field with no associated LOB. Otherwise
        /// GetFieldImageHasData builds the image, with the preview flag passed through unchanged.
        /// </summary>
        private Image GetFieldImage(Field f, bool PreviewIfPossible)
        {
            if (f == null)
            {
                return Properties.Resources.NoData;
            }

            if (f.GetHasAssociatedLob())
            {
                return GetFieldImageHasData(f, PreviewIfPossible);
            }
            else
            {
                return Properties.Resources.NoData;
            }
        }
        /// <summary>
        /// Writes a field's binary content to Filename. The associated LOB saves itself when
        /// present; otherwise the bytes from GetBinary go into a newly created file. The finally
        /// block always ends the database session and restores the cursor.
        /// </summary>
        private void GetPageElementBinary(string PageElement, string Filename)
        {
            // The cast runs before the try, so a failed cast never reaches End without a matching
            // Begin.
            DisplayElementTagInfo d = (DisplayElementTagInfo)Display.GetPageElementTag(PageElement);
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                mDatabase.Begin();
                if (d.Field.GetHasAssociatedLob())
                {
                    d.Field.GetAssociatedLob().SaveToFile(Filename);
                }
                else
                {
                    // FileMode.Create truncates an existing file, so when GetBinary returns null
                    // the file is left empty rather than keeping its old content.
                    using (FileStream f = new FileStream(Filename, FileMode.Create, FileAccess.Write))
                    {
                        byte[] b = d.Field.GetBinary();
                        if (b != null)
                        {
                            f.Write(b, 0, b.Length);
                        }
                    }
                }
            }
            finally
            {
                mDatabase.End();
                 Program.CheckMemory();
                 Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Stores the file's name as the field value and its bytes in the field's LOB, then
        /// refreshes every image element on the page that shows the same field. Image files get a
        /// preview where the element asks for one, and other files get the HasData icon.
        /// </summary>
        private void SetPageElementBinary(string Filename, string PageElement)
        {
            DisplayElementTagInfo d = (DisplayElementTagInfo)Display.GetPageElementTag(PageElement);
            try
            {
                mDatabase.Begin(true, false);
                Cursor.Current = Cursors.WaitCursor;
                d.Field.SetValue(Path.GetFileName(Filename), PageFieldType.Binary);
                // Read after SetValue, which gives a field that was not on the page its DataId.
                int lDataId = d.Field.DataId;
                d.Field.GetAssociatedLob().LoadFromFile(Filename);
                List<string> lNames = new List<string>();
                bool lIsAnImage = IsImageFilename(Filename);
                DisplayElementTagInfo lTag = null;
                // Elements are matched by the field's DataId rather than by name, so every image
                // element bound to this field is refreshed, not just the one that was edited.
                foreach (WikiPageDisplayControl.PageElement lElement in Display.GetPageElements())
                {
                    if (lElement.ElementType == WikiPageDisplayControl.PageElementType.Image)
                    {
                        lTag = lElement.Tag as DisplayElementTagInfo;
                        if (lTag != null && lTag.Field.DataId == lDataId)
                        {
                            lNames.Add(lElement.Name);
                        }
                    }
                }
                if (lNames.Count > 0)
                {
                    Image lImage;
                    if (lIsAnImage)
                    {
                        foreach (string s in lNames)
                        {
                            lTag = Display.GetPageElementTag(s) as DisplayElementTagInfo;
                            if (lTag != null)
                            {
                                try
                                {
                                    // GetAttribute returns an empty string for a missing Preview
                                    // attribute, so only an explicit "true" (any case) asks for a
                                    // preview. The catch falls back to the HasData icon if
                                    // building the preview throws.
                                    if (lTag.XmlElement.GetAttribute("Preview").ToLower() == "true")
                                    {
                                        lImage = GetFieldImageHasData(d.Field, true);
                                    }
                                    else
                                    {
                                        lImage = Properties.Resources.HasData;
                                    }
                                }
                                catch
                                {
                                    lImage = Properties.Resources.HasData;
                                }
                                // SetPageElementImage hands back the image it replaced, which is
                                // disposed here to release its memory.
                                Image lOldImage = Display.SetPageElementImage(s, lImage);
                                lOldImage.Dispose();
                            }
                        }
                    }
                    else
                    {
                        foreach (string s in lNames)
                        {
                            Image lOldImage = Display.SetPageElementImage(s, Properties.Resources.HasData);
                            lOldImage.Dispose();
                        }
                    }
                }
                d.Page.MarkUpdated();
            }
            finally
            {
                mDatabase.End();
                 Program.CheckMemory();
                 Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Empties the field's binary value, deletes its LOB and shows NoData on the named element
        /// only, then marks the page updated so the change is saved.
        /// </summary>
        private void ClearPageElementBinary(string PageElement)
        {
            DisplayElementTagInfo d = (DisplayElementTagInfo)Display.GetPageElementTag(PageElement);
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                mDatabase.Begin(true, false);
                d.Field.SetBinary("", null);
                d.Field.DeleteAssociatedLob();
                Image lImage = Display.SetPageElementImage(PageElement, Properties.Resources.NoData);
                lImage.Dispose();
                d.Page.MarkUpdated();
            }
            finally
            {
                mDatabase.End();
                 Program.CheckMemory();
                 Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Removes one leading comparison operator and one trailing '*' from a search value.
        /// Two-character operators are tested first so that "&gt;=" is not read as "&gt;". Example:
        /// "&gt;=10*" gives lStart 2 and length 5-2-1=2, so the result is "10".
        /// </summary>
        private string StripOfSearchExtras(string Value)
        {
            int lStart = 0;
            if (Value.StartsWith(">=") || Value.StartsWith("<>")
                || Value.StartsWith("<=") || Value.StartsWith("=*"))
            {
                lStart = 2;
            }
            else if (Value.StartsWith("=") || Value.StartsWith(">") || Value.StartsWith("<"))
            {
                lStart = 1;
            }

            int lLength;
            // The length guard covers values that are only an operator. For "=*", lStart is 2 and
            // 2 > 2 fails, so the length is 0 and the result is "" instead of a negative length.
            if (Value.EndsWith("*") && Value.Length > lStart)
            {
                lLength = Value.Length - lStart - 1;
            }
            else
            {
                lLength = Value.Length - lStart;
            }
            return Value.Substring(lStart, lLength);
        }
        /// <summary>
        /// Replaces {^Name} tokens with field values from the topmost page, then {$Name} tokens
        /// with field values from ActivePage. A missing field becomes an empty string. A token with
        /// no closing brace stops that pass and is left as it is, and {^ tokens stay untouched when
        /// there is no topmost page.
        /// </summary>
        private string GetFieldFillableString(Page ActivePage, string Source)
        {
            int lLoc = Source.IndexOf("{^");
            if (lLoc >= 0 && mTopmostPage != null)
            {
                while (lLoc >= 0)
                {
                    int lEndLoc = Source.IndexOf("}", lLoc + 2);
                    if (lEndLoc < 0)
                    {
                        break;
                    }
                    // Example: "Hi {$Name}!" has lLoc 3 and lEndLoc 9, so the token is
                    // Substring(5, 4) = "Name". With value "Bob" the string becomes "Hi Bob!", and
                    // the next search starts at 3+3=6.
                    string lToken = Source.Substring(lLoc + 2, lEndLoc - lLoc - 2);
                    Field lField = mTopmostPage.GetField(lToken);
                    string lValue = "";
                    if (lField != null)
                    {
                        lValue = lField.Value;
                    }

                    Source = Source.Substring(0, lLoc) + lValue + Source.Substring(lEndLoc + 1);
                    // Searching resumes after the inserted value, so a value that itself contains
                    // "{^" is not expanded again in this pass.
                    lLoc = Source.IndexOf("{^", lLoc + lValue.Length);
                }
            }
            // This pass runs after the {^ pass, so {$ text brought in by a topmost-page value is
            // still expanded here.
            lLoc = Source.IndexOf("{$");
            if (lLoc >= 0 && ActivePage != null)
            {
                while (lLoc >= 0)
                {
                    int lEndLoc = Source.IndexOf("}", lLoc + 2);
                    if (lEndLoc < 0)
                    {
                        break;
                    }
                    string lToken = Source.Substring(lLoc + 2, lEndLoc - lLoc - 2);
                    Field lField = ActivePage.GetField(lToken);
                    string lValue = "";
                    if (lField != null)
                    {
                        lValue = lField.Value;
                    }

                    Source = Source.Substring(0, lLoc) + lValue + Source.Substring(lEndLoc + 1);
                    lLoc = Source.IndexOf("{$", lLoc + lValue.Length);
                }

            }
            return Source;
        }
        /// <summary>
        /// Header and footer hold the same links and differ only in where the break goes.
        /// BlockIndex is zero-based and is shown one-based: BlockIndex 0 with BlockCount 3 reads "
        /// 1 of 3 ".
        /// </summary>
        private void AddSearchSetHeader(PageSearch Search, DisplayElementTagInfo TagInfo)
        {
            // The header and footer links share these name constants and TagInfo, so a click on
            // either set is handled the same way.
            Display.AddLinkElement(SEARCH_FIRST_LINK_NAME, "<<First", false, TagInfo);
            Display.AddLinkElement(SEARCH_PREV_LINK_NAME, "<Prev", false, TagInfo);
            Display.AddTextElement(string.Format(" {0} of {1} ",
                Search.BlockIndex + 1,
                Search.BlockCount));
            Display.AddLinkElement(SEARCH_NEXT_LINK_NAME, "Next>", false, TagInfo);
            Display.AddLinkElement(SEARCH_LAST_LINK_NAME, "Last>>", false, TagInfo);
            Display.AddBreakElement();
        }
        private void AddSearchSetFooter(PageSearch Search, DisplayElementTagInfo TagInfo)
        {
            Display.AddBreakElement();
            Display.AddLinkElement(SEARCH_FIRST_LINK_NAME, "<<First", false, TagInfo);
            Display.AddLinkElement(SEARCH_PREV_LINK_NAME, "<Prev", false, TagInfo);
            Display.AddTextElement(string.Format(" {0} of {1} ",
                Search.BlockIndex + 1,
                Search.BlockCount));
            Display.AddLinkElement(SEARCH_NEXT_LINK_NAME, "Next>", false, TagInfo);
            Display.AddLinkElement(SEARCH_LAST_LINK_NAME, "Last>>", false, TagInfo);
            Display.AddBreakElement();
        }
        private void AddSearchSet(SetSource Source, Page ActivePage, XmlElement Element, List<string> ActiveViews)
        {
            // Builds a PageSearch from the set element, the set source and the active page, then
            // renders it through the overload below.
            AddSearchSet(CreateSearchFromSet(Element, 100, Source, ActivePage), Element, ActiveViews);
        }
        /// <summary>
        /// Renders the current block of search results by repeating the element's child nodes once
        /// for each page in the block. A search that is not initialized renders nothing.
        /// </summary>
        private void AddSearchSet(PageSearch Search, XmlElement Element, List<string> ActiveViews)
        {
            if (!Search.IsInited)
            {
                return;
            }
            foreach (Page p in Search.GetBlockOfPages())
            {
                // Track the referenced pages
                if (p != null)
                {
                    // The check keeps each DataId in mReferencedPages once, even when a page shows
                    // up in several searches.
                    if (!mReferencedPages.Contains(p.DataId))
                    {
                        mReferencedPages.Add(p.DataId);
                    }
                }
                // Render the result page
                for (XmlNode lNode = Element.FirstChild; lNode != null; lNode = lNode.NextSibling)
                {
                    // Child elements are rendered against the result page, including a null one.
                    // Text and whitespace are copied as text, and other node types such as
                    // comments are skipped.
                    switch (lNode.NodeType)
                    {
                        case XmlNodeType.Element:
                            AddNode(p, lNode as XmlElement, ActiveViews);
                            break;
                        case XmlNodeType.Attribute:
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.Whitespace:
                            AddTextElement(lNode.Value, null);
                            break;
                    }
                }
            }
        }

        #region Navigation and History

        /// <summary>
        /// LoadViewerDisplay reads this to choose between the ReadOnly and WriteEnabled views, so a
        /// change only shows after the next load or refresh.
        /// </summary>
        public bool AllowPageEditing
        {
            get { return mAllowPageEditing; }
            set 
            { 
                mAllowPageEditing = value; 
            }
        }
        public int HistoryCount { get { return mHistory.Count; } }
        /// <summary>
        /// ToArray copies the list but not the items, so the returned entries are the same
        /// HistoryItem objects that navigation compares by reference.
        /// </summary>
        public HistoryItem[] GetHistory()
        {
            return mHistory.ToArray();
        }
        public void RefreshViewer()
        {
            RefreshViewer(false);
        }
        /// <summary>
        /// A full reload clears the topmost page and reloads it from its own layout document.
        /// Otherwise the current layout is rendered again in place after its searches are cleared.
        /// Both paths add a history entry.
        /// </summary>
        public void RefreshViewer(bool FullReloadFromPage)
        {
            SaveData();
            mFocusedElement = null;
            if (mCurrentLayout == null)
            {
                return;
            }

            if (mTopmostPage != null)
            {
                // A page deleted elsewhere is replaced by a message layout instead of being
                // rendered.
                if (!mTopmostPage.CheckExists())
                {
                    LoadViewerMessage("The page you were viewing no longer exists.  " +
                        "It may have been deleted in another view.  Try refreshing the source view.");
                    return;
                }
            }

            if (FullReloadFromPage && mTopmostPage != null)
            {
                Page lReloadPage = mTopmostPage;
                SetTopmostPage(null);
                LoadViewer(lReloadPage);
            }
            else
            {
                try
                {
                    mDatabase.Begin();
                    // If the data cannot be saved, the refresh stops before clearing anything and
                    // no Navigated notification is raised. The finally still ends the database
                    // session.
                    if (!SaveData())
                    {
                        return;
                    }
                    ClearExistingSearches();
                    LoadViewerDisplay();
                    CallViewerNofication(ViewerAction.Navigated, null);
                }
                finally
                {
                    mDatabase.End();
                }
            }
        }
        /// <summary>
        /// Used on a full load. It drops all stored searches and empties mExtraPageValues entirely,
        /// while ClearExistingSearches passes only the "Search" key to ClearExtraPageValues.
        /// </summary>
        private void ClearViewerFields()
        {
            UninitAllStoredSearches();
            if (mExtraPageValues != null)
            {
                mExtraPageValues.Clear();
            }
        }
        private void ClearSelectedPages()
        {
            SetAllPagesSelection(false);
        }
        private void ClearPageReferences()
        {
            mReferencedPages.Clear();
        }
        private void ClearExistingSearches()
        {
            UninitAllStoredSearches();
            ClearExtraPageValues("Search");
        }
        public bool NeedsRefresh
        {
            get { return mNeedsRefresh; }
            set { mNeedsRefresh = value; }
        }
        /// <summary>
        /// Drops every entry after the current index, appends the item and removes the oldest entry
        /// once the count reaches MaxHistoryCount. It does not move mCurrentHistoryIndex. Example:
        /// 5 entries with the current index at 2 gives i=3, entries 4 and 3 are removed, and the
        /// item becomes entry 3.
        /// </summary>
        private void AddHistoryItem(HistoryItem Item)
        {
            int i = mCurrentHistoryIndex + 1;

            while (mHistory.Count > i)
            {
                mHistory.RemoveAt(mHistory.Count - 1);
            }
            mHistory.Add(Item);
            if (mHistory.Count >= MaxHistoryCount)
            {
                mHistory.RemoveAt(0);
            }
        }
        /// <summary>
        /// Records the current title, layout and page, then points the current index at that new
        /// last entry.
        /// </summary>
        private void AddCurrentToHistory()
        {
            AddHistoryItem(mTitle, mCurrentLayout, mTopmostPage);

            mCurrentHistoryIndex = mHistory.Count - 1;
        }
        /// <summary>
        /// The layout is stored as its OuterXml string, so later changes to the live document do
        /// not reach the entry. LoadViewer(HistoryItem) parses the string again. A null title is
        /// stored as "&lt;un-named&gt;".
        /// </summary>
        private void AddHistoryItem(string Title, XmlDocument Layout, Page p)
        {
            Layout.PreserveWhitespace = true;

            HistoryItem lItem = null;
            if (Title == null)
            {
                Title = "<un-named>";
            }
            Title.ToLower();
            string lLayout = Layout.OuterXml;
            int i = mHistory.Count - 1;
            // Forward entries are cut before appending. For example, 4 entries with the current
            // index at 1 gives i=3 and RemoveRange(2, 2), which keeps entries 0 and 1. With an
            // index of -1, every entry is removed.
            if (mCurrentHistoryIndex < i)
            {
                mHistory.RemoveRange(mCurrentHistoryIndex + 1, i - mCurrentHistoryIndex);
            }

            // Create a new history item
            lItem = new HistoryItem(Title, lLayout, p);

            // And add it
            mHistory.Add(lItem);
            if (mHistory.Count >= MaxHistoryCount)
            {
                mHistory.RemoveAt(0);
            }
        }
        /// <summary>
        /// Removes every entry whose page has the same DataId as p, so p must not be null. If the
        /// current entry itself is removed, the index keeps its value and now refers to the entry
        /// that followed it.
        /// </summary>
        public void ClearHistoryForPage(Page p)
        {
            int lIndex = 0;
            // The index only advances when nothing was removed, so adjacent entries for the same
            // page are all dropped. Entries with a null Page are kept. The current index moves
            // back with each entry removed before it.
            while (lIndex < mHistory.Count)
            {
                if (mHistory[lIndex].Page != null && mHistory[lIndex].Page.DataId == p.DataId)
                {
                    mHistory.RemoveAt(lIndex);
                    if (lIndex < mCurrentHistoryIndex)
                        mCurrentHistoryIndex--;
                }
                else
                {
                    lIndex++;
                }
            }
        }
        public int CurrentHistoryIndex { get { return mCurrentHistoryIndex; } }
        /// <summary>
        /// A negative current index is read as sitting past the end, so the last entry is loaded.
        /// Otherwise the entry just before the current one is loaded. Example: with the current
        /// index at 0, lIndex is -1 and the method returns false. LoadViewer(HistoryItem) then
        /// moves the current index to the loaded entry.
        /// </summary>
        public bool NavigateBack()
        {
            if (mHistory.Count == 0)
            {
                return false;
            }
            int lIndex;
            if (CurrentHistoryIndex < 0)
            {
                lIndex = mHistory.Count - 1;
            }
            else
            {
                lIndex = CurrentHistoryIndex - 1;
            }
            if (lIndex < 0)
            {
                return false;
            }
            if (CheckCanNavigate(mHistory[lIndex]))
            {
                LoadViewer(mHistory[lIndex]);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Loads the entry after the current one. Example: with 3 entries and the current index at
        /// 2, lIndex is 3 and the method returns false. CheckCanNavigate can refuse either
        /// direction.
        /// </summary>
        public bool NavigateForward()
        {
            int lIndex;
            if (CurrentHistoryIndex < 0)
            {
                lIndex = mHistory.Count - 1;
            }
            else
            {
                lIndex = CurrentHistoryIndex + 1;
            }
            if (lIndex >= mHistory.Count)
            {
                return false;
            }
            if (CheckCanNavigate(mHistory[lIndex]))
            {
                LoadViewer(mHistory[lIndex]);
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
        #region Search

        /// <summary>
        /// Adds up the selected-page counts of every PageSearch stored under "Search". The foreach
        /// cast throws if any stored value is not a PageSearch.
        /// </summary>
        public int GetSelectedPagesCount()
        {
            int lCount = 0;
            foreach (PageSearch s in GetExtraPageValues("Search"))
            {
                lCount += s.GetSelectedPageCount();
            }
            return lCount;
        }
        /// <summary>
        /// Combines the selected results of all current searches into one reader over mDatabase.
        /// </summary>
        public SqlCeDataReader GetSelectedPagesReader()
        {
            return PageSearch.GetCombinedSelectedSearchResultsReader(mDatabase, GetPageSearches());
        }
        public PageSearch[] GetPageSearches()
        {
            object[] lSearches = GetExtraPageValues("Search");
            PageSearch[] lRet = new PageSearch[lSearches.Length];
            // Array.CopyTo fills the typed array and throws InvalidCastException if any stored
            // value is not a PageSearch.
            lSearches.CopyTo(lRet, 0);
            return lRet;
        }
        public bool HasSearchLayout
        {
            // GetElementsByTagName searches all descendants, so a Search element at any depth of
            // the layout counts.
            get { return mCurrentLayout != null && mCurrentLayout.GetElementsByTagName("Search").Count > 0; }
        }

        #endregion

        #region Load

        /// <summary>
        /// Replaces the display with a "Loading..." line. Application.DoEvents handles pending
        /// messages so the text is painted before a long load blocks the thread.
        /// </summary>
        public void DisplayWorkingMessage()
        {
            Display.ClearElements();
            Display.AddBreakElement();
            Display.AddTextElement("\r\n\r\n\r\nLoading...", null, false);
            Display.RefreshDisplay();
            Application.DoEvents();
        }
        /// <summary>
        /// Escapes the message for an attribute, formats it into MESSAGE_LAYOUT and loads the
        /// result like any other layout, so the message also becomes a history entry.
        /// </summary>
        public void LoadViewerMessage(string Message)
        {
            SaveData();
            XmlDocument lMessageDoc = new XmlDocument();
            lMessageDoc.PreserveWhitespace = true;
            lMessageDoc.LoadXml(string.Format(MESSAGE_LAYOUT, ConvertStringToAttribute(Message), "Message"));
            LoadViewer(lMessageDoc);
        }

        #endregion

        /// <summary>
        /// Parses the stored layout again and renders it without adding a new entry. If this exact
        /// object is still in the list, matched by reference, the current index moves to it.
        /// Otherwise the item is appended.
        /// </summary>
        public void LoadViewer(HistoryItem History)
        {
            // Create the minimal layout from the history
            XmlDocument lLayout = new XmlDocument();
            lLayout.PreserveWhitespace = true;
            lLayout.LoadXml(History.Layout);
            LoadViewer(lLayout, false);
            for (int i = 0; i < mHistory.Count; i++)
            {
                if (object.ReferenceEquals(mHistory[i], History))
                {
                    mCurrentHistoryIndex = i;
                    return;
                }
            }

            AddHistoryItem(History);
        }
        /// <summary>
        /// Whitespace is preserved before parsing because LoadViewerDisplay throws for a layout
        /// that does not preserve it.
        /// </summary>
        public void LoadViewer(string XmlLayout)
        {
            XmlDocument lLayout = new XmlDocument();
            lLayout.PreserveWhitespace = true;
            lLayout.LoadXml(XmlLayout);
            LoadViewer(lLayout);
        }
        /// <summary>
        /// Always records history. A caller-built document must already have PreserveWhitespace set
        /// before it was loaded.
        /// </summary>
        public void LoadViewer(XmlDocument Layout)
        {
            LoadViewer(Layout, true);
        }
        /// <summary>
        /// Order of work: save pending edits, find the SourcePage, reset the scroll and clear the
        /// old page state, take the new layout, check and register the page, then render and raise
        /// Navigated. Any exception, including a malformed SourcePage Guid, is shown in a message
        /// box and not rethrown. End always runs.
        /// </summary>
        private void LoadViewer(XmlDocument Layout, bool AddToHistory)
        {
            try
            {
                try
                {
                    mDatabase.Begin();
                    SaveData();

                    string lPageDataIdStr = Layout.DocumentElement.GetAttribute("SourcePage");
                    Page lPage = null;
                    if (!string.IsNullOrEmpty(lPageDataIdStr))
                    {
                        lPage = mDatabase.RequestPage(new Guid(lPageDataIdStr));
                    }
                    Display.ResetScroll();
                    ClearTopmostPage();
                    ClearViewerFields();
                    ClearPageReferences();

                    // The layout is taken before the existence check. When the page is missing,
                    // LoadViewerMessage then replaces it with the message layout.
                    mCurrentLayout = Layout;
                    if (lPage != null)
                    {
                        if (!lPage.CheckExists())
                        {
                            LoadViewerMessage("The page you are trying to navigate to no longer exists.  It may have been deleted in another view.  Try refreshing the source view.");
                            return;
                        }
                        SetTopmostPage(lPage);
                        SetPermissions();
                        lPage.MarkAccessed();
                        mDatabase.AddRecentPage(lPage);
                    }
                    LoadViewerDisplay(AddToHistory);
                    CallViewerNofication(ViewerAction.Navigated, null);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "An error occured in loading page");
                }
            }
            finally
            {
                mDatabase.End();
            }
        }
        private void LoadViewerDisplay()
        {
            LoadViewerDisplay(true);
        }
        /// <summary>
        /// Rebuilds every display element from mCurrentLayout. The view names handed to SetupView
        /// and AddNode are the comma-split View attribute plus the database type, ReadOnly or
        /// WriteEnabled, Mobile, LandscapeScreen or PortraitScreen, and an empty string.
        /// </summary>
        private void LoadViewerDisplay(bool AddToHistory)
        {
            if (!mCurrentLayout.PreserveWhitespace)
            {
                throw new Exception("Xml Layout document must have whitespace preserved");
            }
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The focused index is kept across the rebuild. Afterwards it walks back to the
                // nearest focusable element, or falls back to the first focusable visible one, so
                // focus stays near its old place.
                int lSelectedIndex = Display.GetFocusElementIndex();
                DisplayElementTagInfo lInfo;
                if (lSelectedIndex >= 0)
                {
                    lInfo = Display.GetPageElement(lSelectedIndex).Tag as DisplayElementTagInfo;
                    if (lInfo != null)
                    {
                        XmlElement lXmlElement = lInfo.XmlElement;
                    }
                }
                mNeedsRefresh = false;
                Display.ClearElements();
                List<string> lViews = new List<string>(5);
                foreach (string lStr in mCurrentLayout.DocumentElement.GetAttribute("View").Split(','))
                {
                    lViews.Add(lStr);
                }
                lViews.Add(mDatabase.Config.DatabaseType.ToString());
                if (mDatabase.IsReadOnly || !AllowPageEditing)
                {
                    lViews.Add("ReadOnly");
                }
                else
                {
                    lViews.Add("WriteEnabled");
                }
                lViews.Add("Mobile");
                if (Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height)
                {
                    lViews.Add("LandscapeScreen");
                }
                else
                {
                    lViews.Add("PortraitScreen");
                }
                lViews.Add("");
                SetupView(lViews);
                AddNode(mTopmostPage, mCurrentLayout.DocumentElement, lViews);
                // The title comes from the layout's Description attribute, or from the topmost
                // page's name when that is empty.
                mTitle = mCurrentLayout.DocumentElement.GetAttribute("Description");
                if (string.IsNullOrEmpty(mTitle) && mTopmostPage != null)
                {
                    mTitle = mTopmostPage.Name;
                }

                Display.RefreshDisplay();

                while (lSelectedIndex >= 0 && !Display.IsElementFocusable(lSelectedIndex))
                {
                    lSelectedIndex--;
                }
                if (lSelectedIndex < 0)
                {
                    lSelectedIndex = Display.FindFirstFocusableVisibleElementIndex();
                }
                if (lSelectedIndex >= 0)
                {
                    Display.SetElementFocus(lSelectedIndex, true);
                }

                RefreshCategoriesButtonText();
                RefreshTemplateButtonText();
                // History is recorded only after rendering succeeds, because an exception jumps to
                // the catch first. mExtraLoadValues is cleared after every load, whether it
                // succeeds or fails.
                if (AddToHistory)
                {
                    AddCurrentToHistory();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "An error occured in loading page");
            }
            finally
            {
                if (mExtraLoadValues != null)
                {
                    mExtraLoadValues.Clear();
                }
                 Program.CheckMemory();
                 Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Shows the loading message, then loads the page's own layout document through the public
        /// XmlDocument overload, which records history. A null or deleted page shows a message
        /// layout instead.
        /// </summary>
        public void LoadViewer(Page Page)
        {
            try
            {
                mDatabase.Begin();
                SaveData();
                DisplayWorkingMessage();
                if (Page == null || !Page.CheckExists())
                {
                    LoadViewerMessage("The page you are trying to navigate to no longer exists.  " +
                        "It may have been deleted in another view.  Try refreshing the source view.");
                }
                else
                {
                    Display.ResetScroll();
                    LoadViewer(Page.GetLayoutDocument(true));
                }
            }
            finally
            {
                mDatabase.End();
            }
        }
        public XmlDocument CurrentLayout { get { return mCurrentLayout; } }
        public Page TopmostPage { get { return mTopmostPage; } }

        /// <summary>
        /// Elements whose XML name starts with "Edit", or that have no Action attribute, report a
        /// value change. All other elements run their action.
        /// </summary>
        private void Display_ElementChanged(string ElementName, Control AssociatedControl, object ElementTag)
        {
            DisplayElementTagInfo lInfo = (DisplayElementTagInfo)ElementTag;
            if (lInfo.XmlElement.Name.StartsWith("Edit") ||
                    lInfo.XmlElement.GetAttribute("Action") == "")
            {
                SignalChange(ElementName, lInfo.Field, lInfo.Page, lInfo.XmlElement);
            }
            else
            {
                SignalAction(ElementName, lInfo.Field, lInfo.Page, lInfo.XmlElement);
            }
        }
        private void Display_ElementClicked(string ElementName, Control AssociatedControl, object ElementTag)
        {
            DisplayElementTagInfo lInfo = (DisplayElementTagInfo)ElementTag;
            // The element name is parsed case-insensitively, and Enum.Parse throws for names that
            // are not PageElementType members. EditFile opens the binary menu unless Menu is
            // "false" in any case, File does nothing, and every other type runs its action.
            switch ((PageElementType)Enum.Parse(typeof(PageElementType), lInfo.XmlElement.Name, true))
            {
                case PageElementType.EditFile:
                    if (lInfo != null && lInfo.Field != null &&
                            lInfo.XmlElement.GetAttribute("Menu").ToLower() != "false")
                    {
                        ShowBinaryMenu(ElementName);
                    }
                    break;
                case PageElementType.File:
                    break;
                default:
                    SignalAction(ElementName, lInfo.Field, lInfo.Page, lInfo.XmlElement);
                    break;
            }
        }
        private void Display_ElementEnter(string ElementName, Control AssociatedControl, object ElementTag)
        {
            // The focused element name is kept until RefreshViewer clears it.
            mFocusedElement = ElementName;
            DisplayElementTagInfo lInfo = (DisplayElementTagInfo)ElementTag;
            SignalFocusChange(ElementName, lInfo.Field, lInfo.Page, lInfo.XmlElement, true);
        }
        private void Display_ElementLeave(string ElementName, Control AssociatedControl, object ElementTag)
        {
            DisplayElementTagInfo lInfo = (DisplayElementTagInfo)ElementTag;
            SignalFocusChange(ElementName, lInfo.Field, lInfo.Page, lInfo.XmlElement, false);
        }
        private void CloseBt_Click(object sender, EventArgs e)
        {
            // Closing is only requested through a WantClose notification; the control is not
            // closed here.
            CallViewerNofication(ViewerAction.WantClose, null);
        }
    }
}
