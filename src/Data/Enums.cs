/*
 * Declares the integer-backed enumerations for page element kinds, field actions, field formats
 * and field types, page flags and purposes, registration status, and set sorting and sources. Only
 * PageFlags and PagePurpose are bit-flag types, and the rest list mutually exclusive choices.
 */
using System;

namespace RenriLix.Data {
  /// <summary>
  /// Every member has an explicit value, so adding a member at the end leaves existing values
  /// unchanged; Break and BR, and LineDown and LD, are distinct values despite their similar names.
  /// </summary>
  public enum PageElementType {
    None = 0,
    Text = 1,
    SummaryLink = 2,
    Break = 3,
    BR = 4,
    LineDown = 5,
    LD = 6,
    Divider = 7,
    FieldText = 8,
    Link = 9,
    FieldLink = 10,
    Button = 11,
    FieldButton = 12,
    ActionCheck = 13,
    EditText = 14,
    EditTextLines = 15,
    EditTextLinesBig = 16,
    EditTextLinesFill = 17,
    EditDate = 18,
    EditTime = 19,
    EditDateTime = 20,
    EditNumber = 21,
    EditCheck = 22,
    EditChoice = 23,
    EditFile = 24,
    File = 25,
    SearchBox = 26,
    SearchOptionSource = 27,
    SearchOptionKind = 28,
    SearchOptionPagetype = 29,
    SearchOptionCategories = 30,
    SearchOptionOneCategory = 31,
    SearchOptionFields = 32,
    SearchOptionValue = 33,
    SearchOptionExtraSearchWords = 34,
    SearchOptionOrder = 35,
    SummaryText = 36,
    Page = 37,
    View = 38,
    AllPages = 39,
    Links = 40,
    PageTypes = 41,
    Search = 42,
    Wizard = 43,
    Advanced = 44,
    Normal = 45
  }

  public enum PageFieldAction {
    None = 0,
    NavigateToActivePage = 1,
    OpenActivePage = 2,
    NavigateToPage = 3,
    OpenPage = 4,
    NavigateToXmlLayout = 5,
    OpenXmlLayout = 6,
    CreateNavigatePage = 7,
    CreateOpenPage = 8,
    CreateNavigateLinkedPage = 9,
    CreateOpenLinkedPage = 10,
    NavigateToPageTypes = 11,
    CreateNewPageType = 12,
    RefreshView = 13,
    ReloadView = 14,
    ReloadPage = 15,
    SetActiveView = 16,
    AddActiveView = 17,
    RemoveActiveView = 18,
    NavigateToPageOfId = 19,
    LinkPage = 20,
    BrowseDate = 21,
    BrowseTime = 22,
    BrowseDateAndTime = 23,
    ArchiveSelected = 24,
    DeleteSelected = 25,
    SelectPage = 26,
    SelectAllPages = 27,
    SelectNoPages = 28,
    NextSearchBlock = 29,
    PrevSearchBlock = 30,
    FirstSearchBlock = 31,
    LastSearchBlock = 32,
    SearchNow = 33,
    ToggleAdvancedSearchOptions = 34,
    SearchBoxOptionsMenu = 35,
    SaveSearch = 36,
    SearchFieldOptionsMenu = 37,
    CreatePageMenu = 38,
    CreateLinkedPageMenu = 39,
    CreateOpenPageLinkedToSelected = 40,
    EditDataList = 41,
    OpenRecentPageMenu = 42,
    LinkRecentPageMenu = 43,
    MakePhoneCall = 44,
    OpenExternalReferences = 45,
    BinaryMenu = 46
  }

  /// <summary>
  /// This type is not marked as flags, so Bold | Italic gives 3, which has no named member.
  /// </summary>
  public enum PageFieldFormat {
    None = 0,
    Bold = 1,
    Italic = 2
  }

  public enum PageFieldType {
    None = 0,
    Text = 1,
    Date = 2,
    Time = 3,
    DateTime = 4,
    Number = 5,
    Bool = 6,
    Binary = 7
  }

  /// <summary>
  /// This flags type defines a single bit, so None and DeleteProtected are its only named states.
  /// </summary>
  [System.Flags]
  public enum PageFlags {
    None = 0,
    DeleteProtected = 1
  }

  [System.Flags]
  public enum PagePurpose {
    /// <summary>
    /// Int32.MaxValue sets every bit from 0 to 30, so a HasFlag test for any other member,
    /// including System, is true on Unknown.
    /// </summary>
    Unknown = Int32.MaxValue,
    User = 0,
    /// <summary>
    /// 129 is System (128) plus the value 1, which no other member names, so Home passes a System
    /// flag test but shares no bit with Folder or PageType.
    /// </summary>
    Home = 129,
    Folder = 2,
    PageType = 4,
    System = 128,
    /// <summary>
    /// SystemFolder is 130 (128 | 2) and SystemPageType is 132 (128 | 4).
    /// </summary>
    SystemFolder = System | Folder,
    SystemPageType = System | PageType
  }

  public enum RegistrationStatusEnum {
    None = 0,
    Unregistered = 1,
    Reader = 2,
    Registered = 3
  }

  public enum SetSort {
    Default = 0,
    NoteFieldAscending = 1,
    NoteFieldDescending = 2
  }

  public enum SetSource {
    None = 0,
    ActivePage = 1,
    Pages = 2,
    ActivePageLinks = 3,
    PageTypes = 4,
    RecentPages = 5,
    Favorites = 6,
    /// <summary>
    /// ArchivePages sits at 100, apart from the run of values 0 to 6.
    /// </summary>
    ArchivePages = 100
  }
}
