/*
 * Runs the command behind a link, button or field that the user activates in the displayed page.
 * The command name comes from the element's Action attribute. When that attribute is empty, it is
 * inferred from the element's tag name and, for search controls, from the element id. Pending
 * edits are saved first, and the switch then reads or changes the database, the current layout's
 * View attribute, the page selection or the search element's attributes. Most branches end by
 * reloading or refreshing the viewer or by opening a page or layout. The whole call sits in one
 * mDatabase.Begin/End bracket, and any exception is shown in a message box rather than passed to
 * the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Data.SqlServerCe;

namespace RenriLix
{
    /// <summary>
	/// This is the main control of the application.  Without it nothing happens.
	/// </summary>
	public partial class DataViewerControl : System.Windows.Forms.UserControl, IDisposable
    {
        #region User Interface Event Handlers

        /// <summary>
        /// Entry point for element actions. PageElementId is the id of the element that fired,
        /// Field is not read here, ActivePage is the page the element belongs to (it may be null
        /// for some actions), and Element is the layout XML node that carries the Action, View,
        /// Filter, Block, SearchId and similar attributes. Several branches write to Element or to
        /// the current layout, so these changes remain in the layout the viewer later reloads.
        /// </summary>
        public void SignalAction(string PageElementId, Data.Field Field, Data.Page ActivePage, XmlElement Element)
		{
			try
			{
                // Opens the outer database bracket. The finally at the end of the method calls End
                // on every exit path, including the early return when saving fails and any
                // exception. Several cases open a further Begin/End pair inside it.
                mDatabase.Begin();

                // GetAttribute returns an empty string, not null, when the attribute is absent, so
                // the comparison with "" below is how an element with no explicit Action is
                // detected.
                string sAction = Element.GetAttribute("Action");
                // An element with no Action gets a default picked from its lowercased tag name.
                // For example, an EditDate element maps to BrowseDate, and any tag not listed maps
                // to NavigateToActivePage. A search or searchbox element whose id matches none of
                // the known ids leaves sAction empty.
                if (sAction == "")
                    switch (Element.Name.ToLower())
                    {
                        case "editdate": sAction = Data.PageFieldAction.BrowseDate.ToString(); break;
                        case "edittime": sAction = Data.PageFieldAction.BrowseTime.ToString(); break;
                        case "editdatetime": sAction = Data.PageFieldAction.BrowseDateAndTime.ToString(); break;
                        case "search":
                            // Search elements are told apart by id: the first, previous, next and
                            // last paging links each map to the matching block move. These case
                            // labels are constants, so the id must match exactly.
                            switch (PageElementId)
                            {
                                case SEARCH_FIRST_LINK_NAME: sAction = Data.PageFieldAction.FirstSearchBlock.ToString(); break;
                                case SEARCH_PREV_LINK_NAME: sAction = Data.PageFieldAction.PrevSearchBlock.ToString(); break;
                                case SEARCH_NEXT_LINK_NAME: sAction = Data.PageFieldAction.NextSearchBlock.ToString(); break;
                                case SEARCH_LAST_LINK_NAME: sAction = Data.PageFieldAction.LastSearchBlock.ToString(); break;
                            }
                            break;
                        case "searchbox":
                            switch (PageElementId)
                            {
                                case SEARCH_NOW_BUTTON: sAction = Data.PageFieldAction.SearchNow.ToString(); break;
                                case SEARCH_TOGGLEADVANCEDOPTIONS: sAction = Data.PageFieldAction.ToggleAdvancedSearchOptions.ToString(); break;
                                default:
                                    // Option menu ids are built with a prefix, so only the ending
                                    // is compared. Any searchbox id that ends with the menu suffix
                                    // opens the search box options menu.
                                    if (PageElementId.EndsWith(SEARCH_SEARCHOPTIONSMENU))
                                        sAction = Data.PageFieldAction.SearchBoxOptionsMenu.ToString();
                                    break;
                            }
                            break;
                        case "searchoptionvalue":
                            // A search option value whose id ends with the browse-type suffix gets
                            // that suffix cut off. The later SearchFieldOptionsMenu branch then
                            // receives the id of the field itself, not the id of the browse
                            // control.
                            if (PageElementId.EndsWith(SEARCH_TEXTFIELDBROWSETYPE))
                            {
                                sAction = Data.PageFieldAction.SearchFieldOptionsMenu.ToString();
                                PageElementId = PageElementId.Substring(0, PageElementId.Length - SEARCH_TEXTFIELDBROWSETYPE.Length);
                            }
                            break;
                        case "editchoice": sAction = Data.PageFieldAction.EditDataList.ToString(); break;
                        default: sAction = Data.PageFieldAction.NavigateToActivePage.ToString(); break;
                    }

                // Case-insensitive parse of the action name into the enum. An unknown name, or the
                // empty string left by an unmatched search id, makes Enum.Parse throw. The outer
                // catch then shows the message, and nothing has been saved yet because the parse
                // runs before SaveData.
                Data.PageFieldAction nParsedAction = (Data.PageFieldAction)Enum.Parse(typeof(Data.PageFieldAction), sAction, true);

                // Pending edits are saved before any action runs. If saving reports failure, the
                // action is dropped, and the outer finally still closes the database bracket.
                if (!this.SaveData())
                    return;

                switch (nParsedAction)
				{
                    // Actions that belong to a specific page are skipped when no active page was
                    // passed in; this applies to the binary menu, external references and phone
                    // call.
                    case Data.PageFieldAction.BinaryMenu:
                        if (ActivePage != null)
                            this.ShowBinaryMenu(PageElementId);
                        break;

                    case Data.PageFieldAction.OpenExternalReferences:
                        if (ActivePage != null)
                        {
                            OpenExternalReferencesDlg oDlg = new OpenExternalReferencesDlg(ActivePage);
                            oDlg.ShowDialog();
                        }
                        break;
                    case Data.PageFieldAction.MakePhoneCall:
                        if (ActivePage != null)
                            MakePhoneCall(ActivePage);
                        break;

                    case Data.PageFieldAction.OpenRecentPageMenu:
                        this.ShowOpenRecentPageMenu(PageElementId, Element);
                        break;

                    case Data.PageFieldAction.LinkRecentPageMenu:
                        // Every branch that edits data repeats the same gate. A read-only database
                        // shows one message, disallowed editing shows another, and only when both
                        // checks pass does the work run. The read-only check comes first, so it
                        // wins when both apply.
                        if (this.mDatabase.IsReadOnly)
                            MessageBox.Show("This Database is Read Only.", "Read Only");
                        else if (!this.AllowPageEditing)
                            MessageBox.Show("Editing is not currently allowed", "Editing not allowed");
                        else
                            this.ShowLinkRecentPageMenu(PageElementId, Element);
                        break;

                    case Data.PageFieldAction.EditDataList:
                        if (this.mDatabase.IsReadOnly)
                            MessageBox.Show("This Database is Read Only.", "Read Only");
                        else if (!this.AllowPageEditing)
                            MessageBox.Show("Editing is not currently allowed", "Editing not allowed");
                        else
                        {
                            // The list name comes from the element's List attribute. A name that
                            // GetDataList does not resolve returns null, and then nothing happens.
                            Data.DataList oList = this.mDatabase.GetDataList(Element.GetAttribute("List"));
                            if (oList != null)
                            {
                                EditOneListDlg oDlg = new EditOneListDlg(oList);
                                // The display is reloaded only when the list dialog is confirmed
                                // with OK. If the dialog is cancelled, the current view is left as
                                // it is.
                                if (oDlg.ShowDialog() == DialogResult.OK)
                                {
                                    this.LoadViewerDisplay();
                                }
                            }
                        }
                        break;

                    case Data.PageFieldAction.CreateOpenPageLinkedToSelected:
                        if (this.mDatabase.IsReadOnly)
                            MessageBox.Show("This Database is Read Only.", "Read Only");
                        else if (!this.AllowPageEditing)
                            MessageBox.Show("Editing is not currently allowed", "Editing not allowed");
                        else
                        {
                            // A page list is built from the current selection, so it needs at
                            // least one selected page. The break inside the else block leaves the
                            // whole switch case.
                            if (this.GetSelectedPagesCount() <= 0)
                            {
                                MessageBox.Show("No pages have been selected.");
                                break;
                            }

                            try
                            {
                                // The wait cursor is reset in the matching finally, even if page
                                // creation throws.
                                Cursor.Current = Cursors.WaitCursor;

                                // GetSearchElement finds the search element tied to this element.
                                // If it returns null, nothing is created and the cursor is simply
                                // restored.
                                XmlElement oSearchElement = GetSearchElement(Element);
                                if (oSearchElement != null)
                                {
                                    // The page type name may contain field placeholders, which are
                                    // filled from the active page. An empty result falls back to
                                    // "Page List". A name that GetPageType cannot resolve falls
                                    // back to the database default page type.
                                    string sPageType = GetFieldFillableString(ActivePage, Element.GetAttribute("PageType"));
                                    if (sPageType == "")
                                        sPageType = "Page List";

                                    Data.Page oPageType = mDatabase.GetPageType(sPageType);
                                    if (oPageType == null)
                                        oPageType = mDatabase.DefaultPageType;

                                    Data.Page oNewPageList = mDatabase.CreateNewPage(Data.PagePurpose.User, oPageType);
                                    if (oNewPageList != null)
                                    {
                                        // A layout written inside the element's XML takes
                                        // priority. Without one, the built-in page list layout is
                                        // applied only when the default page type is in use. For
                                        // any other page type, SetLayout is not called here.
                                        string sLayoutFromStyle = Element.InnerXml;
                                        if (sLayoutFromStyle != "")
                                            oNewPageList.SetLayout(sLayoutFromStyle);
                                        else if (oPageType == mDatabase.DefaultPageType)
                                            oNewPageList.SetLayout(LAYOUT_FOR_PAGE_LIST);

                                        // The three-argument GetField is called with true on each
                                        // of these fields before SetValue. The new list is given a
                                        // placeholder subject and a page size of 20 items.
                                        oNewPageList.GetField("Subject", "", true).SetValue("New Page List", Data.PageFieldType.Text);
                                        oNewPageList.GetField("ItemsPerPage", "", true).SetValue("20", Data.PageFieldType.Number);

                                        // Each selected page id is read from column 0 of the
                                        // reader and linked to the new list. The using block
                                        // disposes the reader once the loop ends or throws.
                                        using (SqlCeDataReader oSelectedPages = GetSelectedPagesReader())
                                            while (oSelectedPages.Read())
                                                oNewPageList.LinkPage(oSelectedPages.GetGuid(0));

                                        // The new list is opened in a new view through a
                                        // configuration layout built from a format constant that
                                        // contains the new page's id. PreserveWhitespace keeps the
                                        // line breaks in the layout text when it is parsed.
                                        XmlDocument oNavigateLayout = new XmlDocument();
                                        oNavigateLayout.PreserveWhitespace = true;
                                        oNavigateLayout.LoadXml(string.Format(LAYOUT_FOR_INITIAL_CONFIGURE_PAGE_LIST, oNewPageList.DataId.ToString()));

                                        this.OpenNewOrNavigate(true, oNavigateLayout);
                                    }
                                }
                            }
                            finally
                            {
                                Cursor.Current = Cursors.Default;
                            }
                        }
                        break;

                    case Data.PageFieldAction.CreateLinkedPageMenu:
                        if (this.mDatabase.IsReadOnly)
                            MessageBox.Show("This Database is Read Only.", "Read Only");
                        else if (!this.AllowPageEditing)
                            MessageBox.Show("Editing is not currently allowed", "Editing not allowed");
                        else
                            this.ShowCreateLinkedPageMenu(PageElementId, Element);
                        break;

                    case Data.PageFieldAction.CreatePageMenu:
                        if (this.mDatabase.IsReadOnly)
                            MessageBox.Show("This Database is Read Only.", "Read Only");
                        else if (!this.AllowPageEditing)
                            MessageBox.Show("Editing is not currently allowed", "Editing not allowed");
                        else
                            this.ShowCreatePageMenu(PageElementId, Element);
                        break;

                    // At this point PageElementId has already lost the browse-type suffix removed
                    // when the action was inferred.
                    case Data.PageFieldAction.SearchFieldOptionsMenu:
                        // Text and choice fields get the text options menu. Dates and times share
                        // the compare menu with true, and numbers use it with false. Any other type
                        // shows no menu.
                        switch(Element.GetAttribute("Type").ToLower())
                        {
                            case "edittext":
                            case "edittextlines":
                            case "edittextlinesbig":
                            case "editchoice":
                                this.ShowSearchOptionsMenu(PageElementId, Element);
                                break;

                            case "editdate":
                            case "edittime":
                            case "editdatetime":
                                this.ShowCompareSearchOptionsMenu(PageElementId, Element, true);
                                break;

                            case "editnumber":
                                this.ShowCompareSearchOptionsMenu(PageElementId, Element, false);
                                break;
                        }
                        break;

                    case Data.PageFieldAction.SaveSearch:
                        if (this.mDatabase.IsReadOnly)
                            MessageBox.Show("This Database is Read Only.", "Read Only");
                        else if (!this.AllowPageEditing)
                            MessageBox.Show("Editing is not currently allowed", "Editing not allowed");
                        else
                        {
                            try
                            {
                                Cursor.Current = Cursors.WaitCursor;

                                // Saving a search follows the same steps as creating a page list.
                                // It uses the same search element lookup and the same page type
                                // fallback, here with "Saved Search" as the default name, and the
                                // same choice of layout.
                                XmlElement oSearchElement = GetSearchElement(Element);
                                if (oSearchElement != null)
                                {
                                    string sPageType = GetFieldFillableString(ActivePage, Element.GetAttribute("PageType"));
                                    if (sPageType == "")
                                        sPageType = "Saved Search";

                                    Data.Page oPageType = mDatabase.GetPageType(sPageType);
                                    if (oPageType == null)
                                        oPageType = mDatabase.DefaultPageType;

                                    Data.Page oNewSavedSearch = mDatabase.CreateNewPage(Data.PagePurpose.User, oPageType);
                                    if (oNewSavedSearch != null)
                                    {
                                        // The filter stored in the new page is the search
                                        // element's Filter attribute with placeholders filled from
                                        // the active page. It is copied as it stands at the moment
                                        // of saving, not linked to the search.
                                        string sFilterFromStyle = GetFieldFillableString(ActivePage, oSearchElement.GetAttribute("Filter"));

                                        string sLayoutFromStyle = Element.InnerXml;
                                        if (sLayoutFromStyle != "")
                                            oNewSavedSearch.SetLayout(sLayoutFromStyle);
                                        else if (oPageType == mDatabase.DefaultPageType)
                                            oNewSavedSearch.SetLayout(LAYOUT_FOR_SAVED_SEARCH);

                                        oNewSavedSearch.GetField("Subject", "", true).SetValue("New Saved Search", Data.PageFieldType.Text);
                                        oNewSavedSearch.GetField("Filter", "", true).SetValue(sFilterFromStyle, Data.PageFieldType.Text);
                                        // Saved searches start with 10 items per page, while page
                                        // lists start with 20. The new page is then opened in a
                                        // new view through its configuration layout.
                                        oNewSavedSearch.GetField("ItemsPerPage", "", true).SetValue("10", Data.PageFieldType.Number);

                                        XmlDocument oNavigateLayout = new XmlDocument();
                                        oNavigateLayout.PreserveWhitespace = true;
                                        oNavigateLayout.LoadXml(string.Format(LAYOUT_FOR_INITIAL_CONFIGURE_SAVED_SEARCH, oNewSavedSearch.DataId.ToString()));

                                        this.OpenNewOrNavigate(true, oNavigateLayout);
                                    }
                                }
                            }
                            finally
                            {
                                Cursor.Current = Cursors.Default;
                            }
                        }
                        break;

                    case Data.PageFieldAction.NavigateToPageOfId:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            // The PageId attribute is parsed as a Guid. An empty or malformed
                            // value makes the Guid constructor throw, and the outer catch reports
                            // it. The result of RequestPage replaces the current view (false means
                            // navigate, not open new).
                            OpenNewOrNavigate(false, mDatabase.RequestPage(new Guid(Element.GetAttribute("PageId"))));
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.AddActiveView:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;

                            // View actions work on the current layout's root element. Without a
                            // current layout they do nothing but restore the cursor.
                            if (this.mCurrentLayout != null)
                            {
                                string sNewViewToAdd = Element.GetAttribute("View");

                                string sCurrentLayoutView = this.mCurrentLayout.DocumentElement.GetAttribute("View");
                                // The View attribute is treated as a comma-separated list. For
                                // example, "List,Detail" becomes ["List","Detail"]. Adding
                                // "Detail" again changes nothing, while adding "Summary" produces
                                // "List,Detail,Summary".
                                List<string> lsViewsFormCurrentLayout = new List<string>(sCurrentLayoutView.Split(new char[] { ',' }));

                                if (!lsViewsFormCurrentLayout.Contains(sNewViewToAdd))
                                    lsViewsFormCurrentLayout.Add(sNewViewToAdd);


                                StringBuilder oNewListOfViews = new StringBuilder(lsViewsFormCurrentLayout.Count * MaxHistoryCount);// Assume up to X per layout name, the most we keep track of

                                // The views are joined back with commas: the first item on its
                                // own, then a comma before each following item. This rebuilds the
                                // attribute in the same format it was split from.
                                if (lsViewsFormCurrentLayout.Count > 0)
                                {
                                    oNewListOfViews.Append(lsViewsFormCurrentLayout[0]);
                                    for (int nViewIndex = 1; nViewIndex < lsViewsFormCurrentLayout.Count; nViewIndex++)
                                    {
                                        oNewListOfViews.Append(",");
                                        oNewListOfViews.Append(lsViewsFormCurrentLayout[nViewIndex]);
                                    }
                                }

                                this.mCurrentLayout.DocumentElement.SetAttribute("View", oNewListOfViews.ToString());

                                // The selection is cleared before the layout is reloaded with its
                                // changed View attribute. The same happens when a view is removed
                                // or set.
                                this.ClearSelectedPages();

                                LoadViewerDisplay();
                            }
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.RemoveActiveView:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;

                            if (this.mCurrentLayout != null)
                            {
                                string sViewToRemove = Element.GetAttribute("View");

                                string sCurrentLayoutView = this.mCurrentLayout.DocumentElement.GetAttribute("View");
                                List<string> lsViewsFormCurrentLayout = new List<string>(sCurrentLayoutView.Split(new char[] { ',' }));

                                // List.Remove drops only the first matching entry and leaves the
                                // list unchanged when the view is not present. For example,
                                // removing "Detail" from "List,Detail,Summary" leaves
                                // "List,Summary".
                                lsViewsFormCurrentLayout.Remove(sViewToRemove);


                                StringBuilder oNewListOfViews = new StringBuilder(lsViewsFormCurrentLayout.Count * MaxHistoryCount);// Assume up to X per layout name, the most we keep track of

                                if (lsViewsFormCurrentLayout.Count > 0)
                                {
                                    oNewListOfViews.Append(lsViewsFormCurrentLayout[0]);
                                    for (int nViewIndex = 1; nViewIndex < lsViewsFormCurrentLayout.Count; nViewIndex++)
                                    {
                                        oNewListOfViews.Append(",");
                                        oNewListOfViews.Append(lsViewsFormCurrentLayout[nViewIndex]);
                                    }
                                }

                                this.mCurrentLayout.DocumentElement.SetAttribute("View", oNewListOfViews.ToString());

                                this.ClearSelectedPages();

                                LoadViewerDisplay();
                            }
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.SetActiveView:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;

                            if (this.mCurrentLayout != null)
                            {
                                string sViewToSet = Element.GetAttribute("View");

                                // Setting the view replaces the whole View attribute with the
                                // element's View value. Removing a single entry, as the branch
                                // above does, leaves the others in place.
                                this.mCurrentLayout.DocumentElement.SetAttribute("View", sViewToSet);

                                this.ClearSelectedPages();

                                LoadViewerDisplay();
                            }
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.ReloadView:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;

                            // ReloadView calls LoadViewerDisplay, RefreshView calls RefreshViewer
                            // with no arguments, and ReloadPage calls RefreshViewer(true). The
                            // cursor handling is the same in all three.
                            this.LoadViewerDisplay();
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.RefreshView:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            this.RefreshViewer();
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.ReloadPage:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;

                            this.RefreshViewer(true);
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.FirstSearchBlock:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;

                            // Block numbers start at 0. The Block attribute is written on the
                            // element that fired the action, and then the display is reloaded.
                            // Focus returns to the clicked link, so repeated paging keeps working
                            // from the keyboard.
                            Element.SetAttribute("Block", "0");
                            this.LoadViewerDisplay();

                            this.Display.SetElementFocus(PageElementId);
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.LastSearchBlock:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;

                            // Jumping to the last block needs the search id stored on the element.
                            // GetPageSearch is asked for that search, and the last index is
                            // BlockCount minus one. For example, 5 blocks give Block "4". A search
                            // with 0 blocks gives -1, and then nothing changes.
                            if (Element.GetAttribute("SearchId") != "")
                            {
                                Data.PageSearch oTheSearch = GetPageSearch(Int32.Parse(Element.GetAttribute("SearchId")), false);
                                if (oTheSearch != null)
                                {
                                    int nBlock = oTheSearch.BlockCount - 1;
                                    if (nBlock >= 0)
                                    {
                                        Element.SetAttribute("Block", nBlock.ToString());
                                        this.LoadViewerDisplay();
                                        this.Display.SetElementFocus(PageElementId);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.PrevSearchBlock:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;

                            // A missing Block attribute counts as block 0. The value is lowered by
                            // one but never below 0, so "3" becomes "2" and "0" stays "0".
                            // Int32.Parse throws on a value that is not a number.
                            int nBlock = 0;
                            if (Element.GetAttribute("Block") != "")
                                nBlock = Int32.Parse(Element.GetAttribute("Block"));

                            if (nBlock > 0)
                                nBlock--;

                            Element.SetAttribute("Block", nBlock.ToString());
                            this.LoadViewerDisplay();
                            this.Display.SetElementFocus(PageElementId);
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.NextSearchBlock:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;

                            int nBlock = 0;
                            if (Element.GetAttribute("Block") != "")
                                nBlock = Int32.Parse(Element.GetAttribute("Block"));

                            // Moving to the next block only adds one. For example, "2" becomes
                            // "3", and an absent attribute becomes "1". The reload that follows
                            // runs without comparing the new value to the block count.
                            nBlock++;

                            Element.SetAttribute("Block", nBlock.ToString());
                            this.LoadViewerDisplay();
                            this.Display.SetElementFocus(PageElementId);
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.SearchBoxOptionsMenu:
                        this.ShowSearchBoxOptionsMenu(PageElementId, Element);
                        break;

                    case Data.PageFieldAction.ToggleAdvancedSearchOptions:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            // This lookup passes SearchBox as the element type. The ShowAdvanced
                            // flag toggles between "true" and empty: an empty value becomes
                            // "true", and any other value becomes empty.
                            XmlElement oSearchElement = GetSearchElement(Element, Data.PageElementType.SearchBox);
                            if (oSearchElement != null)
                            {
                                oSearchElement.SetAttribute("ShowAdvanced", oSearchElement.GetAttribute("ShowAdvanced") == "" ? "true" : "");
                                LoadViewerDisplay();
                            }
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.SearchNow:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            XmlElement oSearchElement = GetSearchElement(Element);
                            if(oSearchElement != null)
                            { 
                                // A Filter attribute of "@name", in any case, is replaced by the
                                // active page's name in parentheses. For example, a page named
                                // Projects gives "(Projects)". If the page no longer exists, the
                                // filter becomes empty. An empty filter leaves the search
                                // element's own Filter attribute as it was.
                                string sFilter = Element.GetAttribute("Filter");

                                if(sFilter.ToLower() == "@name")
                                    if(ActivePage.CheckExists())
                                        sFilter = "(" + ActivePage.Name + ")";
                                    else
                                        sFilter = "";

                                if(sFilter != "")
                                    oSearchElement.SetAttribute("Filter", sFilter);

                                // The search runs only when the filter, after placeholders are
                                // filled from the active page, is not blank. A blank filter leaves
                                // the search state and the view unchanged.
                                if (GetFieldFillableString(ActivePage, oSearchElement.GetAttribute("Filter")).Trim() != "")
                                {
                                    // A stored search id means an earlier search is still held.
                                    // UninitStoredSearch is called on that id before the attribute
                                    // is cleared.
                                    if (oSearchElement.GetAttribute("SearchId") != "")
                                    {
                                        int nSearchId = Int32.Parse(oSearchElement.GetAttribute("SearchId"));
                                        UninitStoredSearch(nSearchId);
                                    }

                                    string sViewName = Element.GetAttribute("View");
                                    if (sViewName != "")
                                        mCurrentLayout.DocumentElement.SetAttribute("View", sViewName);

                                    // A new search starts at block 0 with no search id, and
                                    // RefreshViewer is called after these attributes are reset. An
                                    // optional View attribute on the clicked element switches the
                                    // layout's view before this.
                                    oSearchElement.SetAttribute("Block", "0");
                                    oSearchElement.SetAttribute("SearchId", "");
                                    this.RefreshViewer();
                                }
                            }
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.SelectAllPages:
                        // The SearchName attribute names the search whose pages are all selected
                        // or cleared, and the display is reloaded afterwards. A single page toggle
                        // calls SetPageSelection without a reload.
                        this.SetAllPagesSelection(Element.GetAttribute("SearchName"), true);
                        this.LoadViewerDisplay();
                        break;

                    case Data.PageFieldAction.SelectNoPages:
                        this.SetAllPagesSelection(Element.GetAttribute("SearchName"), false);
                        this.LoadViewerDisplay();
                        break;

                    case Data.PageFieldAction.SelectPage:
                        this.SetPageSelection(ActivePage, !this.IsPageSelected(ActivePage), true);
                        break;

                    case Data.PageFieldAction.BrowseDate:
                        // Browse buttons have the field id plus the word "Browse". The last six
                        // characters are cut off to get the field id, so "DueBrowse" becomes
                        // "Due". Only the length is removed; the ending is not checked.
                        PageElementId = PageElementId.Substring(0, PageElementId.Length - "Browse".Length);
                        BrowseDateTime(PageElementId, PickDateDlg.PickTypeEnum.Date);
                        break;

                    case Data.PageFieldAction.BrowseTime:
                        PageElementId = PageElementId.Substring(0, PageElementId.Length - "Browse".Length);
                        BrowseDateTime(PageElementId, PickDateDlg.PickTypeEnum.Time);
                        break;

                    case Data.PageFieldAction.BrowseDateAndTime:
                        PageElementId = PageElementId.Substring(0, PageElementId.Length - "Browse".Length);
                        BrowseDateTime(PageElementId, PickDateDlg.PickTypeEnum.Both);
                        break;

                    case Data.PageFieldAction.NavigateToActivePage:
                    case Data.PageFieldAction.OpenActivePage:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            // A nested Begin/End pair wraps the navigation, inside the outer
                            // bracket. OpenActivePage opens a new view, while NavigateToActivePage
                            // replaces the current one.
                            mDatabase.Begin();

                            OpenNewOrNavigate(nParsedAction == Data.PageFieldAction.OpenActivePage, ActivePage);
                        }
                        finally
                        {
                            mDatabase.End();
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.NavigateToPage:
                    case Data.PageFieldAction.OpenPage:
                        try
                        {
                            bool bOpenNew = nParsedAction == Data.PageFieldAction.OpenPage;

                            Cursor.Current = Cursors.WaitCursor;

                            // The element's set definition is turned into a page search, with 100
                            // passed as the numeric argument, and resolved against the active
                            // page. The using block disposes the search when the branch ends. The
                            // result is handled by count: no pages gives a message, one page is
                            // opened directly, and several pages give a chooser.
                            using (Data.PageSearch oPages = CreateSearchFromSet(Element, 100, Data.SetSource.Pages, ActivePage))
                            {
                                if (oPages.PageCount == 0)
                                    OpenNewOrNavigate(bOpenNew, "The link or button did not lead to any notes.");
                                else if (oPages.PageCount == 1)
                                    OpenNewOrNavigate(bOpenNew, oPages.GetFirstPage());
                                else
                                {
                                    // With several matches, a temporary page layout is built with
                                    // one link per page from GetBlockOfPages. Double quotes in
                                    // page names are escaped as &quot; so that a quote in a name
                                    // does not break the markup formatted from the link constant.
                                    StringBuilder sb = new StringBuilder(1000);
                                    sb.Append("<Page>Your request leads to multiple pages.  Please pick the one that is intended\r\n");

                                    foreach (Data.Page p in oPages.GetBlockOfPages())
                                        sb.Append(string.Format(NAVIGATE_TO_PAGE_LINK, p.DataId, p.Name.Replace("\"", "&quot;")));

                                    sb.Append("\r\n</Page>");

                                    XmlDocument doc = new XmlDocument();
                                    doc.PreserveWhitespace = true;
                                    doc.LoadXml(sb.ToString());

                                    OpenNewOrNavigate(bOpenNew, doc);
                                }
                            }
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                        break;

					case Data.PageFieldAction.NavigateToXmlLayout:
                    case Data.PageFieldAction.OpenXmlLayout:
                        try
                        {
                            bool bOpenNew = nParsedAction == Data.PageFieldAction.OpenXmlLayout;

                            Cursor.Current = Cursors.WaitCursor;
                            mDatabase.Begin();

                            XmlDocument doc = new XmlDocument();
                            doc.PreserveWhitespace = true;

                            // An element with no inner XML gets a generated blank search layout,
                            // formatted with the active page id and the element's Filter, with
                            // quotes escaped. Otherwise its inner XML becomes the layout and is
                            // marked with SourcePage. This inner XML must have a single root
                            // element, or LoadXml throws and the outer catch reports the error.
                            if (Element.InnerXml == "")
                                doc.LoadXml(string.Format(LAYOUT_FOR_BLANK_XML_SEARCH, ActivePage.DataId.ToString(), Element.GetAttribute("Filter").Replace("\"", "&quot;")));
                            else
                            {
                                doc.LoadXml(Element.InnerXml);
                                doc.DocumentElement.SetAttribute("SourcePage", ActivePage.DataId.ToString());
                            }

                            OpenNewOrNavigate(bOpenNew, doc);
                            doc = null;
                        }
                        finally
                        {
                            mDatabase.End();
                            Cursor.Current = Cursors.Default;
                        }
                        break;

                    case Data.PageFieldAction.CreateNavigateLinkedPage:
                    case Data.PageFieldAction.CreateOpenLinkedPage:
                        if (this.mDatabase.IsReadOnly)
                            MessageBox.Show("This Database is Read Only.", "Read Only");
                        else if (!this.AllowPageEditing)
                            MessageBox.Show("Editing is not currently allowed", "Editing not allowed");
                        else
                        {
                            try
                            {
                                bool bOpenNew = nParsedAction == Data.PageFieldAction.CreateOpenLinkedPage;

                                Cursor.Current = Cursors.WaitCursor;
                                mDatabase.Begin();

                                // A linked page can be created only while the active page still
                                // exists. Otherwise a message is shown in place of a page.
                                if (!ActivePage.CheckExists())
                                    OpenNewOrNavigate(bOpenNew, "The active page no longer exists.  It may have been deleted in another view.  Try refreshing the source view.");
                                else
                                {
                                    // The new page comes from the template that the element
                                    // specifies. It is linked from the active page before it is
                                    // opened, so the link exists when the new view loads. A null
                                    // result skips both steps.
                                    Data.Page oNewPage = CreatePageFromElementSpecifiedTemplate(Element, ActivePage);
                                    if (oNewPage != null)
                                    {
                                        ActivePage.LinkPage(oNewPage);

                                        OpenNewOrNavigate(bOpenNew, oNewPage);
                                    }
                                }
                            }
                            finally
                            {
                                mDatabase.End();
                                Cursor.Current = Cursors.Default;
                            }
                        }
                        break;

                    case Data.PageFieldAction.CreateNavigatePage:
                    case Data.PageFieldAction.CreateOpenPage:
                        if (this.mDatabase.IsReadOnly)
                            MessageBox.Show("This Database is Read Only.", "Read Only");
                        else if (!this.AllowPageEditing)
                            MessageBox.Show("Editing is not currently allowed", "Editing not allowed");
                        else
                        {
                            try
                            {
                                Cursor.Current = Cursors.WaitCursor;
                                mDatabase.Begin();

                                // This branch differs from the linked version only in that it
                                // needs no existing active page and makes no link. CreateOpenPage
                                // opens a new view and CreateNavigatePage replaces the current
                                // one.
                                Data.Page oNewPage = CreatePageFromElementSpecifiedTemplate(Element, ActivePage);
                                if (oNewPage != null)
                                    OpenNewOrNavigate(nParsedAction == Data.PageFieldAction.CreateOpenPage, oNewPage);
                            }
                            finally
                            {
                                mDatabase.End();
                                Cursor.Current = Cursors.Default;
                            }
                        }
                        break;

                    case Data.PageFieldAction.NavigateToPageTypes:
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            mDatabase.Begin();
                            // Built-in listing of page types. Inside attribute values, angle
                            // brackets are written as &lt; and &gt; so the XML stays well formed.
                            string sPageTypesLayout = "<Page Description=\"Page Types\">" +
                                                       "These are the Page Types in this database.  " +
                                                       "\r\nYou can add new Page Types by clicking on File menu and then Add Data From Templates.  " +
                                                       "\r\nYou can create your own new page types by clicking on the Create New Page Type link." +
                                                       "\r\nYou can edit Page Types by opening them and then clicking on the Page menu and then Edit Layout.\r\n" +
                                                       "<Divider />\r\n" +
                                                       "<Link Action=\"CreateNewPageType\" Default=\"&lt;Create new page type&gt;\" />\r\n" +
                                                       "\r\n" +
                                                       "<PageTypes>\r\n" +
                                                       "<Link " +
                                                       "Action=\"OpenActivePage\" " +
                                                       "Caption=\"Open\" " +
                                                       " />" +
                                                       "<FieldLink Name=\"@Name\" Action=\"SelectPage\" ShowSelection=\"true\" ShowAsText=\"true\" />\r\n" +
                                                       "</PageTypes>\r\n" +
                                                       "</Page>\r\n";
                            // The built-in page types listing is passed to LoadViewer, which loads
                            // it in the current viewer. It offers links to create a new type and
                            // to open each type, and a selectable name field for each one.
                            this.LoadViewer(sPageTypesLayout);                         
                        }
                        finally
                        {
                            mDatabase.End();
                            Cursor.Current = Cursors.Default;
                        }
						break;

                    case Data.PageFieldAction.CreateNewPageType:
                        if (this.mDatabase.IsReadOnly)
                            MessageBox.Show("This Database is Read Only.", "Read Only");
                        else if (!this.AllowPageEditing)
                            MessageBox.Show("Editing is not currently allowed", "Editing not allowed");
                        else
                        {
                            // The new page type comes from the dialog, which is given the
                            // database. After OK, the new template opens in a new view, and
                            // RefreshViewer is then called on this viewer.
                            NewTemplateDlg oDlg = new NewTemplateDlg();
                            oDlg.Database = mDatabase;
                            if (oDlg.ShowDialog() == DialogResult.OK)
                            {
                                this.OpenNewOrNavigate(true, oDlg.NewTemplate);
                                this.RefreshViewer();
                            }
                        }
                        break;

                    case Data.PageFieldAction.LinkPage:
                        // Linking works against the topmost page of the viewer and does nothing
                        // when there is none. In a read-only database the warning is shown only
                        // when neither the topmost page nor the active page is the home page. In
                        // all read-only cases nothing is linked.
                        if (this.TopmostPage != null)
                        {
                            if (this.mDatabase.IsReadOnly)
                            { 
                                if(!TopmostPage.IsHomePage && !ActivePage.IsHomePage)
                                MessageBox.Show("This Database is Read Only.", "Read Only");
                            }
                            else if (!this.AllowPageEditing)
                                MessageBox.Show("Editing is not currently allowed", "Editing not allowed");
                            else
                            {
                                try
                                {
                                    Cursor.Current = Cursors.WaitCursor;
                                    mDatabase.Begin();

                                    // The checkbox-like element's displayed value decides the
                                    // direction. "true", in any case, links the active page to the
                                    // topmost page, and any other value unlinks it.
                                    if (this.Display.GetPageElementValue(PageElementId).ToLower() == "true")
                                        TopmostPage.LinkPage(ActivePage.DataId);
                                    else
                                        TopmostPage.UnlinkPage(ActivePage.DataId);
                                }
                                finally
                                {
                                    mDatabase.End();
                                    Cursor.Current = Cursors.Default;
                                }
                            }
                        }
						break;
				}
			}
			catch(Exception ex)
			{
				// Every failure in parsing, dialogs or database work ends here and is shown as a
				// message box, so the caller never sees an exception. Inner finally blocks have
				// already restored the cursor by the time this runs.
				MessageBox.Show(ex.Message, "An error occurred");
			}
            finally
            {
                // Closes the outer Begin. It runs after each inner End, on success, on the early
                // return and after an error.
                this.mDatabase.End();
            }
		}
		#endregion
    }
}
