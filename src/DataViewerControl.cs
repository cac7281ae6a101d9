/*
 * Hosts a page viewer whose on-screen layout is described by XML strings, such as the saved-search
 * and page-list templates declared here. It raises a notification event so the host can take or
 * decline viewer actions. It keeps three string-keyed value stores that are scoped by area, and
 * the page-scoped store caches one PageSearch object per search id so a search's state can be
 * reused. It also walks the current XML layout depth-first to find search and edit elements by tag
 * and attribute. GetSearchOptionValueSubElement can add nodes to the layout document while it is
 * being read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using OpenNETCF.Phone;
using RenriLix.Data;

namespace RenriLix
{
    public partial class DataViewerControl : UserControl
    {
        private const string SEARCHOPTIONS_SORT_DEFAULT = "Default";
        private const string SEARCHOPTIONS_SORT_ASCENDING = "Ascending";
        private const string SEARCHOPTIONS_SORT_DESCENDING = "Descending";
        private const string SEARCHOPTIONS_SORT_ASCENDINGDESCENDING = "Ascending/Descending";
        private const string SEARCHOPTIONS_SORT_DESCENDINGASCENDING = "Descending/Ascending";
        /// <summary>
        /// Source choices are kept as display text; ADVANCED_SEARCH_LAYOUT uses the same literal,
        /// as in Value="All Pages", which equals SEARCHOPTIONS_SOURCE_ALLPAGES.
        /// </summary>
        private const string SEARCHOPTIONS_SOURCE_ALLPAGES = "All Pages";
        private const string SEARCHOPTIONS_SOURCE_RECENTPAGES = "Recent Pages";
        private const string SEARCHOPTIONS_SOURCE_FAVORITES = "Favorites";
        private const string SEARCHOPTIONS_SOURCE_LINKS = "This Page's Links";
        private const string SEARCHOPTIONS_SOURCE_OLDPAGES = "Old Pages";
        private const string SEARCHOPTIONS_FIELDCHECK_UNCHECKED = "Unchecked";
        private const string SEARCHOPTIONS_FIELDCHECK_CHECKED = "Checked";
        /// <summary>
        /// Fixed names for the search paging links and controls, so the same control can be
        /// recognised again by name.
        /// </summary>
        private const string SEARCH_FIRST_LINK_NAME = "SEARCH_FIRST";
        private const string SEARCH_LAST_LINK_NAME = "SEARCH_LAST";
        private const string SEARCH_PREV_LINK_NAME = "SEARCH_PREV";
        private const string SEARCH_NEXT_LINK_NAME = "SEARCH_NEXT";
        private const string SEARCH_NOW_BUTTON = "SEARCH_NOW";
        private const string SEARCH_TOGGLEADVANCEDOPTIONS = "SEARCH_ADVANCED";
        private const string SEARCH_SEARCHOPTIONSMENU = "SEARCH_SEARCHOPTIONSMENU";
        private const string SEARCH_TEXTFIELDBROWSETYPE = "SEARCH_BROWSE_TYPE";
        private const int MaxHistoryCount = 10;
        /// <summary>
        /// Three distinct fixed identifiers in GUID text form for built-in fields; they are
        /// constants, so every instance shares them.
        /// </summary>
        private const string NAME_FIELD_ID = "00000000-0000-0000-0000-000000000001";
        private const string NAMEANDTYPE_FIELD_ID = "00000000-0000-0000-0000-000000000002";
        private const string FILENAME_FIELD_ID = "00000000-0000-0000-0000-000000000003";

        /// <summary>
        /// Backing multicast delegate for ViewerNotification; it is null until the first handler is
        /// added.
        /// </summary>
        private ViewerNoficiationDelegate mViewerNotification;
        public event ViewerNoficiationDelegate ViewerNotification
        {
            // Synchronized locks the instance around the add and remove accessors; delegate += and
            // -= read, combine and write back, so two threads subscribing at once could otherwise
            // lose a handler.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.mViewerNotification += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.mViewerNotification -= value;
            }
        }
        // Returns true if event was Handled
        private bool CallViewerNofication(ViewerAction Action, object Data)
        {
            // Result starts as true, so with no subscribers every action counts as handled. Each
            // handler gets the same variable by ref, so in a multicast chain the value written by
            // the last handler is the one returned.
            bool Result = true;
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call can't leave a null to invoke.
            ViewerNoficiationDelegate d = this.mViewerNotification;
            if (d != null)
            {
                d(this, Action, Data, ref Result);
            }
            return Result;
        }

        // Data
        PageDatabase mDatabase;
        Page mTopmostPage;

        /// <summary>
        /// Layout that every GetSearchElement overload searches; those overloads dereference its
        /// DocumentElement, so a layout must be loaded before any of them is called.
        /// </summary>
        XmlDocument mCurrentLayout;
        bool mNeedsRefresh = false;
        string mFocusedElement = null;

        // Controls
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button SaveBt;
        private System.Windows.Forms.TextBox TemplateNameCtr;
        private System.Windows.Forms.Panel BrowserPanel;
        private WikiPageDisplayControl Display;
        private System.Windows.Forms.LinkLabel CategoryLink;
        private System.Windows.Forms.LinkLabel PageTypeLink;
        private System.Windows.Forms.ContextMenu CategoriesMenu;
        private System.Windows.Forms.MenuItem CategoriesChooserMenu;
        private System.Windows.Forms.MenuItem CategoriesSeparator;
        private System.Windows.Forms.ContextMenu SearchFieldMenu;
        private System.Windows.Forms.MenuItem ContainsAnyOfTheseWordsMenu;
        private System.Windows.Forms.MenuItem ContainsThisExactTextMenu;
        private System.Windows.Forms.MenuItem EqualsThisExactTextMenu;
        private System.Windows.Forms.MenuItem BeginsWithThisTextMenu;
        private System.Windows.Forms.MenuItem EndsWithThisTextMenu;
        private System.Windows.Forms.ContextMenu CompareSearchFieldMenu;
        private System.Windows.Forms.MenuItem GreaterThanMenu;
        private System.Windows.Forms.MenuItem GreaterThanOrEqualMenu;
        private System.Windows.Forms.MenuItem EqualToMenu;
        private System.Windows.Forms.MenuItem LessThanMenu;
        private System.Windows.Forms.MenuItem LessThanOrEqualMenu;
        private System.Windows.Forms.MenuItem ContainsValueMenu;
        private System.Windows.Forms.MenuItem DateSearchForStuffDividerMenu;
        private System.Windows.Forms.MenuItem SearchForTodayMenu;
        private System.Windows.Forms.MenuItem SearchForNowMenu;
        private System.Windows.Forms.ContextMenu BinaryMenu;
        private System.Windows.Forms.MenuItem LoadDocumentOrFileMenu;
        private System.Windows.Forms.MenuItem SaveToFileMenu;
        private System.Windows.Forms.MenuItem EditDocumentMenu;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem ClearDataMenu;
        private System.Windows.Forms.ContextMenu GeneralUseMenu;
        private System.Windows.Forms.MenuItem DoesNotEqualThisExactTextMenu;
        private System.Windows.Forms.MenuItem NotEqualToMenu;

        #region Extra space that can be filled with anything per lifetime, active page, or saved search
        // Extra Values
        private Dictionary<string, object> mExtraLifetimeValues;
        /// <summary>
        /// Keys are built as "Area\Key"; Area "Search" with Key "5" is looked up as "Search\5".
        /// While the dictionary has never been created, Default comes back and nothing is
        /// allocated.
        /// </summary>
        private object GetExtraLifetimeValue(string Area, string Key, object Default)
        {
            if (mExtraLifetimeValues == null)
            {
                return Default;
            }
            string LookupKey = String.Format("{0}\\{1}", Area, Key);
            object Result;
            if (mExtraLifetimeValues.TryGetValue(LookupKey, out Result))
            {
                return Result;
            }
            return Default;
        }
        /// <summary>
        /// Gathers every value whose key starts with "Area\". The trailing backslash keeps Area
        /// "Search" from matching a key such as "Searches\1". Results follow the dictionary's
        /// enumeration order, and the Count/2 capacity is only an initial guess.
        /// </summary>
        private object[] GetExtraLifetimeValues(string Area)
        {
            if (mExtraLifetimeValues == null)
            {
                return new object[0];
            }
            string LookupKey = String.Format("{0}\\", Area);
            List<object> Result = new List<object>(mExtraLifetimeValues.Count / 2);
            foreach (string Key in mExtraLifetimeValues.Keys)
            {
                if (Key.StartsWith(LookupKey))
                {
                    Result.Add(mExtraLifetimeValues[Key]);
                }
            }
            return Result.ToArray();
        }
        /// <summary>
        /// Matching keys are collected first and removed in a second loop, because removing from a
        /// Dictionary while enumerating its Keys throws InvalidOperationException.
        /// </summary>
        private void ClearExtraLifetimeValues(string Area)
        {
            if (mExtraLifetimeValues == null)
            {
                return;
            }
            string LookupKey = String.Format("{0}\\", Area);
            List<string> Keys = new List<string>(mExtraLifetimeValues.Count / 2);
            foreach (string Key in mExtraLifetimeValues.Keys)
            {
                if (Key.StartsWith(LookupKey))
                {
                    Keys.Add(Key);
                }
            }
            foreach (string Key in Keys)
            {
                mExtraLifetimeValues.Remove(Key);
            }
        }
        /// <summary>
        /// The dictionary is created on first write with a small capacity of 4; writing an existing
        /// "Area\Key" replaces its value without error.
        /// </summary>
        private void SetExtraLifetimeValue(string Area, string Key, object Value)
        {
            if (mExtraLifetimeValues == null)
            {
                mExtraLifetimeValues = new Dictionary<string, object>(4);
            }
            string LookupKey = String.Format("{0}\\{1}", Area, Key);
            mExtraLifetimeValues[LookupKey] = Value;
        }

        /// <summary>
        /// Page-scoped store using the same "Area\Key" scheme; GetPageSearch keeps PageSearch
        /// objects here in the "Search" area, keyed by search id.
        /// </summary>
        private Dictionary<string, object> mExtraPageValues;
        private object GetExtraPageValue(string Area, string Key, object Default)
        {
            if (mExtraPageValues == null)
            {
                return Default;
            }
            string LookupKey = String.Format("{0}\\{1}", Area, Key);
            object Result;
            if (mExtraPageValues.TryGetValue(LookupKey, out Result))
            {
                return Result;
            }
            return Default;
        }
        private object[] GetExtraPageValues(string Area)
        {
            if (mExtraPageValues == null)
            {
                return new object[0];
            }
            string LookupKey = String.Format("{0}\\", Area);
            List<object> Result = new List<object>(mExtraPageValues.Count / 2);
            foreach (string Key in mExtraPageValues.Keys)
            {
                if (Key.StartsWith(LookupKey))
                {
                    Result.Add(mExtraPageValues[Key]);
                }
            }
            return Result.ToArray();
        }
        private void ClearExtraPageValues(string Area)
        {
            if (mExtraPageValues == null)
            {
                return;
            }
            string LookupKey = String.Format("{0}\\", Area);
            List<string> Keys = new List<string>(mExtraPageValues.Count / 2);
            foreach (string Key in mExtraPageValues.Keys)
            {
                if (Key.StartsWith(LookupKey))
                {
                    Keys.Add(Key);
                }
            }
            foreach (string Key in Keys)
            {
                mExtraPageValues.Remove(Key);
            }
        }
        private void SetExtraPageValue(string Area, string Key, object Value)
        {
            if (mExtraPageValues == null)
            {
                mExtraPageValues = new Dictionary<string, object>(4);
            }
            string LookupKey = String.Format("{0}\\{1}", Area, Key);
            mExtraPageValues[LookupKey] = Value;
        }

        /// <summary>
        /// Third store with the same key scheme; it offers only single get and set, with no bulk
        /// read or clear.
        /// </summary>
        private Dictionary<string, object> mExtraLoadValues;
        private object GetExtraLoadValue(string Area, string Key, object Default)
        {
            if (mExtraLoadValues == null)
            {
                return Default;
            }
            string LookupKey = String.Format("{0}\\{1}", Area, Key);
            object Result;
            if (mExtraLoadValues.TryGetValue(LookupKey, out Result))
            {
                return Result;
            }
            return Default;
        }
        private void SetExtraLoadValue(string Area, string Key, object Value)
        {
            if (mExtraLoadValues == null)
            {
                mExtraLoadValues = new Dictionary<string, object>(4);
            }
            string LookupKey = string.Format("{0}\\{1}", Area, Key);
            mExtraLoadValues[LookupKey] = Value;
        }
        #endregion

        #region Context Search Helper Functions
        // Functions cuz saved search/templates
        private PageSearch GetPageSearch(int SearchId)
        {
            // Convenience overload that always allows a new PageSearch to be created and cached.
            return this.GetPageSearch(SearchId, true);
        }
        /// <summary>
        /// A cached search has BlockIndex reset to 0 on every fetch, so each caller starts from the
        /// first block. Otherwise, if creation is allowed, a new PageSearch is built on mDatabase
        /// and cached under its own SearchId. The result is null only when nothing is cached and
        /// AllowCreateNew is false.
        /// </summary>
        private PageSearch GetPageSearch(int SearchId, bool AllowCreateNew)
        {
            PageSearch Result;
            Result = (PageSearch)GetExtraPageValue("Search", SearchId.ToString(), null);
            if (Result != null)
            {
                Result.BlockIndex = 0;
            }
            else if (AllowCreateNew)
            {
                Result = new PageSearch(mDatabase, SearchId);
                SetExtraPageValue("Search", Result.SearchId.ToString(), Result);
            }
            return Result;
        }

        private void UninitAllStoredSearches()
        {
            if (mExtraPageValues != null)
            {
                // Every value in the page store's "Search" area is cast to PageSearch by the
                // foreach, so only PageSearch objects may be stored there. The entries are
                // uninitialised but stay in the dictionary.
                object[] SavedSearches = GetExtraPageValues("Search");
                foreach (PageSearch SavedSearch in SavedSearches)
                {
                    SavedSearch.Uninit(true);
                }
            }
        }
        private void UninitStoredSearch(int SearchId)
        {
            // Id 0 is skipped without any lookup; for other ids, an id with no cached search is
            // silently ignored.
            if (SearchId != 0)
            {
                PageSearch SavedSearch = (PageSearch)GetExtraPageValue("Search", SearchId.ToString(), null);
                if (SavedSearch != null)
                {
                    SavedSearch.Uninit(true);
                }
            }
        }
        #endregion

        private void DataViewerControl_Disposed(object sender, EventArgs e)
        {
            // Clearing the viewer fields on Disposed ties their cleanup to the control's lifetime.
            ClearViewerFields();
        }

        #region Text Measurements
        private int NUMBER_CONTROL_WIDTH;
        private int DATE_CONTROL_WIDTH;
        private int TIME_CONTROL_WIDTH;
        private int DATETIME_CONTROL_WIDTH;
        private int EDIT_TEXT_ONELINE_CONTROL_WIDTH;
        private int EDIT_TEXT_MULTILINE_CONTROL_WIDTH;
        private int COMBOBOX_CONTROL_WIDTH;
        #endregion

        /// <summary>
        /// Reads straight through to the Display control, so it needs Display to be set.
        /// </summary>
        public Font DisplayTextFont { get { return Display.TextFont; } }

        #region Initial Layouts
        /// <summary>
        /// Holds two sibling top-level elements, Advanced and Normal, so XmlDocument.LoadXml cannot
        /// load it as a whole without a wrapping element. The Normal part shows each option only
        /// when its ShowSearch… field is "true".
        /// </summary>
        private const string ADVANCED_SEARCH_LAYOUT = "<Advanced><Break/>---------- General ----------\r\n<SearchOptionSource Value=\"All Pages\"/>\r\n<SearchOptionPagetype Value=\"\" Action=\"ReloadView\"/>\r\n<SearchOptionOneCategory />\r\n---------- Fields -----------\r\n<SearchOptionFields Restrict=\"false\" />\r\n-------- Categories ---------\r\n-------- Other ---------\r\n<SearchOptionExtraSearchWords />\r\n<SearchOptionOrder />\r\n------------------------\r\n</Advanced>\r\n<Normal><Break/><View ConditionalField=\"ShowSearchSource\" ConditionalValue=\"true\"><SearchOptionSource/></View><View ConditionalField=\"ShowSearchPageType\" ConditionalValue=\"true\"><SearchOptionPagetype/></View><View ConditionalField=\"ShowSearchCategories\" ConditionalValue=\"true\"><SearchOptionOneCategory/></View></Normal>\r\n";
        /// <summary>
        /// Through String.Format, {0} becomes the page body and {1} the Description attribute. Both
        /// are inserted raw, so values must already be XML-escaped, or characters such as &lt;,
        /// &amp; or a quote change the markup.
        /// </summary>
        private const string MESSAGE_LAYOUT = "<Page Description=\"{1}\" >{0}</Page>";
        /// <summary>
        /// Has an Edit view and a Normal view, and View="Normal" selects the one shown first. The
        /// EditCheck values set in Edit drive the ConditionalField sections in Normal. Single
        /// braces such as {subject} and {^Filter} belong to the layout's own placeholder syntax,
        /// and String.Format would throw FormatException on this text.
        /// </summary>
        internal const string LAYOUT_FOR_SAVED_SEARCH = "<Page NameFormat=\"{subject}\" View=\"Normal\"><View Name=\"Edit\">\r\nEdit page name: \r\n<EditText Name=\"Subject\" />\r\n\r\nEdit saved search filter:\r\n<EditText Name=\"Filter\" />\r\n\r\nItems per page?\r\n<EditNumber Name=\"ItemsPerPage\" />\r\n\r\nShow Page Summaries?<EditCheck Name=\"ShowSummaries\" Default=\"false\"/>\r\n\r\nWhich of the following search options should always be shown on the page?<Break/>\r\nRegular Search box (full search)<EditCheck Name=\"ShowSearchBox\" Default=\"false\"/>\r\nSearch Source<EditCheck Name=\"ShowSearchSource\" Default=\"false\"/>\r\nPage Type<EditCheck Name=\"ShowSearchPageType\" Default=\"false\"/>\r\nPage Fields<EditCheck Name=\"ShowSearchPageFields\" Default=\"false\"/>\r\nCategories<EditCheck Name=\"ShowSearchCategories\" Default=\"false\"/>\r\nExtra Search Words<EditCheck Name=\"ShowSearchExtra\" Default=\"false\"/>\r\n\r\n<Button Action=\"ReloadPage\" Caption=\"Done\"/></View>\r\n<View Name=\"Normal\"><FieldText Name=\"Subject\" />\r\n<Link Default=\"[Select All]\" Action=\"SelectAllPages\" /><Link Default=\"[Select None]\" Action=\"SelectNoPages\" />\r\n<Search Filter=\"{^Filter}\" BlockSize=\"{^ItemsPerPage}\">\r\n<Link Action=\"OpenActivePage\" Caption=\"Open\"/><View Name=\"Normal\" ConditionalField=\"ShowSummaries\" ConditionalValue=\"true\"><SummaryLink Action=\"SelectPage\" ShowSelection=\"true\" ShowAsText=\"true\" /></View><View Name=\"Normal\" ConditionalField=\"ShowSummaries\" ConditionalValue=\"false\"><FieldLink Action=\"SelectPage\" ShowSelection=\"true\" ShowAsText=\"true\" Name=\"@nameandtype\" /></View>\r\n</Search><Divider/>\r\n<View Name=\"Normal\" ConditionalField=\"ShowSearchBox\" ConditionalValue=\"true\"><SearchBox Filter=\"{^Filter}\" ShowButton=\"false\"/></View>\r\n<View Name=\"Normal\" ConditionalField=\"ShowSearchSource\" ConditionalValue=\"true\"><SearchOptionSource/></View>\r\n<View Name=\"Normal\" ConditionalField=\"ShowSearchPageType\" ConditionalValue=\"true\"><SearchOptionPagetype/></View>\r\n<View Name=\"Normal\" ConditionalField=\"ShowSearchPageFields\" ConditionalValue=\"true\"><SearchOptionFields/></View>\r\n<View Name=\"Normal\" ConditionalField=\"ShowSearchCategories\" ConditionalValue=\"true\"><SearchOptionOneCategory/></View>\r\n<View Name=\"Normal\" ConditionalField=\"ShowSearchExtra\" ConditionalValue=\"true\"><SearchOptionExtraSearchWords/></View>\r\n\r\n<Button Caption=\"Refresh Search\" Action=\"SearchNow\"/>\r\n<Link Caption=\"Edit\" Action=\"SetActiveView\" View=\"Edit\"/>saved search\r\n</View></Page>";
        /// <summary>
        /// Meant for String.Format with {0} as the source page; the result asks for name, filter
        /// and page size, with a Done button that reloads the page.
        /// </summary>
        private const string LAYOUT_FOR_INITIAL_CONFIGURE_SAVED_SEARCH = "<Page SourcePage=\"{0}\" AllowChangeType=\"false\">\r\nSpecify some initial information about this saved search.\r\n\r\nEdit saved search name: \r\n<EditText Name=\"Subject\" />\r\n\r\nEdit saved search filter:\r\n<EditText Name=\"Filter\" />\r\n\r\nItems per page?\r\n<EditNumber Name=\"ItemsPerPage\" />\r\n\r\n<Button Action=\"ReloadPage\" Caption=\"Done\"/></Page>";
        private const string LAYOUT_FOR_INITIAL_CONFIGURE_PAGE_LIST = "<Page SourcePage=\"{0}\" AllowChangeType=\"false\">\r\nSpecify some initial information about this page list.\r\n\r\nEdit page list name name: \r\n<EditText Name=\"Subject\" />\r\n\r\nItems per page?\r\n<EditNumber Name=\"ItemsPerPage\" />\r\n\r\n<Button Action=\"ReloadPage\" Caption=\"Done\"/></Page>";
        /// <summary>
        /// BlockSize is written as {{^ItemsPerPage}}; String.Format collapses it to
        /// {^ItemsPerPage}, the form LAYOUT_FOR_SAVED_SEARCH uses directly, while the text used as
        /// is keeps the doubled braces. The Edit view adds link checkboxes, and the Normal view
        /// lists pages with or without summaries.
        /// </summary>
        internal const string LAYOUT_FOR_PAGE_LIST = "<Page View=\"Normal\" SourcePage=\"\" AllowChangeType=\"false\"><View Name=\"Edit\">\r\n<EditText Caption=\"Page Name: \" Name=\"Subject\" Default=\"New Page List\" />\r\n<EditNumber Caption=\"Items per page?\" Name=\"ItemsPerPage\" Default=\"20\" />\r\n<EditCheck Caption=\"Show Page Summaries?\" Name=\"ShowSummaries\" Default=\"false\"/>\r\n<Button Action=\"ReloadPage\" Caption=\"Done\"/></View>\r\n<View Name=\"Normal\"><FieldText Name=\"Subject\"/>\r\n</View><View Name=\"Edit\">\r\n<Divider/><Link Default=\"Pages\r\nin List\r\n(links)\" Action=\"SearchNow\" Filter=\"?Links\" /> <Link Default=\"Recent\r\nPages\" Action=\"SearchNow\" Filter=\"?Recent\" /> <Link Caption=\"Create a\r\nLinked Page\" Action=\"CreateLinkedPageMenu\" /> <Link Caption=\"Link to a\r\nRecent Page\" Action=\"LinkRecentPageMenu\"/>\r\nCheck or uncheck the boxes to link or unlink pages.  Or do a search to find more pages to link to.\r\n</View>\r\n<Search Filter=\"?Links \" BlockSize=\"{{^ItemsPerPage}}\">\r\n<View Name=\"Normal\"><Link Action=\"OpenActivePage\" Caption=\"Open\"/><View Name=\"Normal\" ConditionalField=\"ShowSummaries\" ConditionalValue=\"true\"><SummaryLink Action=\"SelectPage\" ShowSelection=\"true\" ShowAsText=\"true\" /></View><View Name=\"Normal\" ConditionalField=\"ShowSummaries\" ConditionalValue=\"false\"><FieldLink Action=\"SelectPage\" ShowSelection=\"true\" ShowAsText=\"true\" Name=\"@nameandtype\" /></View></View><View Name=\"Edit\"><ActionCheck Action=\"LinkPage\" /><Link Action=\"OpenActivePage\" Caption=\"Open\" /><FieldLink Name=\"@nameandtype\" Action=\"SelectPage\" ShowSelection=\"true\" ShowAsText=\"true\" /></View>\r\n</Search>\r\n<View Name=\"Edit\"><SearchBox/></View><View Name=\"Normal\"><Divider/>\r\n<Link Caption=\"Click here to edit this page\" Action=\"SetActiveView\" View=\"Edit\"/>\r\n</View></Page>";
        /// <summary>
        /// Through String.Format, {0} is the target page id and {1} the link text. The trailing
        /// CRLF means several formatted links appended together each land on their own line.
        /// </summary>
        private const string NAVIGATE_TO_PAGE_LINK = "<Link Action=\"NavigateToPageOfId\" PageId=\"{0}\" Default=\"{1}\" />\r\n";
        /// <summary>
        /// {0} fills SourcePage and {1} the search filter; the block size is fixed at 10 results,
        /// and the page offers a link to save the search.
        /// </summary>
        private const string LAYOUT_FOR_BLANK_XML_SEARCH = "<Page SourcePage=\"{0}\" AllowChangeType=\"false\">\r\n<Search Filter=\"{1}\" BlockSize=\"10\">\r\n-> <FieldLink Name=\"@NameAndType\" Action=\"OpenActivePage\" />\r\n</Search>\r\n\r\n<Link Action=\"SaveSearch\" Caption=\"Save this search\"/>\r\n</Page>";
        #endregion

        public string Title { get { return mTitle; } }

        #region Misc GetLayoutElement Junk

        /// <summary>
        /// The first Search element, in document order, whose SearchName attribute equals the
        /// argument. GetAttribute returns "" when the attribute is absent, so passing "" matches
        /// the first Search element that has no SearchName.
        /// </summary>
        private XmlElement GetSearchElement(string SearchName)
        {
            return FindLayoutElementOfAttributeName(mCurrentLayout.DocumentElement, PageElementType.Search, "SearchName", SearchName);
        }
        private XmlElement GetSearchElement(string SearchName, PageElementType TargetElementType)
        {
            return FindLayoutElementOfAttributeName(mCurrentLayout.DocumentElement, TargetElementType, "SearchName", SearchName);
        }
        private XmlElement GetSearchElement(XmlElement SrcRequestingElement)
        {
            // The requester's own SearchName picks the target; a requester with none yields "",
            // which matches the first target element that also lacks one.
            string SearchName = SrcRequestingElement.GetAttribute("SearchName");
            return FindLayoutElementOfAttributeName(mCurrentLayout.DocumentElement, PageElementType.Search, "SearchName", SearchName);
        }
        private XmlElement GetSearchElement(XmlElement SrcRequestingElement, PageElementType TargetElementType)
        {
            string SearchName = SrcRequestingElement.GetAttribute("SearchName");
            return FindLayoutElementOfAttributeName(mCurrentLayout.DocumentElement, TargetElementType, "SearchName", SearchName);
        }

        // Performs a depth-first search for a element of ElementType where AttributeName=AttributeValue
        private XmlElement FindLayoutElementOfAttributeName(XmlElement Root, PageElementType ElementType, string AttributeName, string AttributeValue)
        {
            return FindLayoutElementOfAttributeName(Root, ElementType.ToString(), AttributeName, AttributeValue);
        }
        /// <summary>
        /// Walks children in order and returns the first match, checking an element before its
        /// descendants. An empty AttributeName matches on tag alone. Only View, SearchBox and
        /// Wizard are descended into, so for &lt;Page&gt;&lt;View&gt;&lt;Search
        /// SearchName="a"/&gt;&lt;/View&gt;&lt;/Page&gt; the Search is found, but anything nested
        /// inside a Search or Page-level tag of another name is not reached.
        /// </summary>
        private XmlElement FindLayoutElementOfAttributeName(XmlElement Root, string ElementType, string AttributeName, string AttributeValue)
        {
            for (XmlNode Curr = Root.FirstChild; Curr != null; Curr = Curr.NextSibling)
            {
                if (Curr.NodeType == XmlNodeType.Element)
                {
                    XmlElement CurrEl = Curr as XmlElement;
                    if (String.IsNullOrEmpty(AttributeName) && CurrEl.Name == ElementType)
                    {
                        // You wanted the first one of these, any one of these... here it is!
                        return CurrEl;
                    }
                    if (CurrEl.Name == ElementType && CurrEl.GetAttribute(AttributeName) == AttributeValue)
                    {
                        return CurrEl;
                    }
                    // A container is itself tested for a match before recursion, so a search for
                    // tag "View" returns the outer View rather than one nested inside it.
                    if (CurrEl.Name == "View" || CurrEl.Name == "SearchBox" || CurrEl.Name == "Wizard")
                    {
                        CurrEl = FindLayoutElementOfAttributeName(CurrEl, ElementType, AttributeName, AttributeValue);
                        if (CurrEl != null)
                        {
                            return CurrEl;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Appends every matching element to the caller's list without clearing it first, so
        /// results add to whatever the list already holds.
        /// </summary>
        private void GetSearchElement(string SearchName, PageElementType TargetElementType, List<XmlElement> Elements)
        {
            FindLayoutElementsOfAttributeName(mCurrentLayout.DocumentElement, TargetElementType, "SearchName", SearchName, Elements);
        }

        // Performs a depth-first search for a element of ElementType where AttributeName=AttributeValue
        private void FindLayoutElementsOfAttributeName(XmlElement Root, PageElementType ElementType, string AttributeName, string AttributeValue, List<XmlElement> Elements)
        {
            FindLayoutElementsOfAttributeName(Root, ElementType.ToString(), AttributeName, AttributeValue, Elements);
        }
        // String.Empty for AttributeName means ignore it
        private void FindLayoutElementsOfAttributeName(XmlElement Root, string ElementType, string AttributeName, string AttributeValue, List<XmlElement> Elements)
        {
            for (XmlNode Curr = Root.FirstChild; Curr != null; Curr = Curr.NextSibling)
            {
                if (Curr.NodeType == XmlNodeType.Element)
                {
                    XmlElement CurrEl = Curr as XmlElement;
                    // The else-if adds an element at most once, even when both tests would pass. A
                    // container is added before its descendants, which keeps the list in document
                    // order.
                    if (String.IsNullOrEmpty(AttributeName) && CurrEl.Name == ElementType)
                    {
                        Elements.Add(CurrEl);
                    }
                    else if (CurrEl.Name == ElementType && CurrEl.GetAttribute(AttributeName) == AttributeValue)
                    {
                        Elements.Add(CurrEl);
                    }
                    if (CurrEl.Name == "View" || CurrEl.Name == "SearchBox" || CurrEl.Name == "Wizard")
                    {
                        FindLayoutElementsOfAttributeName(CurrEl, ElementType, AttributeName, AttributeValue, Elements);
                    }
                }
            }
        }
        private void FindEditLayoutElements(XmlElement Root, Dictionary<string, XmlElement> Elements)
        {
            for (XmlNode Curr = Root.FirstChild; Curr != null; Curr = Curr.NextSibling)
            {
                if (Curr.NodeType == XmlNodeType.Element)
                {
                    XmlElement CurrEl = Curr as XmlElement;
                    // Any tag starting with "Edit", in any case (EditText, EditNumber, EditCheck),
                    // counts as an edit element. Because of the else-if, an edit element's
                    // children are never searched, and a container is never taken as an edit
                    // element.
                    if (CurrEl.Name.StartsWith("Edit", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string Name = CurrEl.GetAttribute("Name");
                        if (Name != "")
                        {
                            // Keys are lowercased, so <EditText Name="Subject"/> is stored as
                            // "subject". A later element with the same name in any case overwrites
                            // an earlier one, so the last in document order wins. Elements with an
                            // empty or missing Name are skipped.
                            Elements[Name.ToLower()] = CurrEl;
                        }
                    }
                    else if (CurrEl.Name == "View" || CurrEl.Name == "SearchBox" || CurrEl.Name == "Wizard")
                    {
                        FindEditLayoutElements(CurrEl, Elements);
                    }
                }
            }
        }

        #endregion

        #region Generic Layout Junk

        // Will add if not present in document!
        private XmlElement GetSearchOptionValueSubElement(XmlElement SearchOption, string SubElementName)
        {
            // The requested name is lowercased, but stored Name attributes are compared exactly,
            // so an existing SearchOptionValue whose Name has capitals is never matched. Only
            // direct children are scanned.
            SubElementName = SubElementName.ToLower();
            for (XmlNode Curr = SearchOption.FirstChild; Curr != null; Curr = Curr.NextSibling)
            {
                if (Curr.NodeType == XmlNodeType.Element && ((XmlElement)Curr).Name == "SearchOptionValue")
                {
                    XmlElement CurrEl = (XmlElement)Curr;
                    if (CurrEl.GetAttribute("Name") == SubElementName)
                    {
                        return CurrEl;
                    }
                }
            }
            // Restrict is read case-insensitively; "true" or "TRUE" means a missing value yields
            // null instead of a new node.
            if (SearchOption.GetAttribute("Restrict").ToLower() == "true")
            {
                return null;
            }
            else
            {
                // The new node is added to the layout document itself, so later searches of that
                // document find it. For "Title" on <SearchOptionFields Restrict="false"/> it adds
                // Name="title" and copies SearchName, which is "" when the option has none.
                XmlElement Opt = SearchOption.OwnerDocument.CreateElement("SearchOptionValue");
                SearchOption.AppendChild(Opt);
                Opt.SetAttribute("Name", SubElementName);
                Opt.SetAttribute("SearchName", SearchOption.GetAttribute("SearchName"));
                return Opt;
            }
        }
        #endregion
    }
}
