/*
 * Renders one XML layout element, and through recursion its subtree, as controls on Display for
 * the given page. AddNode first maps the element name to a PageElementType, and the IfPageType and
 * ConditionalField tests can drop the element. It then works out the caption and a content value.
 * For set and container elements that value is a resolved source page; for field elements it is a
 * field value with defaults. A large switch adds the controls, and containers call AddNode again
 * for their child elements. The search option elements share parsed filter descriptors cached
 * under the element's SearchName. Last, defaulted values are marked changed and selected pages can
 * be coloured.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Xml;

using OpenNETCF.Drawing;

using RenriLix.Data;

namespace RenriLix
{
    /// <summary>
    /// DataViewerControl is a control for viewing and editing a wiki
    /// <para>It relies on the actual wiki data, especially page layout data</para>
    /// </summary>
    public partial class DataViewerControl // .ElementDisplay
    {
        /// <summary>
        /// do the display work for one element in a page layout
        /// <para>This is the core of the whole show!</para>
        /// </summary>
        /// <param name="ActivePage">The curent physical page which the element applies to (or null)</param>
        /// <param name="Element">The condition/command element to be applied to the display</param>
        void AddNode(Page ActivePage, XmlElement Element, List<string> ActiveViews)
        {
            // All locals are declared up front, and several (fieldValue, opt_Caption, child,
            // valueElement, elemName, choices) are reused by different cases. Each case must assign
            // them before reading. An earlier branch can leave values behind, as the LinkPage
            // preset in fieldValue shows.
            PageElementType ElementType;
            string elemName;
            int fieldNo;
            string fieldValue;

            Field fld;

            int ElementCount;
            bool editable;
            bool valueDefaulted;
            PageFieldAction action;
            string opt_Caption;
            // Tag goes with every control this call adds. It holds the element and the page, and
            // is later updated with a SourcePage page and, for named fields, the field. Search
            // option sub-controls get tags built from it with new DisplayElementTagInfo(Tag), each
            // pointing at its own value sub-element instead.
            DisplayElementTagInfo Tag = new DisplayElementTagInfo();
            bool showButtonNormal;
            Page tmpPage;
            string attrStr;
            string defValue;

            StringBuilder sbu;
            Field[] fldarr;

            XmlElement elayout;
            string ctrlName;

            bool showButtonAdvanced;
            bool allowAdvanced;
            bool allowOptions;
            LinkedList<string> prevSearches;
            string[] sarr;
            XmlNode child;
            PageSearch.OneSearchDescriptor[] searches;
            XmlElement source;
            PageSearch.OneSearchDescriptor lastS;
            PageSearch.OneSearchDescriptor[] extraWordSearches;
            XmlElement extraWordSearchElement;
            PageSearch.OneSearchDescriptor lastExtraWordSearch;
            StringBuilder sb;
            List<string> listOfNames;
            PageSearch.OneSearchDescriptor[] pageTypeSearches;
            XmlElement pageTypeSearchElement;
            PageSearch.OneSearchDescriptor lastPageTypeSearch;
            List<string> listPageTypeNames;
            PageSearch.OneSearchDescriptor[] oneCategorySearches;
            XmlElement oneCategorySearchElement;
            PageSearch.OneSearchDescriptor lastOneCategorySearch;
            List<string> listCategoryNames;
            PageSearch.OneSearchDescriptor[] categoriesSearches;
            XmlElement categoriesSearchElement;

            Category[] cats;
            int catI;
            Category cat;
            XmlElement valueElement;
            DisplayElementTagInfo valueTag;

            PageSearch.OneSearchDescriptor[] fieldSearches;
            XmlElement fieldSearchElement;
            Page searchType;
            string pgStr;
            PageSearch.OneSearchDescriptor s;

            XmlDocument layoutXml;
            Dictionary<string, XmlElement> ruleDict;
            int i;
            XmlElement[] elems;
            PageElementType elemType;
            string choiceStr;
            DataList choiceList;
            List<string> choices;
            bool editList;

            PageSearch.OneSearchDescriptor[] orderSearches;
            XmlElement orderSearchElement;
            bool[] orderKeys;
            int j;

            PageSearch.OneSearchDescriptor lastCategoriesSearch;

            PageSearch tmpSearch;


            // The element's tag name selects the type and is matched without regard to case, so
            // <edittext> and <EditText> are the same. A name that is not a PageElementType member
            // makes Enum.Parse throw, and nothing is added.
            ElementType = (PageElementType)Enum.Parse(typeof(PageElementType), Element.Name, true);
            elemName = Element.GetAttribute("Name");
            fieldNo = -1;
            // A Name whose first character is a digit is read as a field number, so Name="2" later
            // looks up field 2 by index. Any other Name stays a field name or one of the @ names
            // handled below, and fieldNo stays -1.
            if (elemName.Length > 0 && char.IsNumber(elemName[0]))
                fieldNo = int.Parse(elemName);
            fieldValue = "";
            fld = null;

            Tag.XmlElement = Element;
            Tag.Page = ActivePage;

            // Key is the current element count of Display as text, read before this call adds
            // anything, so nested AddNode calls read their own counts. Extra controls of this
            // element use Key with suffixes such as "Browse", "EditList", "Any" or "_" plus an
            // index. The closing steps refer back to Key.
            ElementCount = Display.PageElementCount;
            string Key = (ElementCount).ToString();

            // One list is shared by the EditChoice paths here and in SearchOptionFields, and each
            // path clears it before filling it.
            choices = new List<string>();

            // ************* Handle IF attributes
            editable = false;
            // editable is raised only for field elements that found a field and for ActionCheck,
            // so most edit controls with no backing field end up read-only. valueDefaulted is set
            // only in the content step below and is acted on after the controls are added.
            valueDefaulted = false;
            action = PageFieldAction.None;
            opt_Caption = null;

            // IfPageType is passed through GetFieldFillableString with the active page and then
            // looked up as a page type name. The element and its children are skipped when the
            // database finds no such type. The test only asks whether that type exists, not
            // whether the active page has it.
            attrStr = Element.GetAttribute("IfPageType");
            if (attrStr != "")
            {
                if (mDatabase.GetPageType(
                    GetFieldFillableString(ActivePage, attrStr)) == null)
                    return;
            }

            // ConditionalField picks the page to test by prefix. "$Status" reads Status from the
            // active page. "^Status" or plain "Status" reads it from the topmost page. The element
            // is dropped when there is no topmost page, even for "$", and when "$" has no active
            // page. Both sides are compared case-insensitively: with ConditionalValue="done", a
            // value of "Done" passes and "Open" returns without adding anything.
            attrStr = Element.GetAttribute("ConditionalField");
            if (attrStr != "")
            {
                if (mTopmostPage == null)
                    return;
                tmpPage = mTopmostPage;
                if (attrStr.StartsWith("$"))
                {
                    attrStr = attrStr.Substring(1);
                    tmpPage = ActivePage;
                }
                else if (attrStr.StartsWith("^"))
                {
                    attrStr = attrStr.Substring(1);
                }
                if (tmpPage == null || tmpPage.GetField(attrStr, "", false).Value.ToLower()
                    != GetFieldFillableString(
                        ActivePage, Element.GetAttribute("ConditionalValue")).ToLower())
                    return;
            }

            // Action is optional. When it is given it is parsed without regard to case, and an
            // unknown name throws from Enum.Parse.
            if (Element.GetAttribute("Action") != "")
                action = (PageFieldAction)Enum.Parse(
                            typeof(PageFieldAction),
                            Element.GetAttribute("Action"), true);
            // Only LinkPage and SelectPage preset fieldValue, to the strings "true" or "false";
            // the preset stays "" when a needed page is missing. ActionCheck shows this preset;
            // for example, it shows "true" when the topmost page already links the active page.
            switch (action)
            {
                case PageFieldAction.LinkPage:
                    if (ActivePage != null && TopmostPage != null)
                    {
                        if (TopmostPage.IsLinkedPage(ActivePage))
                            fieldValue = "true";
                        else
                            fieldValue = "false";
                    }
                    break;
                // SelectPage reports whether IsPageSelected counts the active page as selected.
                // With no active page the value stays "".
                case PageFieldAction.SelectPage:
                    if (ActivePage != null)
                    {
                        if (IsPageSelected(ActivePage))
                            fieldValue = "true";
                        else
                            fieldValue = "false";
                    }
                    break;
            }

            // Caption goes through GetFieldFillableString with the active page, like the other
            // attribute values here. An absent Caption attribute reads as "", and several cases
            // below swap in their own default caption when the result is "".
            opt_Caption =
                GetFieldFillableString(ActivePage, Element.GetAttribute("Caption"));


            // *************** Determine content value
            switch (ElementType)
            {
                case PageElementType.Page:
                case PageElementType.AllPages:
                case PageElementType.Links:
                case PageElementType.PageTypes:
                case PageElementType.Search:
                    // SourcePage holds a page id in Guid text form. When it differs from the
                    // active page's DataId, or there is no active page, the page is fetched with
                    // mDatabase.RequestPage. It then replaces ActivePage for the rest of this call
                    // and for every child rendered from it. Text that is not a valid Guid makes
                    // the Guid constructor throw. Wizard is not in this list, so a Wizard renders
                    // with the page it was given.
                    attrStr = Element.GetAttribute("SourcePage");
                    if (!(string.IsNullOrEmpty(attrStr)))
                    {
                        if (ActivePage == null ||
                            ActivePage.DataId.ToString() != attrStr)
                        {
                            ActivePage = mDatabase.RequestPage(new Guid(attrStr));
                        }
                    }
                    // Each page a set or container shows is recorded in mReferencedPages. The
                    // Contains check keeps an id from repeating when the same page appears in
                    // several elements.
                    if (ActivePage != null)
                    {
                        if (!(mReferencedPages.Contains(ActivePage.DataId)))
                            mReferencedPages.Add(ActivePage.DataId);
                    }

                    // Tag.Page is reassigned after the SourcePage step so the controls added below
                    // carry the fetched page rather than the one passed in.
                    Tag.Page = ActivePage;
                    break;
                case PageElementType.Text:
                case PageElementType.FieldText:
                case PageElementType.Link:
                case PageElementType.FieldLink:
                case PageElementType.Button:
                case PageElementType.FieldButton:
                case PageElementType.EditText:
                case PageElementType.EditTextLines:
                case PageElementType.EditTextLinesBig:
                case PageElementType.EditTextLinesFill:
                case PageElementType.EditDate:
                case PageElementType.EditTime:
                case PageElementType.EditDateTime:
                case PageElementType.EditNumber:
                case PageElementType.EditCheck:
                case PageElementType.EditChoice:
                case PageElementType.EditFile:
                case PageElementType.File:
                    // DefaultValue wins over Default, which is read only when DefaultValue is
                    // empty or absent. An EditCheck without either gets bool.FalseString, so it
                    // shows the value False rather than an empty string.
                    defValue = Element.GetAttribute("DefaultValue");
                    if (defValue == "")
                        defValue = Element.GetAttribute("Default");
                    if (defValue == "" && ElementType == PageElementType.EditCheck)
                        defValue = bool.FalseString;

                    if (ActivePage != null)
                    {
                        // Numeric names read the field by index. Only the name lookup in the
                        // default case below stores the field in Tag.Field.
                        if (fieldNo != -1)
                        {
                            fld = ActivePage.GetField(fieldNo);
                        }
                        else
                        {
                            // Names are matched in lower case, so "@Name" and "@NAME" both give
                            // the page name. @name, @nameandtype and @filename leave fld null, so
                            // the editable step below is skipped for them and they stay not
                            // editable. An empty Name gives "", which the defaulting below
                            // replaces with defValue. Any other name asks the page for the field
                            // and passes defValue along.
                            switch (elemName.ToLower())
                            {
                                case "@name":
                                    fieldValue = ActivePage.Name;
                                    break;
                                case "@nameandtype":
                                    fieldValue = ActivePage.NameAndType;
                                    break;
                                case "@filename":
                                    fieldValue = mDatabase.RootFileName;
                                    break;
                                case "":
                                    fieldValue = "";
                                    break;
                                default:
                                    fld = ActivePage.GetField(elemName, defValue, false);
                                    Tag.Field = fld;
                                    break;
                            }
                        }
                    }
                    if (fld != null)
                    {
                        // A field is editable only when the page is not read-only,
                        // AllowPageEditing is on, and the element's ReadOnly attribute is not
                        // "true" in any case, so ReadOnly="TRUE" also locks it.
                        editable = (!ActivePage.IsReadOnly && AllowPageEditing);
                        if (editable)
                            editable = Element.GetAttribute("ReadOnly").ToLower() != "true";
                        // A field that exists in the layout but not yet on the page shows
                        // DefaultValue and sets valueDefaulted. That makes the control be marked as
                        // changed at the end. The same applies when there is no field and no
                        // special value.
                        if (fld.IsCreated)
                        {
                            fieldValue = fld.Value;
                        }
                        else
                        {
                            fieldValue = defValue;
                            valueDefaulted = true;
                        }
                    }
                    else if (string.IsNullOrEmpty(fieldValue))
                    {
                        // With no field found, an empty value falls back to the default and counts
                        // as defaulted. For example, a Text element with no Name and
                        // DefaultValue="n/a" shows "n/a". A non-empty value from @name or a
                        // LinkPage preset is kept as it is.
                        fieldValue = defValue;
                        valueDefaulted = true;
                    }
                    break;
                // ActionCheck has no field lookup. It shows the LinkPage or SelectPage preset and
                // falls back only to DefaultValue, not to Default. Its editable flag follows the
                // same page and ReadOnly rules as fields and reads ActivePage.IsReadOnly directly,
                // so an ActionCheck needs an active page.
                case PageElementType.ActionCheck:
                    if (fieldValue == "")
                        fieldValue = Element.GetAttribute("DefaultValue");
                    editable = (!ActivePage.IsReadOnly && AllowPageEditing);
                    if (editable)
                        editable = Element.GetAttribute("ReadOnly").ToLower() != "true";
                    break;
            }


            // *************** Based on Element type, the main work is done
            switch (ElementType)
            {
                // The summary starts with "Page Name: " and the page's name and type, then adds
                // one "Name: Value" line per non-empty field in GetFields order. Once the builder
                // passes 256 characters it is cut to its first 256 characters plus "...", and no
                // more fields are added: 300 characters become 259. Trim drops the trailing line
                // break of an untruncated summary before ProcessText.
                case PageElementType.SummaryText:
                    if (ActivePage != null)
                    {
                        sbu = new StringBuilder(256);
                        sbu.Append(string.Format("Page Name: {0}\r\n", ActivePage.NameAndType));
                        fldarr = ActivePage.GetFields();
                        foreach (Field fl in fldarr)
                        {
                            if (fl.Value != "")
                            {
                                sbu.Append(string.Format("{0}: {1}\r\n", fl.Name, fl.Value));
                                // The length test runs after each appended field, so one long
                                // value can push the text well past 256 before the cut.
                                if (sbu.Length > 256)
                                {
                                    sbu = new StringBuilder(sbu.ToString().Substring(0, 256) + @"...");
                                    break;
                                }
                            }
                        }
                        Display.AddTextElement(
                            ProcessText(sbu.ToString().Trim()),
                            Tag, false);
                    }
                    break;
                // Builds the same summary as SummaryText but shows it as a link under Key.
                // ShowAsText="true", in any case, is passed as the link's flag.
                case PageElementType.SummaryLink:
                    if (ActivePage != null)
                    {
                        sbu = new StringBuilder(256);
                        sbu.Append(string.Format("Page Name: {0}\r\n", ActivePage.NameAndType));
                        fldarr = ActivePage.GetFields();
                        foreach (Field fl in fldarr)
                        {
                            if (fl.Value != "")
                            {
                                sbu.Append(string.Format("{0}: {1}\r\n", fl.Name, fl.Value));
                                if (sbu.Length > 256)
                                {
                                    sbu = new StringBuilder(sbu.ToString().Substring(0, 256) + @"...");
                                    break;
                                }
                            }
                        }
                        Display.AddLinkElement(Key,
                            ProcessText(sbu.ToString().Trim()),
                            Element.GetAttribute("ShowAsText").ToLower() == "true",
                            Tag);
                    }
                    break;
                case PageElementType.Divider:
                    Display.AddDividerElement();
                    break;
                // BR and LD are short aliases of Break and LineDown. These markers add no content
                // and use no field or caption.
                case PageElementType.Break:
                case PageElementType.BR:
                    Display.AddBreakElement();
                    break;
                case PageElementType.LineDown:
                case PageElementType.LD:
                    Display.AddLineDownElement();
                    break;
                // The box starts with the Filter of the search element that GetSearchElement finds
                // for this element, filled from the active page. Without such an element,
                // fieldValue keeps what the earlier steps left, normally "".
                case PageElementType.SearchBox:
                    source = GetSearchElement(Element);
                    if (source != null)
                        fieldValue = GetFieldFillableString(ActivePage,
                            source.GetAttribute("Filter"));

                    // Both options default to on. Only the text "false", in any case, turns them
                    // off.
                    allowAdvanced = Element.GetAttribute("AllowAdvanced").ToLower() != "false";
                    allowOptions = Element.GetAttribute("AllowOptions").ToLower() != "false";
                    showButtonAdvanced = false;
                    showButtonNormal = false;
                    // ShowButton "false" shows no Search Now button, "advanced" shows it only in
                    // advanced mode, and "normal" only in normal mode. Any other value, including
                    // an absent attribute, shows it in both modes.
                    switch (Element.GetAttribute("ShowButton").ToLower())
                    {
                        case "false":
                            break;
                        case "advanced":
                            showButtonAdvanced = true;
                            break;
                        case "normal":
                            showButtonNormal = true;
                            break;
                        default:
                            showButtonNormal = true;
                            showButtonAdvanced = true;
                            break;
                    }

                    // A SearchBox with no content and advanced search allowed gets
                    // ADVANCED_SEARCH_LAYOUT written into the layout element itself. The change
                    // stays in the XmlDocument, so a later pass over the same element finds
                    // content and leaves it as it is.
                    if (allowAdvanced && Element.InnerXml == "")
                    {
                        Element.InnerXml = ADVANCED_SEARCH_LAYOUT;
                    }

                    // The combo lists a blank entry and then the stored previous searches in list
                    // order; for example, two stored searches a and b give "", a, b. With nothing
                    // stored, only the blank entry appears. The cast expects a LinkedList<string>
                    // stored under ("Search", "PreviousSearches").
                    prevSearches = (LinkedList<string>)GetExtraLifetimeValue("Search", "PreviousSearches", null);
                    if (prevSearches == null)
                    {
                        sarr = new string[] { "" };
                    }
                    else
                    {
                        sarr = new string[prevSearches.Count + 1];
                        sarr[0] = "";
                        prevSearches.CopyTo(sarr, 1);
                    }
                    // The search text box is the control registered under the plain Key. Its true
                    // flag is the same one EditChoice passes when Open is "true".
                    Display.AddComboBoxElement(Key, true, sarr,
                        fieldValue, null, CONTROL_WIDTH, Tag);

                    Display.AddBreakElement();
                    child = null;
                    // A non-empty ShowAdvanced selects advanced mode: an optional Search Now
                    // button, a "Hide Advanced Search" toggle, and the first child element named
                    // advanced in any case. Otherwise normal mode adds its optional button, the
                    // options link under Key plus SEARCH_SEARCHOPTIONSMENU and the "Advanced
                    // Search" toggle, then looks for the child named normal.
                    if (Element.GetAttribute("ShowAdvanced") != "")
                    {
                        if (showButtonAdvanced)
                        {
                            Display.AddButtonElement(
                                SEARCH_NOW_BUTTON, "Search Now", 0, 0, Tag);
                        }
                        Display.AddLinkElement(SEARCH_TOGGLEADVANCEDOPTIONS, "Hide Advanced\r\nSearch", false, Tag);

                        // The scan stops at the first matching element. If none matches, child
                        // ends null and no section content is rendered.
                        child = Element.FirstChild;
                        while (child != null)
                        {
                            if (child.NodeType == XmlNodeType.Element &&
                                (child as XmlElement).Name.ToLower() == "advanced")
                                break;
                            child = child.NextSibling;
                        }
                    }
                    else
                    {
                        if (showButtonNormal)
                        {
                            Display.AddButtonElement(
                                SEARCH_NOW_BUTTON, "Search Now", 0, 0, Tag);
                        }
                        if (allowOptions)
                        {
                            Display.AddLinkElement(Key + SEARCH_SEARCHOPTIONSMENU,
                                "Search\r\nOptions", false, Tag);
                        }
                        if (allowAdvanced)
                        {
                            Display.AddLinkElement(SEARCH_TOGGLEADVANCEDOPTIONS, "Advanced\r\nSearch", false, Tag);
                        }

                        child = Element.FirstChild;
                        while (child != null)
                        {
                            if (child.NodeType == XmlNodeType.Element &&
                                (child as XmlElement).Name.ToLower() == "normal")
                                break;
                            child = child.NextSibling;
                        }
                    }

                    // The chosen section's own children are rendered in document order. Element
                    // children go through AddNode with the same page and views, text and
                    // whitespace nodes go through AddTextElement, and every other node type is
                    // skipped.
                    if (child != null)
                    {
                        child = child.FirstChild;
                        while (child != null)
                        {
                            switch (child.NodeType)
                            {
                                case XmlNodeType.Attribute:
                                    break;
                                case XmlNodeType.CDATA:
                                    break;
                                case XmlNodeType.Comment:
                                    break;
                                case XmlNodeType.Document:
                                    break;
                                case XmlNodeType.DocumentFragment:
                                    break;
                                case XmlNodeType.DocumentType:
                                    break;
                                case XmlNodeType.Element:
                                    AddNode(ActivePage, child as XmlElement, ActiveViews);
                                    break;
                                case XmlNodeType.EndElement:
                                    break;
                                case XmlNodeType.EndEntity:
                                    break;
                                case XmlNodeType.Entity:
                                    break;
                                case XmlNodeType.EntityReference:
                                    break;
                                case XmlNodeType.Notation:
                                    break;
                                case XmlNodeType.ProcessingInstruction:
                                    break;
                                case XmlNodeType.SignificantWhitespace:
                                    break;
                                case XmlNodeType.Text:
                                    AddTextElement(child.Value, null);
                                    break;
                                case XmlNodeType.Whitespace:
                                    AddTextElement(child.Value, null);
                                    break;
                                case XmlNodeType.XmlDeclaration:
                                    break;
                            }
                            child = child.NextSibling;
                        }
                        // In advanced mode, with a section found and advanced buttons on, a second
                        // Search Now button follows the section content, after the one added
                        // before it.
                        if (Element.GetAttribute("ShowAdvanced") != "")
                        {
                            if (showButtonAdvanced)
                            {
                                Display.AddButtonElement(
                                    SEARCH_NOW_BUTTON, "Search Now", 0, 0, Tag);
                            }
                        }
                    }
                    break;
                // Search option elements share one parsed filter per SearchName. The descriptors
                // are looked up with GetExtraLoadValue under ("Search", SearchName). Only on a
                // miss is the search element's Filter parsed and stored, so the next option
                // element with the same SearchName reuses the array. Each option reads the last
                // descriptor of that array.
                case PageElementType.SearchOptionSource:
                    fieldValue = "";
                    searches = (PageSearch.OneSearchDescriptor[])GetExtraLoadValue("Search", Element.GetAttribute("SearchName"), null);
                    if (searches == null)
                    {
                        source = GetSearchElement(Element);
                        if (source != null)
                        {
                            PageSearch.ParseFilter(mDatabase, GetFieldFillableString(ActivePage,
                                source.GetAttribute("Filter")), SetSource.None, ref searches);
                            SetExtraLoadValue("Search", Element.GetAttribute("SearchName"), searches);
                        }
                    }
                    // The last descriptor's Src picks the combo entry. Sources without a matching
                    // entry, and a missing search, leave the blank entry selected.
                    if (searches != null)
                    {
                        lastS = searches[searches.Length - 1];
                        switch (lastS.Src)
                        {
                            case SetSource.Pages:
                                fieldValue = SEARCHOPTIONS_SOURCE_ALLPAGES;
                                break;
                            case SetSource.RecentPages:
                                fieldValue = SEARCHOPTIONS_SOURCE_RECENTPAGES;
                                break;
                            case SetSource.Favorites:
                                fieldValue = SEARCHOPTIONS_SOURCE_FAVORITES;
                                break;
                            case SetSource.ActivePageLinks:
                                fieldValue = SEARCHOPTIONS_SOURCE_LINKS;
                                break;
                            case SetSource.ArchivePages:
                                fieldValue = SEARCHOPTIONS_SOURCE_OLDPAGES;
                                break;
                            default:
                                fieldValue = "";
                                break;
                        }
                    }
                    if (opt_Caption == "")
                        opt_Caption = "Source:";
                    // The links source is offered only when there is a topmost page that is not
                    // the home page. Otherwise the list has five entries, with the blank entry
                    // first.
                    if (mTopmostPage != null && !mTopmostPage.IsHomePage)
                        Display.AddComboBoxElement(Key, false,
                            new string[] { "", SEARCHOPTIONS_SOURCE_ALLPAGES,
                                SEARCHOPTIONS_SOURCE_RECENTPAGES,
                                SEARCHOPTIONS_SOURCE_FAVORITES,
                                SEARCHOPTIONS_SOURCE_LINKS,
                                SEARCHOPTIONS_SOURCE_OLDPAGES },
                            fieldValue, opt_Caption, 0, Tag);
                    else
                        Display.AddComboBoxElement(Key, false,
                            new string[] { "", SEARCHOPTIONS_SOURCE_ALLPAGES,
                                SEARCHOPTIONS_SOURCE_RECENTPAGES,
                                SEARCHOPTIONS_SOURCE_FAVORITES,
                                SEARCHOPTIONS_SOURCE_OLDPAGES },
                            fieldValue, opt_Caption, 0, Tag);
                    break;
                // The edit box shows the last descriptor's words that apply to any field, each
                // followed by a space. A word that PageSearch.CanBeToken rejects is wrapped in
                // double quotes: if it rejects red car, the words apple and red car give apple
                // "red car" with a trailing space. The capacity of 16 characters per word is only
                // a starting size.
                case PageElementType.SearchOptionExtraSearchWords:
                    fieldValue = "";
                    extraWordSearches = (PageSearch.OneSearchDescriptor[])GetExtraLoadValue("Search", Element.GetAttribute("SearchName"), null);
                    if (extraWordSearches == null)
                    {
                        extraWordSearchElement = GetSearchElement(Element);
                        if (extraWordSearchElement != null)
                        {
                            PageSearch.ParseFilter(mDatabase, GetFieldFillableString(ActivePage,
                                extraWordSearchElement.GetAttribute("Filter")), SetSource.None, ref extraWordSearches);
                            SetExtraLoadValue("Search", Element.GetAttribute("SearchName"), extraWordSearches);
                        }
                    }
                    if (extraWordSearches != null)
                    {
                        lastExtraWordSearch = extraWordSearches[extraWordSearches.Length - 1];
                        if (lastExtraWordSearch.NonSpecificFieldCriteria != null)
                        {
                            sb = new StringBuilder(lastExtraWordSearch.NonSpecificFieldCriteria.Count * 16);
                            foreach (string ec in lastExtraWordSearch.NonSpecificFieldCriteria)
                            {
                                if (RenriLix.Data.PageSearch.CanBeToken(ec))
                                {
                                    sb.Append(ec);
                                }
                                else
                                {
                                    sb.Append(@"""");
                                    sb.Append(ec);
                                    sb.Append(@"""");
                                }
                                sb.Append(' ');
                            }
                            fieldValue = sb.ToString();
                        }
                    }
                    if (opt_Caption == "")
                        opt_Caption = "Extra word/phrases (any field): ";
                    // The caption is a separate text element placed before a half-width edit box,
                    // and the edit box's own caption argument gets null.
                    Display.AddTextElement(opt_Caption, Tag, false);
                    Display.AddOneLineEditBoxElement(Key,
                        fieldValue, null, CONTROL_WIDTH / 2, 0, Tag);
                    break;
                // Kind combines a blank entry, all page type names and then all category names
                // into one list. This case reads no search, so the selection is whatever
                // fieldValue holds from the earlier steps, normally "".
                case PageElementType.SearchOptionKind:
                    listOfNames = new List<string>(8);
                    listOfNames.Add("");

                    mDatabase.GetPageTypeNames(listOfNames);
                    mDatabase.GetCategoryNames(listOfNames);

                    if (opt_Caption == "")
                        opt_Caption = "Restrict Search to:";

                    Display.AddComboBoxElement(Key, false,
                        listOfNames.ToArray(),
                        fieldValue, opt_Caption, 0, Tag);
                    break;
                // The selection is the last descriptor's TemplateCriteria, and the list is a blank
                // entry plus every page type name.
                case PageElementType.SearchOptionPagetype:
                    fieldValue = "";
                    pageTypeSearches = (PageSearch.OneSearchDescriptor[])GetExtraLoadValue("Search", Element.GetAttribute("SearchName"), null);
                    if (pageTypeSearches == null)
                    {
                        pageTypeSearchElement = GetSearchElement(Element);
                        if (pageTypeSearchElement != null)
                        {
                            PageSearch.ParseFilter(mDatabase, GetFieldFillableString(ActivePage,
                                pageTypeSearchElement.GetAttribute("Filter")), SetSource.None, ref pageTypeSearches);
                            SetExtraLoadValue("Search", Element.GetAttribute("SearchName"), pageTypeSearches);
                        }
                    }
                    if (pageTypeSearches != null)
                    {
                        lastPageTypeSearch = pageTypeSearches[pageTypeSearches.Length - 1];
                        fieldValue = lastPageTypeSearch.TemplateCriteria;
                    }
                    listPageTypeNames = new List<string>(8);
                    listPageTypeNames.Add("");

                    mDatabase.GetPageTypeNames(listPageTypeNames);

                    if (opt_Caption == "")
                        opt_Caption = "Type:";

                    Display.AddComboBoxElement(Key, false,
                        listPageTypeNames.ToArray(),
                        fieldValue, opt_Caption, 0, Tag);
                    break;
                case PageElementType.SearchOptionOneCategory:
                    fieldValue = "";
                    oneCategorySearches = (PageSearch.OneSearchDescriptor[])GetExtraLoadValue("Search", Element.GetAttribute("SearchName"), null);
                    if (oneCategorySearches == null)
                    {
                        oneCategorySearchElement = GetSearchElement(Element);
                        if (oneCategorySearchElement != null)
                        {
                            PageSearch.ParseFilter(mDatabase, GetFieldFillableString(ActivePage,
                                oneCategorySearchElement.GetAttribute("Filter")), SetSource.None, ref oneCategorySearches);
                            SetExtraLoadValue("Search", Element.GetAttribute("SearchName"), oneCategorySearches);
                        }
                    }
                    if (oneCategorySearches != null)
                    {
                        lastOneCategorySearch = oneCategorySearches[oneCategorySearches.Length - 1];
                        // Only the first category criterion is shown. A search with no criteria
                        // list, or an empty one, keeps the blank entry.
                        if (lastOneCategorySearch.CategoryCriteria != null &&
                            lastOneCategorySearch.CategoryCriteria.Count > 0)
                            fieldValue = lastOneCategorySearch.CategoryCriteria[0];
                    }
                    listCategoryNames = new List<string>(4);
                    listCategoryNames.Add("");

                    mDatabase.GetCategoryNames(listCategoryNames);

                    if (opt_Caption == "")
                        opt_Caption = "Category:";

                    Display.AddComboBoxElement(Key, false,
                        listCategoryNames.ToArray(),
                        fieldValue, opt_Caption, 0, Tag);
                    break;
                case PageElementType.SearchOptionCategories:
                    fieldValue = "";
                    categoriesSearches = (PageSearch.OneSearchDescriptor[])GetExtraLoadValue("Search", Element.GetAttribute("SearchName"), null);
                    if (categoriesSearches == null)
                    {
                        categoriesSearchElement = GetSearchElement(Element);
                        if (categoriesSearchElement != null)
                        {
                            PageSearch.ParseFilter(mDatabase, GetFieldFillableString(ActivePage,
                                categoriesSearchElement.GetAttribute("Filter")), SetSource.None, ref categoriesSearches);
                            SetExtraLoadValue("Search", Element.GetAttribute("SearchName"), categoriesSearches);
                        }
                    }
                    lastCategoriesSearch = null;
                    if (categoriesSearches != null)
                    {
                        lastCategoriesSearch = categoriesSearches[categoriesSearches.Length - 1];
                    }

                    // Categories renders one checkbox per category that has a value sub-element.
                    // With no categories at all, nothing is added, not even the leading break.
                    cats = mDatabase.GetCategories();
                    if (cats.Length > 0)
                    {
                        Display.AddBreakElement();
                        for (catI = 0; catI < cats.Length; catI++)
                        {
                            cat = cats[catI];
                            // Checkbox names are Key, "_" and the category's index in
                            // GetCategories. With categories A, B and C and no sub-element for B,
                            // the boxes are Key_0 and Key_2.
                            elemName = Key + "_" + catI.ToString();
                            valueElement = GetSearchOptionValueSubElement(Element, cat.Name);
                            if (valueElement != null)
                            {
                                // Type="Category" is written onto the layout's value sub-element,
                                // and the copied tag points at that sub-element rather than at the
                                // option element.
                                valueElement.SetAttribute("Type", "Category");
                                valueTag = new DisplayElementTagInfo(Tag);
                                valueTag.XmlElement = valueElement;
                                // A box is checked when the last descriptor's CategoryCriteria
                                // contains the category name in lower case. The lower-cased name
                                // is what is looked up, not the name as stored.
                                if (lastCategoriesSearch != null && lastCategoriesSearch.CategoryCriteria != null
                                    && lastCategoriesSearch.CategoryCriteria.Contains(cat.Name.ToLower()))
                                    fieldValue = bool.TrueString;
                                else
                                    fieldValue = bool.FalseString;
                                Display.AddCheckBoxElement(elemName, cat.Name, fieldValue, valueTag);
                                Display.AddTextElement(" ");
                            }
                        }
                    }
                    break;
                // SearchOptionFields builds one row per edit field of a page type. The PageType
                // attribute wins; otherwise the last descriptor's TemplateCriteria is used. If
                // neither names a page type the database knows, only the any-field row below can
                // appear.
                case PageElementType.SearchOptionFields:
                    fieldValue = "";
                    fieldSearches = (PageSearch.OneSearchDescriptor[])GetExtraLoadValue("Search", Element.GetAttribute("SearchName"), null);
                    if (fieldSearches == null)
                    {
                        fieldSearchElement = GetSearchElement(Element);
                        if (fieldSearchElement != null)
                        {
                            PageSearch.ParseFilter(mDatabase, GetFieldFillableString(ActivePage,
                                fieldSearchElement.GetAttribute("Filter")), SetSource.None, ref fieldSearches);
                            SetExtraLoadValue("Search", Element.GetAttribute("SearchName"), fieldSearches);
                        }
                    }
                    searchType = null;
                    pgStr = Element.GetAttribute("PageType");
                    s = null;
                    if (fieldSearches != null)
                    {
                        s = fieldSearches[fieldSearches.Length - 1];
                    }
                    if (pgStr == "" && s != null && s.TemplateCriteria != null)
                        pgStr = s.TemplateCriteria;
                    if (pgStr != "")
                        searchType = mDatabase.GetPageType(pgStr);
                    if (searchType != null)
                    {
                        choices.Clear();
                        // FindEditLayoutElements searches the type's layout document and fills
                        // ruleDict. Its values are copied into an array so rows can be numbered,
                        // and the numbering follows the order in which the dictionary's Values
                        // yield them.
                        layoutXml = searchType.GetLayoutDocument(false);
                        ruleDict = new Dictionary<string, XmlElement>();
                        FindEditLayoutElements(layoutXml.DocumentElement, ruleDict);

                        elems = new XmlElement[ruleDict.Count];
                        ruleDict.Values.CopyTo(elems, 0);

                        for (i = 0; i < ruleDict.Count; i++)
                        {
                            elayout = elems[i];
                            elemName = Key + "_" + i.ToString();
                            // Field names are lower-cased before use, both as keys into
                            // SpecificFieldCriteria and to find the value sub-element. A row shows
                            // only the first criterion stored for its field.
                            ctrlName = elayout.GetAttribute("Name").ToLower();
                            fieldValue = "";
                            if (s != null && s.SpecificFieldCriteria != null)
                            {
                                if (s.SpecificFieldCriteria.ContainsKey(ctrlName))
                                {
                                    fieldValue = s.SpecificFieldCriteria[ctrlName][0];
                                }
                            }

                            // A field gets a row only when the option element has a value
                            // sub-element for it. The element type is parsed from the layout
                            // element's tag name and written to the sub-element's Type attribute.
                            // Fields whose type has no case below get nothing more.
                            valueElement = GetSearchOptionValueSubElement(Element, ctrlName);
                            if (valueElement != null)
                            {
                                valueTag = new DisplayElementTagInfo(Tag);
                                valueTag.XmlElement = valueElement;

                                elemType = (PageElementType)Enum.Parse(typeof(PageElementType),
                                    elayout.Name, true);
                                valueElement.SetAttribute("Type", elemType.ToString());
                                opt_Caption = valueElement.GetAttribute("Caption");

                                switch (elemType)
                                {
                                    // Search choices are the field's choices with "=" in front: a
                                    // list of Red and Blue gives "", "=Red", "=Blue", with the
                                    // blank entry inserted at the top when missing. Choices text
                                    // is split on CRLF, LF and |, so an empty Choices gives the
                                    // single entry "=" plus the inserted blank.
                                    case PageElementType.EditChoice:
                                        choices.Clear();
                                        choiceStr = elayout.GetAttribute("List");
                                        if (choiceStr != "")
                                        {
                                            switch ((choiceStr.ToLower()))
                                            {
                                                case "@pagetypes":
                                                    foreach (string pn in mDatabase.GetPageTypeNames())
                                                    {
                                                        choices.Add(@"=" + pn);
                                                    }
                                                    break;
                                                default:
                                                    choiceList = mDatabase.GetDataList(choiceStr);
                                                    if (choiceList != null)
                                                    {
                                                        foreach (string s1 in choiceList.GetContentAsArray())
                                                        {
                                                            choices.Add(@"=" + s1);
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            foreach (string s1 in elayout.GetAttribute("Choices").Replace("\r\n", "\n").Replace('|', '\n').Split('\n'))
                                            {
                                                choices.Add(@"=" + s1);
                                            }
                                        }
                                        if (!(choices.Contains("")))
                                            choices.Insert(0, "");

                                        if (opt_Caption == "")
                                            opt_Caption = @"> " + ctrlName + " is";

                                        // The caption is a link named elemName plus
                                        // SEARCH_TEXTFIELDBROWSETYPE, followed by an open combo
                                        // under elemName itself.
                                        Display.AddLinkElement(elemName + SEARCH_TEXTFIELDBROWSETYPE,
                                            opt_Caption, false, valueTag);

                                        Display.AddComboBoxElement(elemName, true,
                                            choices.ToArray(),
                                            fieldValue, null, 0, valueTag);
                                        Display.AddBreakElement();
                                        // Each handled type ends with continue, which moves
                                        // straight to the next field row.
                                        continue;
                                    case PageElementType.EditCheck:
                                        // Stored criteria "=True" and "=False" are shown as the
                                        // checked and unchecked entries. Any other value,
                                        // including "", is passed through unchanged as the
                                        // selection.
                                        if (fieldValue == @"=True")
                                            fieldValue = SEARCHOPTIONS_FIELDCHECK_CHECKED;
                                        else if (fieldValue == @"=False")
                                            fieldValue = SEARCHOPTIONS_FIELDCHECK_UNCHECKED;

                                        if (opt_Caption == "")
                                            opt_Caption = @"> " + ctrlName + " is";
                                        Display.AddTextElement(opt_Caption, valueTag, false);

                                        Display.AddComboBoxElement(elemName, false,
                                            new string[] { "", SEARCHOPTIONS_FIELDCHECK_CHECKED, SEARCHOPTIONS_FIELDCHECK_UNCHECKED },
                                            fieldValue, null, 0, valueTag);
                                        Display.AddBreakElement();
                                        continue;
                                    // Date, time, number and text fields share one row shape: a
                                    // caption link, a half-width one-line edit box holding the raw
                                    // criterion text, and a break. Their default caption lacks the
                                    // " is" that the choice and check forms add.
                                    case PageElementType.EditDate:
                                    case PageElementType.EditTime:
                                    case PageElementType.EditDateTime:
                                    case PageElementType.EditNumber:
                                        if (opt_Caption == "")
                                            opt_Caption = @"> " + ctrlName;
                                        Display.AddLinkElement(elemName + SEARCH_TEXTFIELDBROWSETYPE,
                                            opt_Caption, false, valueTag);
                                        Display.AddOneLineEditBoxElement(elemName,
                                            fieldValue, null, CONTROL_WIDTH / 2, 0, valueTag);
                                        Display.AddBreakElement();
                                        continue;
                                    case PageElementType.EditText:
                                    case PageElementType.EditTextLines:
                                    case PageElementType.EditTextLinesBig:
                                    case PageElementType.EditTextLinesFill:
                                        if (opt_Caption == "")
                                            opt_Caption = @"> " + ctrlName;
                                        Display.AddLinkElement(elemName + SEARCH_TEXTFIELDBROWSETYPE,
                                            opt_Caption, false, valueTag);
                                        Display.AddOneLineEditBoxElement(elemName,
                                            fieldValue, null, CONTROL_WIDTH / 2, 0, valueTag);
                                        Display.AddBreakElement();
                                        continue;
                                }
                            }
                        }
                    }
                    // A value sub-element found with the empty name adds an "any single field" row
                    // under Key plus "Any". Its value is the criterion stored under the empty key
                    // in SpecificFieldCriteria.
                    valueElement = GetSearchOptionValueSubElement(Element, "");
                    if (valueElement != null)
                    {
                        elemName = Key + "Any";
                        fieldValue = "";
                        // fieldSearches being non-null means s was set above to its last
                        // descriptor, so s is not null here.
                        if (fieldSearches != null && s.SpecificFieldCriteria != null)
                        {
                            if (s.SpecificFieldCriteria.ContainsKey(""))
                            {
                                fieldValue = s.SpecificFieldCriteria[""][0];
                            }
                        }

                        valueTag = new DisplayElementTagInfo(Tag);
                        valueTag.XmlElement = valueElement;

                        Display.AddBreakElement();
                        opt_Caption = valueElement.GetAttribute("Caption");
                        if (opt_Caption == "")
                            opt_Caption = @"> Any Single Field";
                        Display.AddLinkElement(elemName + SEARCH_TEXTFIELDBROWSETYPE,
                            opt_Caption, false, valueTag);
                        Display.AddOneLineEditBoxElement(elemName,
                            fieldValue, null, CONTROL_WIDTH / 2, 0, valueTag);
                        Display.AddBreakElement();

                        // The sub-element's Type is written after its controls are added, and is
                        // set to EditText.
                        valueElement.SetAttribute("Type", "EditText");
                    }
                    break;
                // The sort choice comes from the last descriptor that has OrderKeys, scanning
                // backwards, and OrderKeys needs at least two entries. The mapping is: [true,true]
                // gives ASCENDING, [true,false] gives ASCENDINGDESCENDING, [false,true] gives
                // DESCENDINGASCENDING, [false,false] gives DESCENDING. With no OrderKeys anywhere,
                // SEARCHOPTIONS_SORT_DEFAULT stays selected.
                case PageElementType.SearchOptionOrder:
                    fieldValue = SEARCHOPTIONS_SORT_DEFAULT;
                    orderSearches = (PageSearch.OneSearchDescriptor[])GetExtraLoadValue("Search", Element.GetAttribute("SearchName"), null);
                    if (orderSearches == null)
                    {
                        orderSearchElement = GetSearchElement(Element);
                        if (orderSearchElement != null)
                        {
                            PageSearch.ParseFilter(mDatabase, GetFieldFillableString(ActivePage,
                                orderSearchElement.GetAttribute("Filter")), SetSource.None, ref orderSearches);
                            SetExtraLoadValue("Search", Element.GetAttribute("SearchName"), orderSearches);
                        }
                    }
                    if (orderSearches != null)
                    {
                        orderKeys = null;
                        for (j = orderSearches.Length - 1; j >= 0; j--)
                        {
                            if (orderSearches[j].OrderKeys != null)
                            {
                                orderKeys = orderSearches[j].OrderKeys;
                                break;
                            }
                        }
                        if (orderKeys != null)
                        {
                            if (orderKeys[0])
                            {
                                if (orderKeys[1])
                                    fieldValue = SEARCHOPTIONS_SORT_ASCENDING;
                                else
                                    fieldValue = SEARCHOPTIONS_SORT_ASCENDINGDESCENDING;
                            }
                            else
                            {
                                if (orderKeys[1])
                                    fieldValue = SEARCHOPTIONS_SORT_DESCENDINGASCENDING;
                                else
                                    fieldValue = SEARCHOPTIONS_SORT_DESCENDING;
                            }
                        }
                    }
                    if (opt_Caption == "")
                        opt_Caption = "Sort Order:";
                    // The default entry is listed first, so it is the one shown when no descriptor
                    // carries OrderKeys.
                    Display.AddComboBoxElement(Key, false,
                        new string[] { SEARCHOPTIONS_SORT_DEFAULT,
                            SEARCHOPTIONS_SORT_ASCENDING,
                            SEARCHOPTIONS_SORT_DESCENDING,
                            SEARCHOPTIONS_SORT_ASCENDINGDESCENDING,
                            SEARCHOPTIONS_SORT_DESCENDINGASCENDING },
                        fieldValue, opt_Caption, 0, Tag);
                    break;
                // EditText is a one-line box of EDIT_TEXT_ONELINE_CONTROL_WIDTH. Read-only is
                // applied after the box is added, by Key.
                case PageElementType.EditText:
                    Display.AddOneLineEditBoxElement(Key,
                        fieldValue, opt_Caption,
                        EDIT_TEXT_ONELINE_CONTROL_WIDTH, 0, Tag);
                    if (!editable)
                        Display.SetPageElementReadOnly(Key, true);
                    break;
                // Dates add a "..." button under Key plus "Browse" only when the field is editable
                // and AllowBrowse is not "false". ValidateDateField runs after the box exists
                // under Key, and read-only is applied last.
                case PageElementType.EditDate:
                    Display.AddOneLineEditBoxElement(Key,
                        fieldValue, opt_Caption,
                        DATE_CONTROL_WIDTH, DATE_CONTROL_WIDTH, Tag);
                    if (editable)
                    {
                        if (Element.GetAttribute("AllowBrowse").ToLower() != "false")
                            Display.AddButtonElement(Key + "Browse", "...", 0, 0, Tag);
                    }
                    ValidateDateField(Key, ActivePage, true, true, true);
                    if (!editable)
                        Display.SetPageElementReadOnly(Key, true);
                    break;
                case PageElementType.EditDateTime:
                    Display.AddOneLineEditBoxElement(Key,
                        fieldValue, opt_Caption,
                        DATETIME_CONTROL_WIDTH, DATETIME_CONTROL_WIDTH, Tag);
                    if (editable)
                    {
                        if (Element.GetAttribute("AllowBrowse").ToLower() != "false")
                            Display.AddButtonElement(Key + "Browse", "...", 0, 0, Tag);
                    }
                    ValidateDateField(Key, ActivePage, true, true, true);
                    if (!editable)
                        Display.SetPageElementReadOnly(Key, true);
                    break;
                case PageElementType.EditTime:
                    Display.AddOneLineEditBoxElement(Key,
                        fieldValue, opt_Caption,
                        TIME_CONTROL_WIDTH, TIME_CONTROL_WIDTH, Tag);
                    if (editable)
                    {
                        if (Element.GetAttribute("AllowBrowse").ToLower() != "false")
                            Display.AddButtonElement(Key + "Browse", "...", 0, 0, Tag);
                    }
                    ValidateTimeField(Key, ActivePage, true, true, true);
                    if (!editable)
                        Display.SetPageElementReadOnly(Key, true);
                    break;
                // Numbers use the same shape as dates but get no browse button.
                // ValidateNumberField checks the value under Key.
                case PageElementType.EditNumber:
                    Display.AddOneLineEditBoxElement(Key,
                        fieldValue, opt_Caption,
                        NUMBER_CONTROL_WIDTH, NUMBER_CONTROL_WIDTH, Tag);
                    ValidateNumberField(Key, ActivePage, true, true, true);
                    if (!editable)
                        Display.SetPageElementReadOnly(Key, true);
                    break;
                // ActionCheck is a checkbox without a caption that shows the LinkPage or
                // SelectPage state. It is made read-only only on a page that is not the home page,
                // so on the home page this code leaves it unlocked whatever editable says.
                case PageElementType.ActionCheck:
                    Display.AddCheckBoxElement(Key,
                        null, fieldValue, Tag);
                    if (ActivePage != null && !ActivePage.IsHomePage)
                    {
                        if (!editable)
                            Display.SetPageElementReadOnly(Key, true);
                    }
                    break;
                case PageElementType.EditCheck:
                    Display.AddCheckBoxElement(Key,
                        opt_Caption,
                        fieldValue, Tag);
                    if (!editable)
                        Display.SetPageElementReadOnly(Key, true);
                    break;
                // File elements show an image taken from the field, with a preview when Preview is
                // "true" in any case. They are neither locked nor unlocked here, and fld is null
                // for special names or when there is no page.
                case PageElementType.EditFile:
                case PageElementType.File:
                    Display.AddImageElement(Key, opt_Caption,
                        GetFieldImage(fld,
                        Element.GetAttribute("Preview").ToLower() == "true"),
                        CONTROL_WIDTH, Tag);
                    break;
                // The link caption falls back in order: Caption, then the field value after
                // ProcessText, then AlternateCaption. For example, no Caption, an empty field and
                // AlternateCaption="(none)" show "(none)".
                case PageElementType.Link:
                case PageElementType.FieldLink:
                    if (opt_Caption == "")
                        opt_Caption = ProcessText(fieldValue);
                    if (opt_Caption == "")
                        opt_Caption = Element.GetAttribute("AlternateCaption");
                    Display.AddLinkElement(Key, opt_Caption,
                        Element.GetAttribute("ShowAsText").ToLower() == "true",
                        Tag);
                    break;
                // Buttons use the same three-step caption fallback as links.
                case PageElementType.Button:
                case PageElementType.FieldButton:
                    if (opt_Caption == "")
                        opt_Caption = ProcessText(fieldValue);
                    if (opt_Caption == "")
                        opt_Caption = Element.GetAttribute("AlternateCaption");
                    Display.AddButtonElement(Key, opt_Caption, 0, 0, Tag);
                    break;
                // EditChoice fills its list from one of three places. List="@pagetypes" (any case)
                // gives the page type names and turns list editing off. Any other List names a
                // data list, and an unknown name gives an empty list. Without List, Choices is
                // split on CRLF, LF and |, so "Low|Medium|High" gives three entries, and list
                // editing is off. EditList="false" also turns editing off.
                case PageElementType.EditChoice:
                    choiceStr = Element.GetAttribute("List");
                    editList = Element.GetAttribute("EditList").ToLower() != "false";
                    choices.Clear();
                    if (choiceStr != "")
                    {
                        switch ((choiceStr.ToLower()))
                        {
                            case "@pagetypes":
                                foreach (string pn in mDatabase.GetPageTypeNames())
                                {
                                    choices.Add(pn);
                                }
                                editList = false;
                                break;
                            default:
                                choiceList = mDatabase.GetDataList(Element.GetAttribute("List"));
                                if (choiceList != null)
                                    choices.AddRange(choiceList.GetContentAsArray());
                                break;
                        }
                    }
                    else
                    {
                        editList = false;
                        choices.AddRange(Element.GetAttribute("Choices").Replace("\r\n", "\n").Replace('|', '\n').Split('\n'));
                    }
                    // Open="true" passes true to the combo, the same flag the search box and the
                    // search field choices use.
                    if (Element.GetAttribute("Open").ToLower() == "true")
                        Display.AddComboBoxElement(Key, true,
                            choices.ToArray(),
                            fieldValue, opt_Caption, 0, Tag);
                    else
                        Display.AddComboBoxElement(Key, false,
                            choices.ToArray(),
                            fieldValue, opt_Caption, 0, Tag);
                    // The "..." button under Key plus "EditList" appears only for an editable
                    // field whose list came from a named data list, with EditList not "false".
                    if (editable)
                    {
                        if (editList)
                            Display.AddButtonElement(Key + "EditList", "...", 0, 0, Tag);
                    }
                    if (!editable)
                        Display.SetPageElementReadOnly(Key, true);
                    // The shared choices list is emptied again after use.
                    choices.Clear();
                    break;
                // The multi-line boxes differ only in height: MULTILINE_EDIT_HEIGHT here and
                // MULTILINE_EDIT_HEIGHT_BIG for the big form. The fill form takes no size.
                case PageElementType.EditTextLines:
                    Display.AddMultiLineEditBoxElement(Key,
                        fieldValue, opt_Caption,
                        EDIT_TEXT_MULTILINE_CONTROL_WIDTH, MULTILINE_EDIT_HEIGHT, Tag);
                    if (!editable)
                        Display.SetPageElementReadOnly(Key, true);
                    break;
                case PageElementType.EditTextLinesBig:
                    Display.AddMultiLineEditBoxElement(Key,
                        fieldValue, opt_Caption,
                        EDIT_TEXT_MULTILINE_CONTROL_WIDTH, MULTILINE_EDIT_HEIGHT_BIG, Tag);
                    if (!editable)
                        Display.SetPageElementReadOnly(Key, true);
                    break;
                case PageElementType.EditTextLinesFill:
                    Display.AddFillEditBoxElement(Key,
                        fieldValue, opt_Caption, Tag);
                    if (!editable)
                        Display.SetPageElementReadOnly(Key, true);
                    break;
                // Text picks the first non-empty value among Caption, the field value,
                // AlternateCaption and the element's inner text, then runs it through ProcessText.
                // For example, <Text>Hello</Text> with no Name and no attributes has fieldValue ""
                // after defaulting, so it shows Hello.
                case PageElementType.Text:
                case PageElementType.FieldText:
                    if (opt_Caption != "")
                        fieldValue = opt_Caption;
                    if (fieldValue == "")
                        fieldValue = Element.GetAttribute("AlternateCaption");
                    if (fieldValue == "")
                        fieldValue = Element.InnerText;
                    Display.AddTextElement(ProcessText(fieldValue), Tag, true);
                    break;
                // A View renders its children only when ActiveViews contains its Name, compared
                // with exact, case-sensitive string equality. Children are handled the same way as
                // in the search box sections.
                case PageElementType.View:
                    if (ActiveViews.Contains(Element.GetAttribute("Name")))
                    {
                        child = Element.FirstChild;
                        while (child != null)
                        {
                            switch (child.NodeType)
                            {
                                case XmlNodeType.Attribute:
                                    break;
                                case XmlNodeType.CDATA:
                                    break;
                                case XmlNodeType.Comment:
                                    break;
                                case XmlNodeType.Document:
                                    break;
                                case XmlNodeType.DocumentFragment:
                                    break;
                                case XmlNodeType.DocumentType:
                                    break;
                                case XmlNodeType.Element:
                                    AddNode(ActivePage, child as XmlElement, ActiveViews);
                                    break;
                                case XmlNodeType.EndElement:
                                    break;
                                case XmlNodeType.EndEntity:
                                    break;
                                case XmlNodeType.Entity:
                                    break;
                                case XmlNodeType.EntityReference:
                                    break;
                                case XmlNodeType.Notation:
                                    break;
                                case XmlNodeType.ProcessingInstruction:
                                    break;
                                case XmlNodeType.SignificantWhitespace:
                                    break;
                                case XmlNodeType.Text:
                                    AddTextElement(child.Value, null);
                                    break;
                                case XmlNodeType.Whitespace:
                                    AddTextElement(child.Value, null);
                                    break;
                                case XmlNodeType.XmlDeclaration:
                                    break;
                            }
                            child = child.NextSibling;
                        }
                    }
                    break;
                // Page and Wizard render all their children with the current ActivePage, which for
                // Page may be the SourcePage page fetched above.
                case PageElementType.Page:
                case PageElementType.Wizard:
                    child = Element.FirstChild;
                    while (child != null)
                    {
                        switch (child.NodeType)
                        {
                            case XmlNodeType.Attribute:
                                break;
                            case XmlNodeType.CDATA:
                                break;
                            case XmlNodeType.Comment:
                                break;
                            case XmlNodeType.Document:
                                break;
                            case XmlNodeType.DocumentFragment:
                                break;
                            case XmlNodeType.DocumentType:
                                break;
                            case XmlNodeType.Element:
                                AddNode(ActivePage, child as XmlElement, ActiveViews);
                                break;
                            case XmlNodeType.EndElement:
                                break;
                            case XmlNodeType.EndEntity:
                                break;
                            case XmlNodeType.Entity:
                                break;
                            case XmlNodeType.EntityReference:
                                break;
                            case XmlNodeType.Notation:
                                break;
                            case XmlNodeType.ProcessingInstruction:
                                break;
                            case XmlNodeType.SignificantWhitespace:
                                break;
                            case XmlNodeType.Text:
                                AddTextElement(child.Value, null);
                                break;
                            case XmlNodeType.Whitespace:
                                AddTextElement(child.Value, null);
                                break;
                            case XmlNodeType.XmlDeclaration:
                                break;
                        }
                        child = child.NextSibling;
                    }
                    break;
                // Set elements hand the whole element to AddSearchSet with a fixed source: every
                // page, the active page's links, or the page types.
                case PageElementType.AllPages:
                    AddSearchSet(SetSource.Pages, ActivePage, Element, ActiveViews);
                    break;
                case PageElementType.Links:
                    AddSearchSet(SetSource.ActivePageLinks, ActivePage, Element, ActiveViews);
                    break;
                case PageElementType.PageTypes:
                    AddSearchSet(SetSource.PageTypes, ActivePage, Element, ActiveViews);
                    break;
                // A Search element renders only when it has a non-blank Filter or a SearchId. The
                // search is built with MaxHistoryCount and Pages as its source. Header and footer
                // surround the results only when the search has more than one block.
                case PageElementType.Search:
                    if (Element.GetAttribute("Filter").Trim() != "" ||
                        Element.GetAttribute("SearchId") != "")
                    {
                        tmpSearch = CreateSearchFromSet(Element, MaxHistoryCount, SetSource.Pages, ActivePage);
                        if (tmpSearch.BlockCount > 1)
                            AddSearchSetHeader(tmpSearch, Tag);

                        AddSearchSet(tmpSearch, Element, ActiveViews);

                        if (tmpSearch.BlockCount > 1)
                            AddSearchSetFooter(tmpSearch, Tag);
                    }
                    break;
            }

            // Defaulted values are marked changed only after the control under Key exists.
            if (valueDefaulted)
                Display.MarkElementChanged(Key, true);
            // ShowSelection="true" (any case) colours the Key control Gainsboro when the active
            // page is selected. With no active page this step is skipped.
            if (ActivePage != null)
            {
                if (Element.GetAttribute("ShowSelection").ToLower() == "true"
                    && IsPageSelected(ActivePage))
                    Display.SetPageElementColor(Key, Color.Gainsboro);
            }
        }
    }
}
