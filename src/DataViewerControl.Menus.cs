/*
 * Builds and answers the popup menus of the viewer control. GeneralUseMenu is emptied and refilled
 * each time it is shown: for recent pages, for new or linked pages, and for the search box
 * options. SearchFieldMenu, CompareSearchFieldMenu and BinaryMenu keep fixed items, and only their
 * check, enable and label states are set from the current element. The shared field mTargetElement
 * records which page element a menu acts on. The Show methods set it and the click handlers read
 * it, so a handler depends on a Show method having run first. The search option handlers reparse
 * the search box text with PageSearch.ParseFilter, change the last search descriptor, and write
 * the result back with CreateFilterString.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data.SqlClient;
using System.Windows.Forms;

using RenriLix.Data;
using ObjectCache = System.Collections.Generic.Dictionary<int, object>;

namespace RenriLix
{
  public partial class DataViewerControl : System.Windows.Forms.UserControl, IDisposable
  {
    //================================================================ Context menu
    //************************************ 2008 Sep 24 
    private void ShowOpenRecentPageMenu(string PageElementId, XmlElement XmlElement)
    {
      // The recent pages menu appears only when a topmost page exists and CheckExists confirms it;
      // otherwise the method returns without showing anything.
      if (mTopmostPage == null || !mTopmostPage.CheckExists())
      {
        return;
      }

      // The menu is anchored to the control of the element that asked for it, so without that
      // control there is nothing to place it under.
      Control parent_control = Display.GetPageElement(PageElementId).Control;
      if (parent_control == null)
      {
        return;
      }

      // remove all menu items
      MenuItem[] items = new MenuItem[GeneralUseMenu.MenuItems.Count];
      // The items are copied to an array and the collection is cleared before any item is
      // disposed, so the loop walks a fixed snapshot rather than a collection that is being
      // emptied.
      GeneralUseMenu.MenuItems.CopyTo(items, 0);
      GeneralUseMenu.MenuItems.Clear();
      foreach (MenuItem mi in items)
      {
        mi.Dispose();
      }

      Page[] pages;
      try
      {
        // The wait cursor covers only the database query, and the finally block restores it even
        // if GetRecentPages throws.
        Cursor.Current = Cursors.WaitCursor;

        pages = mDatabase.GetRecentPages();
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }

      // An empty result shows a message instead of an empty menu.
      if (pages.Length == 0)
      {
        MessageBox.Show("There are no recently used pages");
        return;
      }
      else
      {
        // mTargetMenuTags maps each new item to its Page so that OpenPageMenu_Click can find the
        // page from the sender. Clearing it first drops entries for the items disposed above.
        mTargetMenuTags.Clear();
        foreach (Page p in pages)
        {
          MenuItem new_menu = new MenuItem();
          new_menu.Text = p.Name;
          new_menu.Click += new EventHandler(OpenPageMenu_Click);
          mTargetMenuTags[new_menu]= p;
          GeneralUseMenu.MenuItems.Add(new_menu);
        }
        // Point(0, Height) puts the menu's top-left corner at the bottom-left corner of the
        // control, so the menu drops down below it.
        GeneralUseMenu.Show(parent_control, new Point(0, parent_control.Height));
      }
    }

    //************************************ 2008 Sep 24 
    private void ShowCreatePageMenu(string PageElementId, XmlElement XmlElement)
    {
      // Unlike the recent pages and linked page menus, this menu does not need an open page.
      Control ctrl = Display.GetPageElement(PageElementId).Control;
      if (ctrl == null)
      {
        return;
      }
 
      MenuItem[] items = new MenuItem[GeneralUseMenu.MenuItems.Count];
      GeneralUseMenu.MenuItems.CopyTo(items, 0);
      GeneralUseMenu.MenuItems.Clear();
      foreach (MenuItem mi in items)
      {
        mi.Dispose();
      }
 
      // Each page type gets one item labelled with its name, and the click handler looks the type
      // up again by that text.
      foreach (Page p in mDatabase.GetPageTypes())
      {
        MenuItem menu_item = new MenuItem();
        menu_item.Text = p.Name;
        menu_item.Click += new EventHandler(CreatePageMenuItem_Click);
        GeneralUseMenu.MenuItems.Add(menu_item);
      }
      GeneralUseMenu.Show(ctrl, new Point(0, ctrl.Height));
    }
    //************************************ 2008 Sep 24 
    private void CreatePageMenuItem_Click(object sender, EventArgs e)
    {
      // The clicked item's Text is the page type name written by ShowCreatePageMenu.
      MenuItem mi = sender as MenuItem;

      try
      {
        Cursor.Current = Cursors.WaitCursor;
        // Begin and End enclose the type lookup, the page creation and the notification, and End
        // sits in finally so it still runs if creation throws.
        mDatabase.Begin();

        Page template = mDatabase.GetPageType(mi.Text);

        Page target_page = mDatabase.CreateNewPage(PagePurpose.User, template);
        // The new page is not opened here; it is passed on through the WantOpenNewViewer
        // notification.
        CallViewerNofication(ViewerAction.WantOpenNewViewer, target_page);
      }
      finally
      {
        mDatabase.End();
        Cursor.Current = Cursors.Default;
      }
    }
    //************************************ 2008 Oct 16 
    private void ShowSearchBoxOptionsMenu(string PageElementId, XmlElement XmlElement)
    {
      // ctrl is the options button, which anchors the menu; the search box itself is found below.
      Control ctrl = Display.GetPageElement(PageElementId).Control;
      if (ctrl == null)
      {
        return;
      }

      // The search box id is the button id with the SEARCH_SEARCHOPTIONSMENU suffix cut off, so an
      // id of "Find" plus the suffix gives "Find". It is kept in mTargetElement so that every
      // option handler edits the same box. The button id must be at least as long as the suffix,
      // or Substring throws.
      mTargetElement = PageElementId.Substring(0, PageElementId.Length - SEARCH_SEARCHOPTIONSMENU.Length);

      Control display_ctrl = Display.GetPageElement(mTargetElement).Control;
      if (display_ctrl == null)
      {
        return;
      }
 
      MenuItem[] items = new MenuItem[GeneralUseMenu.MenuItems.Count];
      GeneralUseMenu.MenuItems.CopyTo(items, 0);
      GeneralUseMenu.MenuItems.Clear();
      foreach (MenuItem mi in items)
      {
        mi.Dispose();
      }
 
      PageSearch.OneSearchDescriptor[] searches = null;
      // The trimmed text only decides the default source; ParseFilter still receives the untrimmed
      // text.
      string filter = display_ctrl.Text.Trim();

      // An empty box is parsed with no source, while any text defaults to SetSource.Pages, so a
      // bare word counts as a search of all pages.
      SetSource s = SetSource.None;
      if (filter != "")
      {
        s = SetSource.Pages;
      }
      // If the filter cannot be parsed, a message is shown and no menu opens, though the earlier
      // items have already been disposed.
      if (!PageSearch.ParseFilter(mDatabase, display_ctrl.Text, s, ref searches))
      {
        MessageBox.Show("Search box filter could not be interpreted.  Check it for errors.", "Check search box");
        return;
      }

      // A filter can hold several searches separated by "|", as the separator handler appends. The
      // menu shows and edits only the last one, and a successful parse is expected to return at
      // least one descriptor.
      PageSearch.OneSearchDescriptor search = searches[searches.Length - 1];

      {
        // A disabled title item comes first; the "-" item that follows is drawn by WinForms as a
        // separator line.
        MenuItem mi_hdr = new MenuItem();
        mi_hdr.Text = "Search Options";
        mi_hdr.Enabled = false;
        GeneralUseMenu.MenuItems.Add(mi_hdr);

        mi_hdr = new MenuItem();
        mi_hdr.Text = "-";
        GeneralUseMenu.MenuItems.Add(mi_hdr);

        
        // Section: Source

        mi_hdr = new MenuItem();
        // This header item holds the source choices as a submenu, and the choice that equals
        // search.Src is checked.
        mi_hdr.Text = "Search Source";
        GeneralUseMenu.MenuItems.Add(mi_hdr);

        {
          MenuItem mi = new MenuItem();
          // Each source item shares one click handler, which sets that source, or clears it when
          // the item is already the current one.
          mi.Text = SEARCHOPTIONS_SOURCE_ALLPAGES;
          mi.Click += new EventHandler(SearchBoxOptionSourceMenuItem_Click);
          if (search.Src == SetSource.Pages)
          {
            mi.Checked = true;
          }
          mi_hdr.MenuItems.Add(mi);

          mi = new MenuItem();
          mi.Text = SEARCHOPTIONS_SOURCE_RECENTPAGES;
          mi.Click += new EventHandler(SearchBoxOptionSourceMenuItem_Click);
          if (search.Src == SetSource.RecentPages)
          {
            mi.Checked = true;
          }
          mi_hdr.MenuItems.Add(mi);

          mi = new MenuItem();
          mi.Text = SEARCHOPTIONS_SOURCE_FAVORITES;
          mi.Click += new EventHandler(SearchBoxOptionSourceMenuItem_Click);
          if (search.Src == SetSource.Favorites)
          {
            mi.Checked = true;
          }
          mi_hdr.MenuItems.Add(mi);
          
          mi = new MenuItem();
          mi.Text = SEARCHOPTIONS_SOURCE_OLDPAGES;
          mi.Click += new EventHandler(SearchBoxOptionSourceMenuItem_Click);
          if (search.Src == SetSource.ArchivePages)
          {
            mi.Checked = true;
          }
          mi_hdr.MenuItems.Add(mi);

          // The Links source is offered only while a topmost page is open and is a user page.
          if (mTopmostPage != null && mTopmostPage.IsUser)
          {
            mi = new MenuItem();
            mi.Text = "Links";
            mi.Click += new EventHandler(SearchBoxOptionSourceMenuItem_Click);
            if (search.Src == SetSource.ActivePageLinks)
            {
              mi.Checked = true;
            }
            mi_hdr.MenuItems.Add(mi);
          }

          // Section: Page types
          
          mi_hdr = new MenuItem();
          mi_hdr.Text = "Page types";
          GeneralUseMenu.MenuItems.Add(mi_hdr);

          {
            // This flag records whether the last search names an existing page type exactly; the
            // Order section appears only when it is set.
            bool specific_template_found = false;

            foreach (Page p in mDatabase.GetPageTypes())
            {
              mi = new MenuItem();
              mi.Text = p.Name;
              mi.Click += new EventHandler(SearchBoxOptionPageTypeMenuItem_Click);
              // The comparison is an exact, case-sensitive string match between the type name and
              // the template criterion.
              if (mi.Text == search.TemplateCriteria)
              {
                mi.Checked = true;
                specific_template_found = true;
              }
              mi_hdr.MenuItems.Add(mi);
            }

            // The Categories submenu is added only when the database has at least one category.
            Category[] cats = mDatabase.GetCategories();
            if (cats.Length > 0)
            {
              mi_hdr = new MenuItem();
              mi_hdr.Text = "Categories";
              GeneralUseMenu.MenuItems.Add(mi_hdr);

              foreach (Category c in cats)
              {
                mi = new MenuItem();
                mi.Text = c.Name;
                mi.Click += new EventHandler(SearchBoxOptionCategoryMenuItem_Click);
                // CategoryCriteria holds lowercase names, which is how the category handler stores
                // them, so the name is lowercased before Contains is called.
                if (search.CategoryCriteria != null && search.CategoryCriteria.Contains(mi.Text.ToLower()))
                {
                  mi.Checked = true;
                }
                mi_hdr.MenuItems.Add(mi);
              }
            }

            // Section: Order
            if (specific_template_found && searches.Length == 1)
            {
              // Order is offered only for a single-search filter whose page type was found above.
              mi_hdr = new MenuItem();
              mi_hdr.Text = "Order";
              GeneralUseMenu.MenuItems.Add(mi_hdr);

              mi = new MenuItem();
              mi.Text = SEARCHOPTIONS_SORT_DEFAULT;
              mi.Click += new EventHandler(SearchBoxOptionOrderMenuItem_Click);
              // A null OrderKeys means default order. Otherwise there are two flags, and each
              // pattern checked here matches the pair the order handler writes: true,true;
              // false,false; true,false; false,true.
              if (search.OrderKeys == null)
              {
                mi.Checked = true;
              }
              mi_hdr.MenuItems.Add(mi);

              mi = new MenuItem();
              mi.Text = SEARCHOPTIONS_SORT_ASCENDING;
              mi.Click += new EventHandler(SearchBoxOptionOrderMenuItem_Click);
              if (search.OrderKeys != null && search.OrderKeys[0] && search.OrderKeys[1])
              {
                mi.Checked = true;
              }
              mi_hdr.MenuItems.Add(mi);

              mi = new MenuItem();
              mi.Text = SEARCHOPTIONS_SORT_DESCENDING;
              mi.Click += new EventHandler(SearchBoxOptionOrderMenuItem_Click);
              if (search.OrderKeys != null && !search.OrderKeys[0] && !search.OrderKeys[1])
              {
                mi.Checked = true;
              }
              mi_hdr.MenuItems.Add(mi);

              mi = new MenuItem();
              mi.Text = SEARCHOPTIONS_SORT_ASCENDINGDESCENDING;
              mi.Click += new EventHandler(SearchBoxOptionOrderMenuItem_Click);
              if (search.OrderKeys != null && search.OrderKeys[0] && !search.OrderKeys[1])
              {
                mi.Checked = true;
              }
              mi_hdr.MenuItems.Add(mi);

              mi = new MenuItem();
              mi.Text = SEARCHOPTIONS_SORT_DESCENDINGASCENDING;
              mi.Click += new EventHandler(SearchBoxOptionOrderMenuItem_Click);
              if (search.OrderKeys != null && !search.OrderKeys[0] && search.OrderKeys[1])
              {
                mi.Checked = true;
              }
              mi_hdr.MenuItems.Add(mi);
            }

            // The separator and clear entries appear only when the last search has at least one
            // criterion. The separator handler runs the same test, so a separator never follows an
            // empty search.
            if (  search.Src != SetSource.None 
               || search.CategoryCriteria != null
               || search.NonSpecificFieldCriteria != null
               || search.OrderKeys != null
               || search.SpecificFieldCriteria != null
               || search.TemplateCriteria != null
               )
            {
              mi = new MenuItem();
              mi.Text = "Add Multi-search separator";
              mi.Click += new EventHandler(SearchBoxOptionsMultiSearchSeparator_Click);
              GeneralUseMenu.MenuItems.Add(mi);
            
              mi = new MenuItem();
              mi.Text = "Clear search filter";
              mi.Click += new EventHandler(SearchBoxOptionsClearSearch_Click);
              GeneralUseMenu.MenuItems.Add(mi);
            }


            // The menu opens under the options button, not under the search box.
            GeneralUseMenu.Show(ctrl, new Point(0, ctrl.Height));
          }
        }
      }
    }
    //************************************ 2008 Oct 17 
    private void SearchBoxOptionsClearSearch_Click(object sender, EventArgs e)
    {
      // The box is found through mTargetElement, which ShowSearchBoxOptionsMenu set.
      Control display_ctrl = Display.GetPageElement(mTargetElement).Control;
      if (display_ctrl == null)
      {
        return;
      }

      PageSearch.OneSearchDescriptor[] searches = null;

      // Only the last descriptor is reset; earlier searches in a multi-search filter stay and are
      // rebuilt into the string unchanged.
      if (PageSearch.ParseFilter(mDatabase, display_ctrl.Text, SetSource.None, ref searches))
      {
        PageSearch.OneSearchDescriptor current_search = searches[searches.Length - 1];

        current_search.CategoryCriteria = null;
        current_search.NonSpecificFieldCriteria = null;
        current_search.OrderKeys = null;
        current_search.SpecificFieldCriteria = null;
        current_search.Src = SetSource.None;
        current_search.TemplateCriteria = null;

        display_ctrl.Text = PageSearch.CreateFilterString(mDatabase, searches);
      }
    }
    //************************************ 2008 Oct 17 
    private void SearchBoxOptionsMultiSearchSeparator_Click(object sender, EventArgs e)
    {
      // The box is found through mTargetElement, which the options menu set.
      Control display_ctrl = Display.GetPageElement(mTargetElement).Control;
      if (display_ctrl == null)
      {
        return;
      }

      PageSearch.OneSearchDescriptor[] searches = null;

      if (PageSearch.ParseFilter(mDatabase, display_ctrl.Text, SetSource.None, ref searches))
      {
        PageSearch.OneSearchDescriptor current_search = searches[searches.Length - 1];

        // The separator is appended only when the last search holds some criterion, so repeated
        // clicks cannot stack empty searches.
        if (   current_search.Src != SetSource.None 
            || current_search.CategoryCriteria != null
            || current_search.NonSpecificFieldCriteria != null
            || current_search.OrderKeys != null
            || current_search.SpecificFieldCriteria != null
            || current_search.TemplateCriteria != null
           )
        {
          // The raw text is extended rather than regenerated, so "abc" becomes "abc| " and the
          // user's wording is kept as typed.
          display_ctrl.Text = display_ctrl.Text + "| ";
        }
      }
    }
    //************************************ 2008 Oct 17 
    private void SearchBoxOptionOrderMenuItem_Click(object sender, EventArgs e)
    {
      MenuItem mi = sender as MenuItem;

      Control display_ctrl = Display.GetPageElement(mTargetElement).Control;
      if (display_ctrl == null)
      {
        return;
      }

      PageSearch.OneSearchDescriptor[] searches = null;

      // SetSource.Pages is the default source, so a bare word parses as a search of pages, as it
      // did when the menu was built.
      if (PageSearch.ParseFilter(mDatabase, display_ctrl.Text, SetSource.Pages, ref searches))
      {
        PageSearch.OneSearchDescriptor current_search = searches[searches.Length - 1];

        // Clicking the order that is already checked changes nothing; choosing Default is how the
        // order is cleared.
        if (!mi.Checked)
        {
          // The item text is compared with the same constants used to build the Order section, and
          // an unmatched text resets to default order.
          switch (mi.Text)
          {
            case SEARCHOPTIONS_SORT_DEFAULT:
              current_search.OrderKeys = null;
              break;
            case SEARCHOPTIONS_SORT_ASCENDING:
              // Each order item stores a fresh two-flag array whose values match the check tests
              // in ShowSearchBoxOptionsMenu.
              current_search.OrderKeys = new bool[2];
              current_search.OrderKeys[0] = true;
              current_search.OrderKeys[1] = true;
              break;
            case SEARCHOPTIONS_SORT_DESCENDING:
              current_search.OrderKeys = new bool[2];
              current_search.OrderKeys[0] = false;
              current_search.OrderKeys[1] = false;
              break;
            case SEARCHOPTIONS_SORT_ASCENDINGDESCENDING:
              current_search.OrderKeys = new bool[2];
              current_search.OrderKeys[0] = true;
              current_search.OrderKeys[1] = false;
              break;
            case SEARCHOPTIONS_SORT_DESCENDINGASCENDING:
              current_search.OrderKeys = new bool[2];
              current_search.OrderKeys[0] = false;
              current_search.OrderKeys[1] = true;
              break;
            default:
              current_search.OrderKeys = null;
              break;
          }

          display_ctrl.Text = PageSearch.CreateFilterString(mDatabase, searches);
        }
      }
    }
    //************************************ 2008 Oct 16 
    private void SearchBoxOptionSourceMenuItem_Click(object sender, EventArgs e)
    {
      // The box is found through mTargetElement, which the options menu set.
      MenuItem mi = sender as MenuItem;

      Control display_ctrl = Display.GetPageElement(mTargetElement).Control;
      if (display_ctrl == null)
      {
        return;
      }

      PageSearch.OneSearchDescriptor[] searches = null;

      // Unlike the page type, category and order handlers, this one parses with no default source.
      if (PageSearch.ParseFilter(mDatabase, display_ctrl.Text, SetSource.None, ref searches))
      {
        PageSearch.OneSearchDescriptor current_search = searches[searches.Length - 1];

        // The lowercased item text must equal one of these literals; any other text leaves the
        // source unchanged but still rebuilds the filter.
        switch (mi.Text.ToLower())
        {
          case "all pages":
            // Choosing the source that is already set clears it, and choosing another source
            // replaces it. For example, clicking Favorites twice ends with no source.
            if (current_search.Src == SetSource.Pages)
            {
              current_search.Src = SetSource.None;
            }
            else
            {
              current_search.Src = SetSource.Pages;
            }
            break;
          case "favorites":
            if (current_search.Src == SetSource.Favorites)
            {
              current_search.Src = SetSource.None;
            }
            else
            {
              current_search.Src = SetSource.Favorites;
            }
            break;
          case "old pages":
            if (current_search.Src == SetSource.ArchivePages)
            {
              current_search.Src = SetSource.None;
            }
            else
            {
              current_search.Src = SetSource.ArchivePages;
            }
            break;
          case "recent pages":
            if (current_search.Src == SetSource.RecentPages)
            {
              current_search.Src = SetSource.None;
            }
            else
            {
              current_search.Src = SetSource.RecentPages;
            }
            break;
          case "links":
            if (current_search.Src == SetSource.ActivePageLinks)
            {
              current_search.Src = SetSource.None;
            }
            else
            {
              current_search.Src = SetSource.ActivePageLinks;
            }
            break;
          default:
            break;
        }

        string new_filter = PageSearch.CreateFilterString(mDatabase, searches);
        // When all pages is the only criterion, CreateFilterString can return "". Writing "* "
        // keeps that choice, because an empty box is shown as having no source the next time the
        // menu is built.
        if (new_filter == "" && current_search.Src == SetSource.Pages)
        {
          new_filter = "* ";
        }
        display_ctrl.Text = new_filter;
      }
    }
    //************************************ 2008 Oct 16 
    private void SearchBoxOptionPageTypeMenuItem_Click(object sender, EventArgs e)
    {
      // The clicked item's Text is a page type name.
      MenuItem mi = sender as MenuItem;

      Control display_ctrl = Display.GetPageElement(mTargetElement).Control;
      if (display_ctrl == null)
      {
        return;
      }

      PageSearch.OneSearchDescriptor[] searches = null;

      // The box is found through mTargetElement and parsed with Pages as the default source.
      if (PageSearch.ParseFilter(mDatabase, display_ctrl.Text, SetSource.Pages, ref searches))
      {
        PageSearch.OneSearchDescriptor current_search = searches[searches.Length - 1];

        // A checked type is toggled off. An unchecked type replaces any other, because a search
        // holds only one template criterion.
        if (mi.Checked)
        {
          current_search.TemplateCriteria = null;
        }
        else
        {
          current_search.TemplateCriteria = mi.Text;
        }

        display_ctrl.Text = PageSearch.CreateFilterString(mDatabase, searches);
      }
    }
    //************************************ 2008 Oct 16 
    private void SearchBoxOptionCategoryMenuItem_Click(object sender, EventArgs e)
    {
      // The clicked item's Text is a category name.
      MenuItem mi = sender as MenuItem;

      Control display_ctrl = Display.GetPageElement(mTargetElement).Control;
      if (display_ctrl == null)
      {
        return;
      }

      PageSearch.OneSearchDescriptor[] searches = null;

      // The box is found through mTargetElement and parsed with Pages as the default source.
      if (PageSearch.ParseFilter(mDatabase, display_ctrl.Text, SetSource.Pages, ref searches))
      {
        PageSearch.OneSearchDescriptor current_search = searches[searches.Length - 1];

        // The list is created on demand so that Add has something to add to.
        if (current_search.CategoryCriteria == null)
        {
          current_search.CategoryCriteria = new List<string>();
        }

        if (mi.Checked)
        {
          // Names are lowercased both when removed and when added, which matches the lowercase
          // Contains check that sets the check marks.
          current_search.CategoryCriteria.Remove(mi.Text.ToLower());
        }
        else
        {
          current_search.CategoryCriteria.Add(mi.Text.ToLower());
        }

        // An emptied list goes back to null, because the other code tests null, not Count, to
        // decide whether category criteria exist.
        if (current_search.CategoryCriteria.Count == 0)
        {
          current_search.CategoryCriteria = null;
        }

        display_ctrl.Text = PageSearch.CreateFilterString(mDatabase, searches);
      }
    }
    //************************************ 2008 Sep 24 
    private void ShowCreateLinkedPageMenu(string PageElementId, XmlElement XmlElement)
    {
      // This menu needs an existing topmost page because the new page will be linked to it.
      if (mTopmostPage == null || !mTopmostPage.CheckExists())
      {
        return;
      }

      // The menu is anchored to the control of the element that asked for it.
      Control parent_control = Display.GetPageElement(PageElementId).Control;
      if (parent_control == null)
      {
        return;
      }
 
      MenuItem[] items = new MenuItem[GeneralUseMenu.MenuItems.Count];
      // The items are copied out, the collection is cleared, and then each item is disposed.
      GeneralUseMenu.MenuItems.CopyTo(items, 0);
      GeneralUseMenu.MenuItems.Clear();
      foreach (MenuItem mi in items)
      {
        mi.Dispose();
      }

      // This lists the same page types as the create menu, but each item gets the linking click
      // handler.
      foreach (Page p in mDatabase.GetPageTypes())
      {
        MenuItem menu_item = new MenuItem();
        menu_item.Text = p.Name;
        menu_item.Click += new EventHandler(CreateLinkedPageMenuItem_Click);
        GeneralUseMenu.MenuItems.Add(menu_item);
      }
      GeneralUseMenu.Show(parent_control, new Point(0, parent_control.Height));
    }
    //************************************ 2008 Sep 24 
    private void CreateLinkedPageMenuItem_Click(object sender, EventArgs e)
    {
      MenuItem mi = sender as MenuItem;

      try
      {
        Cursor.Current = Cursors.WaitCursor;
        // Begin and End enclose creation, linking and notification, and End runs in finally even
        // if one of them throws.
        mDatabase.Begin();

        Page template = mDatabase.GetPageType(mi.Text);

        Page target_page = mDatabase.CreateNewPage(PagePurpose.User, template);
        // The link is made before the notification, so the new page is already linked when its
        // viewer is asked for.
        mTopmostPage.LinkPage(target_page);
        CallViewerNofication(ViewerAction.WantOpenNewViewer, target_page);
      }
      finally
      {
        mDatabase.End();
        Cursor.Current = Cursors.Default;
      }
    }
    //************************************ 2008 Oct 16 
    private void ShowSearchOptionsMenu(string PageElementId, XmlElement XmlElement)
    {
      // The menu is anchored to a companion control whose id is the field id plus
      // SEARCH_TEXTFIELDBROWSETYPE, while the value is read from the field itself.
      Control parent_control = Display.GetPageElement(PageElementId + SEARCH_TEXTFIELDBROWSETYPE).Control;
      if (parent_control == null)
      {
        return;
      }

      string current_value = Display.GetPageElementValue(PageElementId);

      // When the field is empty, every option is unchecked and disabled, because there is no text
      // to give an operator to.
      if (current_value == "")
      {
        foreach (MenuItem m in SearchFieldMenu.MenuItems)
        {
          m.Checked = false;
          m.Enabled = false;
        }
      }
      else
      {
        foreach (MenuItem m in SearchFieldMenu.MenuItems)
        {
          m.Checked = false;
          m.Enabled = true;
        }
        // The prefixes are tested from most to least specific: "=*" comes before "=" because both
        // start with "=". "=*x*" means contains, "=*x" ends with, "=x*" begins with, "=x" equals
        // and "<>x" not equal; anything else means any of these words.
        if (current_value.StartsWith("<>"))
        {
          DoesNotEqualThisExactTextMenu.Checked = true;
        }
        else if (current_value.StartsWith("=*"))
        {
          if (current_value.EndsWith("*"))
          {
            ContainsThisExactTextMenu.Checked = true;
          }
          else
          {
            EndsWithThisTextMenu.Checked = true;
          }
        }
        else if (current_value.StartsWith("="))
        {
          if (current_value.EndsWith("*"))
          {
            BeginsWithThisTextMenu.Checked = true;
          }
          else
          {
            EqualsThisExactTextMenu.Checked = true;
          }
        }
        else
        {
          ContainsAnyOfTheseWordsMenu.Checked = true;
        }
      }

      // mTargetElement is set only after the anchor check passes, so the click handlers act on
      // this field.
      mTargetElement = PageElementId;

      SearchFieldMenu.Show(parent_control, new Point(0, parent_control.Height));
    }
    //************************************ 2008 Oct 16 
    private void ShowCompareSearchOptionsMenu(string PageElementId, XmlElement XmlElement, bool IncludeDateExtras)
    {
      Control parent_control = Display.GetPageElement(PageElementId + SEARCH_TEXTFIELDBROWSETYPE).Control;

      if (parent_control == null)
      {
        return;
      }

      string current_value = Display.GetPageElementValue(PageElementId);

      // The date items are removed and then re-added only when IncludeDateExtras is true, so they
      // appear at most once and always at the end.
      CompareSearchFieldMenu.MenuItems.Remove(DateSearchForStuffDividerMenu);
      CompareSearchFieldMenu.MenuItems.Remove(SearchForTodayMenu);
      CompareSearchFieldMenu.MenuItems.Remove(SearchForNowMenu);

      if (IncludeDateExtras)
      {
        CompareSearchFieldMenu.MenuItems.Add(DateSearchForStuffDividerMenu);
        CompareSearchFieldMenu.MenuItems.Add(SearchForTodayMenu);
        CompareSearchFieldMenu.MenuItems.Add(SearchForNowMenu);
      }

      if (current_value == "")
      {
        foreach (MenuItem m in CompareSearchFieldMenu.MenuItems)
        {
          m.Checked = false;
          m.Enabled = false;
        }

				// Today and Now are re-enabled after the loop disabled everything, so on an empty
				// field they are the only enabled entries whenever they are present.
				SearchForNowMenu.Enabled = true;
				SearchForTodayMenu.Enabled = true;

			}
      else
      {
        foreach (MenuItem m in CompareSearchFieldMenu.MenuItems)
        {
          m.Checked = false;
          m.Enabled = true;
        }
        // Two-character operators are tested before one-character ones, because ">=5" also starts
        // with ">" and would otherwise check GreaterThanMenu.
        if (current_value.StartsWith("<>"))
        {
          NotEqualToMenu.Checked = true;
        }
        else if (current_value.StartsWith(">="))
        {
          GreaterThanOrEqualMenu.Checked = true;
        }
        else if (current_value.StartsWith("<="))
        {
          LessThanOrEqualMenu.Checked = true;
        }
        else if (current_value.StartsWith(">"))
        {
          GreaterThanMenu.Checked = true;
        }
        else if (current_value.StartsWith("<"))
        {
          LessThanMenu.Checked = true;
        }
        else if (current_value.StartsWith("="))
        {
          EqualToMenu.Checked = true;
        }
        else
        {
          ContainsValueMenu.Checked = true;
        }
      }

      // mTargetElement is set only after the anchor check passes, so the operator handlers edit
      // this field.
      mTargetElement = PageElementId;

			CompareSearchFieldMenu.Show(parent_control, new Point(0, parent_control.Height));
    }
    //************************************ 2008 Sep 24 
    private void ShowBinaryMenu(string PageElementId)
    {
      // A database whose type is Publish gets no binary menu.
      if (mDatabase.Config.DatabaseType == DatabaseType.Publish)
      {
        return;
      }

      Control parent_control = Display.GetPageElement(PageElementId).Control;
      if (parent_control == null)
      {
        return;
      }

      // The element's tag is cast to DisplayElementTagInfo; if the tag is null or has no Field,
      // the menu is not shown.
      DisplayElementTagInfo tag_info = (DisplayElementTagInfo)Display.GetPageElementTag(PageElementId);

      if (tag_info != null && tag_info.Field != null)
      {
        // An empty field value disables clearing, saving and editing, since there is no data to
        // act on.
        if (tag_info.Field.Value == "")
        {
          ClearDataMenu.Enabled = false;
          SaveToFileMenu.Enabled = false;
          EditDocumentMenu.Enabled = false;
        }
        else
        {
          ClearDataMenu.Enabled = true;
          SaveToFileMenu.Enabled = true;
          EditDocumentMenu.Enabled = true;
        }

        // A read-only page, or a control that disallows editing, blocks loading and clearing and
        // relabels the edit item "Open File". Clearing is disabled here even when the value is not
        // empty.
        if (tag_info.Page.IsReadOnly || !AllowPageEditing)
        {
          LoadDocumentOrFileMenu.Enabled = false;
          EditDocumentMenu.Text = "Open File";
          ClearDataMenu.Enabled = false;
        }
        else
        {
          LoadDocumentOrFileMenu.Enabled = true;
          EditDocumentMenu.Text = "Open/Edit File";
        }

        // mTargetElement is set only when the menu is actually shown, so the binary handlers act
        // on this element.
        mTargetElement = PageElementId;

        BinaryMenu.Show(parent_control, new Point(0, parent_control.Height));
      }
    }
    //************************************ 2008 Oct 16 
    private void ContainsAnyOfTheseWordsMenu_Click(object sender, EventArgs e)
    {
      // Each operator handler passes the current value through StripOfSearchExtras, then adds its
      // own prefix and suffix. MarkElementChanged flags the programmatic change as an edit.
      Display.SetPageElementValue(mTargetElement, StripOfSearchExtras(Display.GetPageElementValue(mTargetElement)));
      Display.MarkElementChanged(mTargetElement, true);
    }
    //************************************ 2008 Oct 16 
    private void ContainsThisExactTextMenu_Click(object sender, EventArgs e)
    {
      // This writes "=*text*", the form that ShowSearchOptionsMenu reads back as contains exact
      // text.
      Display.SetPageElementValue(mTargetElement, "=*" + StripOfSearchExtras(Display.GetPageElementValue(mTargetElement)) + "*");
      Display.MarkElementChanged(mTargetElement, true);
    }
    //************************************ 2008 Oct 16 
    private void EqualsThisExactTextMenu_Click(object sender, EventArgs e)
    {
      // This writes "=text", the form that ShowSearchOptionsMenu reads back as equals.
      Display.SetPageElementValue(mTargetElement, "=" + StripOfSearchExtras(Display.GetPageElementValue(mTargetElement)));
      Display.MarkElementChanged(mTargetElement, true);
    }
    //************************************ 2008 Oct 16 
    private void DoesNotEqualThisExactTextMenu_Click(object sender, EventArgs e)
    {
      // This writes "<>text", the form that is read back as not equal.
      Display.SetPageElementValue(mTargetElement, "<>" + StripOfSearchExtras(Display.GetPageElementValue(mTargetElement)));
      Display.MarkElementChanged(mTargetElement, true);
    }
    //************************************ 2008 Oct 16 
    private void BeginsWithThisTextMenu_Click(object sender, EventArgs e)
    {
      // This writes "=text*", the form that is read back as begins with.
      Display.SetPageElementValue(mTargetElement, "=" + StripOfSearchExtras(Display.GetPageElementValue(mTargetElement)) + "*");
      Display.MarkElementChanged(mTargetElement, true);
    }
    //************************************ 2008 Oct 16 
    private void EndsWithThisTextMenu_Click(object sender, EventArgs e)
    {
      // This writes "=*text" with no trailing "*", the form that is read back as ends with.
      Display.SetPageElementValue(mTargetElement, "=*" + StripOfSearchExtras(Display.GetPageElementValue(mTargetElement)));
      Display.MarkElementChanged(mTargetElement, true);
    }
    //************************************ 2008 Oct 16 
    private void GreaterThanMenu_Click(object sender, EventArgs e)
    {
      // This writes ">text", which ShowCompareSearchOptionsMenu checks as greater than.
      Display.SetPageElementValue(mTargetElement, ">" + StripOfSearchExtras(Display.GetPageElementValue(mTargetElement)));
      Display.MarkElementChanged(mTargetElement, true);
    }
    //************************************ 2008 Oct 16 
    private void GreaterThanOrEqualMenu_Click(object sender, EventArgs e)
    {
      // This writes ">=text", which is matched before ">" when the menu is checked again.
      Display.SetPageElementValue(mTargetElement, ">=" + StripOfSearchExtras(Display.GetPageElementValue(mTargetElement)));
      Display.MarkElementChanged(mTargetElement, true);
    }
    //************************************ 2008 Oct 16 
    private void LessThanMenu_Click(object sender, EventArgs e)
    {
      // This writes "<text", which is matched only after "<>" and "<=" have been ruled out.
      Display.SetPageElementValue(mTargetElement, "<" + StripOfSearchExtras(Display.GetPageElementValue(mTargetElement)));
      Display.MarkElementChanged(mTargetElement, true);
    }
  }
}
