/*
 * Drives a GTK window that searches connections across several vaults at once. The window has four
 * designer-built rows, each pairing a combo box that picks a search field with a box that hosts
 * the matching editor view, plus a vault selector and a filter-type combo. Changing a combo
 * rebuilds that row's editor through ShowSearchFields. Search gathers every row's data and the
 * vault selection, runs MultiVaultAdvancedSearchManager.Search, and shows the results in a
 * sortable connection list. Option signals from the editors arrive through DispatchSignal and
 * either mark the loaded search as modified or start a search.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Controls.SearchItemTypes;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using ConnectionListView = Client.Views.Controls.ConnectionListView;
using SearchItemBoolView = Client.Views.Controls.SearchItemTypes.SearchItemBoolView;
using SearchItemDateTimeView = Client.Views.Controls.SearchItemTypes.SearchItemDateTimeView;
using SearchItemKeywordView = Client.Views.Controls.SearchItemTypes.SearchItemKeywordView;
using SearchItemTextView = Client.Views.Controls.SearchItemTypes.SearchItemTextView;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Search
{
    /// <summary>
    /// Registers itself as an option-change dispatcher so that search editor views can report edits
    /// and the Enter key back to this window.
    /// </summary>
    public class MultiVaultSearchWindow : BaseWindow, IOptionChangeDispatcher
    {
        #region Constants

        /// <summary>
        /// Column of the connection grid that EnableSort is set up on.
        /// </summary>
        private const int TV_COL_VAULT = 1;
        /// <summary>
        /// Column of each search-field ListStore that holds the localized display text shown by the
        /// cell renderer.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;
        /// <summary>
        /// Column of each search-field ListStore that holds the SearchItemType value.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        private const string PREFIX_CBSEARCHFIELD = "cbSearchField";
        private const string PREFIX_BOXSEARCHFIELD = "boxSearchField";

        #endregion

        #region Widgets fields

        [Builder.ObjectAttribute] private readonly Grid gridSearch;
        [Builder.ObjectAttribute] private readonly Grid gridSettings;
        [Builder.ObjectAttribute] private readonly Box boxSearchField0;
        [Builder.ObjectAttribute] private readonly Box boxSearchField1;
        [Builder.ObjectAttribute] private readonly Box boxSearchField2;
        [Builder.ObjectAttribute] private readonly Box boxSearchField3;
        [Builder.ObjectAttribute] private readonly Box boxVautlSelection;
        [Builder.ObjectAttribute] private readonly Box boxSearchLabel;

        [Builder.ObjectAttribute] private readonly Label lblLoadedSearch;
        [Builder.ObjectAttribute] private readonly Label lblLoadedSearchName;
        [Builder.ObjectAttribute] private readonly Label lblCount;

        [Builder.ObjectAttribute] private readonly Button butLoad;
        [Builder.ObjectAttribute] private readonly Button butSave;
        [Builder.ObjectAttribute] private readonly Button butSaveAs;
        [Builder.ObjectAttribute] private readonly Button butExport;
        [Builder.ObjectAttribute] private readonly Button butSearch;
        [Builder.ObjectAttribute] private readonly Button butSelectInNavigationPane;

        [Builder.ObjectAttribute] private readonly ComboBox cbSearchField0;
        [Builder.ObjectAttribute] private readonly ComboBox cbSearchField1;
        [Builder.ObjectAttribute] private readonly ComboBox cbSearchField2;
        [Builder.ObjectAttribute] private readonly ComboBox cbSearchField3;
        [Builder.ObjectAttribute] private readonly ComboBox cbSelectionType;

        [Builder.ObjectAttribute] private readonly ListStore storeSearchField0;
        [Builder.ObjectAttribute] private readonly ListStore storeSearchField1;
        [Builder.ObjectAttribute] private readonly ListStore storeSearchField2;
        [Builder.ObjectAttribute] private readonly ListStore storeSearchField3;
        [Builder.ObjectAttribute] private readonly ListStore storeSelectionType;

        /// <summary>
        /// Maps each search-field combo to the box hosting its editor. Rows are addressed by
        /// position through ElementAt and IndexOf on this dictionary, so the order entries were
        /// added in serves as the row index.
        /// </summary>
        private readonly Dictionary<ComboBox, Box> combos;

        /// <summary>
        /// Vault picker added to boxVautlSelection; it supplies the repositories and their Selected
        /// flags that Search filters on.
        /// </summary>
        private SearchItemRepositorytSelectorView searchItemRepositorySelector;

        #endregion

        #region Properties

        public ConnectionListView ConnectionListView { get; }

        /// <summary>
        /// Exposed for callers to set and read; the window's own code never changes it.
        /// </summary>
        public bool IsReady { get; set; }

        /// <summary>
        /// Holds the collection returned by the most recent Search; ClearResults does not reset it.
        /// </summary>
        protected ConnectionCollection CurrentConnections { get; private set; }

        /// <summary>
        /// Read from the selection combo on every access, so the filter in Search always uses the
        /// current choice.
        /// </summary>
        private VaultFilterType VaultFilterType => cbSelectionType.GetSelectedValue<VaultFilterType>();

        #endregion

        #region constructor

        /// <summary>
        /// The private constructor builds and wires everything first; only after that is the
        /// dispatcher reported ready to OptionChangeManager.
        /// </summary>
        public MultiVaultSearchWindow() : this(BuilderHelper.CreateBuilder(BuilderHelper.GetSourceFile())) =>
            OptionChangeManager.SignalDispatcherReady(this);

        private MultiVaultSearchWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(MultiVaultSearchWindow)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Registration is paired with removal on Destroyed, so a destroyed window no longer
            // receives option signals.
            OptionChangeManager.RegisterDispatcher(this);
            Destroyed += (sender, args) => OptionChangeManager.UnregisterDispatcher(this);

            this.ConnectionListView = new ConnectionListView(builder.GetRawOwnedObject("tvConnectionGrid"));
            this.ConnectionListView.OnDoubleClick += this.OnDoubleClick;
            this.ConnectionListView.OnRightClick += this.OnRightClick;
            // Results come from the search, so the list's option filter and sub-connections are
            // turned off, and the list is tagged with the multi-vault search context.
            this.ConnectionListView.UseOptionFilter = false;
            this.ConnectionListView.ConnectionSourceContext = ConnectionSourceContext.MultiVaultSearch;
            this.ConnectionListView.IgnoreSubConnection = true;
            this.ConnectionListView.EnableSort(TV_COL_VAULT);

            // Seeds the dictionary with the four designer rows in order, matching itemCount's
            // start value of 3, the highest row index.
            this.combos = new Dictionary<ComboBox, Box>
            {
                { this.cbSearchField0, this.boxSearchField0 },
                { this.cbSearchField1, this.boxSearchField1 },
                { this.cbSearchField2, this.boxSearchField2 },
                { this.cbSearchField3, this.boxSearchField3 },
            };

            // Fills the filter-type combo from the enum and preselects Exclusive.
            this.cbSelectionType.PopulateLocalized<VaultFilterType>(c => c == VaultFilterType.Exclusive);

            // Repositories whose ID equals Guid.Empty are placed first, and the rest follow by
            // name. A null repository list passes through as null.
            RepositoryEntity[] repositories = RepositoryManager.Repositories?.OrderByDescending(r => r.ID == Guid.Empty).ThenBy(r => r.Name).ToArray();
            // The same sorted list is passed twice, once as the available repositories and once as
            // a copied array for the selection.
            this.searchItemRepositorySelector = new SearchItemRepositorytSelectorView(this.Engine, repositories, repositories?.ToArray(), true)
            {
                Visible = true
            };
            this.boxVautlSelection.Add(this.searchItemRepositorySelector);
            // Loads the combo contents and any current parameters, then updates labels and button
            // sensitivity.
            this.LoadOptions();
            this.SetControlStates();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Marks the loaded saved search as edited by adding an asterisk to its name. It does
        /// nothing when no saved search is loaded, or when the search is already marked, so the
        /// asterisk is appended only once until ShowCurrentSearchName clears the flag.
        /// </summary>
        public void SaveSearchItemParametersModified()
        {
            if (this.currentSearchItemParameters == null)
            {
                return;
            }

            if (this.modified)
            {
                return;
            }

            this.modified = true;

            this.lblLoadedSearchName.Text = this.currentSearchItemParameters.Name + "*";
        }

        /// <summary>
        /// Collects the criteria and vault list from the controls, then searches only the chosen
        /// vaults. With Exclusive, only the vaults marked Selected are searched. With any other
        /// filter type, the unselected vaults are searched instead. For example, with vaults A
        /// (selected) and B (unselected), Exclusive searches A and the other mode searches B.
        /// </summary>
        public void Search()
        {
            (MultiVaultSearchItemParameters parameters, RepositoryEntity[] repositories) = this.SaveSearchItemParametersFromControls();

            UIManager.ShowWaitProgress(MsgResources.Searching);
            ConnectionCollection connectionCollection = MultiVaultAdvancedSearchManager.Search(this.Engine, parameters, repositories.Where(x => this.VaultFilterType == VaultFilterType.Exclusive ? x.Selected : !x.Selected).ToArray());
            // The window is kept above other windows while the results are loaded and presented,
            // then released.
            this.KeepAbove = true;
            UIManager.HideWaitProgress();
            this.CurrentConnections = connectionCollection;

            this.LoadResults(connectionCollection);
            this.Present();
            this.KeepAbove = false;
        }

        /// <summary>
        /// Restores the default layout: the first row is set to ExternalVaultParameter and every
        /// other row to Disable. The change handler is called directly for each combo, so each
        /// row's editor is rebuilt to match.
        /// </summary>
        public void ResetCombobox()
        {
            bool first = true;
            foreach (var kvp in this.combos)
            {
                var combo = kvp.Key;

                combo.SelectValue(first ? SearchItemType.ExternalVaultParameter : SearchItemType.Disable);
                this.OnSearchFieldChange(combo, EventArgs.Empty);
                first = false;
            }
        }

        /// <summary>
        /// Handles the two signals this window reacts to. ItemChanged marks the search modified,
        /// and EnterPressed runs a search. In both cases the payload must be a bool, and any other
        /// option name is ignored.
        /// </summary>
        private void OptionChanged(string optionName, object option)
        {
            if (optionName == "ItemChanged")
            {
                if (option is bool)
                {
                    this.SaveSearchItemParametersModified();
                }
            }
            else if (optionName == "EnterPressed")
            {
                if (option is bool)
                {
                    this.Search();
                }
            }
        }

        /// <summary>
        /// Appends an extra row to the grid. itemCount is incremented before the box is named, so
        /// the first added row gets the suffix 4. Users who are not admins or vault owners have
        /// PasswordStrength excluded from the combo, and a request to add a PasswordStrength row
        /// returns before the combo is placed in the grid.
        /// </summary>
        private void AddSearchBox(SearchItemType searchItemType = SearchItemType.Disable)
        {
            this.itemCount++;

            Box box = new Box(Orientation.Horizontal, 5) { Name = PREFIX_BOXSEARCHFIELD + this.itemCount, Visible = true };

            ComboBox comboBox = this.CreateSearchComboBox();
            // The combo and box are registered before the permission check below, so the
            // registration happens even on the early return.
            this.combos.Add(comboBox, box);

            var caseSearch = new List<SearchItemType>();
            if (!this.Engine.IsAdminOrVaultOwner)
            {
                caseSearch.Add(SearchItemType.PasswordStrength);

                if (searchItemType == SearchItemType.PasswordStrength)
                {
                    return;
                }
            }

            this.gridSearch.Add(comboBox);
            this.gridSearch.AttachNextTo(box, comboBox, PositionType.Right, 1, 1);
            // Fills the combo with every SearchItemType except the excluded ones and preselects
            // the requested type.
            comboBox.PopulateLocalized<SearchItemType>(value => value == searchItemType, excludedValues: caseSearch.ToArray());

            this.SetControlStates();
        }

        /// <summary>
        /// LoadResults rewrites the count label through SetControlStates, so the text is cleared
        /// afterwards to leave it blank rather than showing a zero count.
        /// </summary>
        private void ClearResults()
        {
            this.LoadResults(new ConnectionCollection());
            this.lblCount.Text = string.Empty;
        }

        /// <summary>
        /// Builds a combo matching the designer ones: a ListStore of display text and
        /// SearchItemType, with a text renderer bound to the name column. It is hooked to the same
        /// change handler.
        /// </summary>
        private ComboBox CreateSearchComboBox()
        {
            var combo = new ComboBox((ITreeModel)new ListStore(new[] { typeof(string), typeof(SearchItemType) }));

            CellRendererText cell = new CellRendererText();
            combo.Visible = true;
            combo.Valign = Align.Start;
            combo.PackStart(cell, true);
            combo.AddAttribute(cell, "text", COMBOBOX_COLUMN_NAME);
            combo.Changed += this.OnSearchFieldChange;

            return combo;
        }

        /// <summary>
        /// Returns the editor view hosted in a row, which is the first child of that row's box, or
        /// null when the box is empty or its first child is not a BaseSearchItemView. Throws if the
        /// combo is not a key of combos.
        /// </summary>
        private BaseSearchItemView GetSearchFrame(ComboBox comboBox)
        {
            var frame = this.combos[comboBox];

            if (frame == null || frame.Children.Length == 0)
            {
                return null;
            }

            return frame.Children[0] as BaseSearchItemView;
        }

        /// <summary>
        /// Refills the four row combos. Each row offers every SearchItemType except those in
        /// globalSearch, so the fields in that list never appear here. Row 0 defaults to
        /// ExternalVaultParameter and the other rows to Disable.
        /// </summary>
        private void LoadComboBox()
        {
            this.storeSearchField0.Clear();
            this.storeSearchField1.Clear();
            this.storeSearchField2.Clear();
            this.storeSearchField3.Clear();

            List<SearchItemType> globalSearch =
            [
                SearchItemType.CredentialConnection,
                SearchItemType.CustomFields,
                SearchItemType.Domain,
                SearchItemType.Host,
                SearchItemType.HasAttachment,
                SearchItemType.Token,
                SearchItemType.Folder,
                SearchItemType.OperatingSystem,
                SearchItemType.PasswordStrength,
                SearchItemType.DisplayName,
                SearchItemType.ServerRole,
                SearchItemType.CredentialUserName,
                SearchItemType.Url,
                SearchItemType.Url,
                SearchItemType.Keyword,
                SearchItemType.ConnectionStatus,
                SearchItemType.UserName,
                SearchItemType.ExpireDate,
                SearchItemType.IsConnectionOnlyAssigned,
                SearchItemType.IsCredentialConnection,
                SearchItemType.IsGroupAssigned,
                SearchItemType.IsSharedAssigned
            ];

            this.cbSearchField0.PopulateLocalized<SearchItemType>(value => value == SearchItemType.ExternalVaultParameter, excludedValues: globalSearch.ToArray());
            this.cbSearchField1.PopulateLocalized<SearchItemType>(value => value == SearchItemType.Disable, excludedValues: globalSearch.ToArray());
            this.cbSearchField2.PopulateLocalized<SearchItemType>(value => value == SearchItemType.Disable, excludedValues: globalSearch.ToArray());
            this.cbSearchField3.PopulateLocalized<SearchItemType>(value => value == SearchItemType.Disable, excludedValues: globalSearch.ToArray());
        }

        private void LoadOptions()
        {
            this.LoadComboBox();
            this.LoadSearchItemParametersInControls();
        }

        /// <summary>
        /// Each element of the collection carries its connection in Item2, and only those
        /// connections are handed to the list. Setting searchExecuted makes the count label visible
        /// from now on.
        /// </summary>
        private void LoadResults(ConnectionCollection connections)
        {
            this.searchExecuted = true;
            this.ConnectionListView.LoadConnectionList(connections.Select(c => c.Item2).ToArray());
            this.resultCount = connections.Length;

            this.SetControlStates();
        }

        /// <summary>
        /// Restores a loaded search into the rows, one saved item per row index, and then shows its
        /// name as unmodified. It does nothing when no parameters are loaded.
        /// </summary>
        private void LoadSearchItemParametersInControls()
        {
            if (this.currentSearchItemParameters == null)
            {
                return;
            }

            for (int i = 0; i < this.currentSearchItemParameters.Data.Length; i++)
            {
                // ElementAt throws when the saved data has more items than there are registered
                // rows.
                KeyValuePair<ComboBox, Box> kvp = this.combos.ElementAt(i);
                var combo = kvp.Key;
                SearchItemType searchItemType = this.currentSearchItemParameters.Data[i].SearchItemType;

                if (combo == null)
                {
                    this.AddSearchBox(searchItemType);
                }
                else
                {
                    combo.SelectValue(searchItemType);
                }

                // Passing the saved item lets ShowSearchFields refill an existing editor of the
                // same type instead of recreating it.
                this.ShowSearchFields(searchItemType, i, this.currentSearchItemParameters.Data[i]);
            }

            this.ShowCurrentSearchName();
        }

        /// <summary>
        /// Places the editor into the box of the row at the given position and moves focus into it.
        /// </summary>
        private void InitializeFrame(int index, BaseSearchItemView searchItemView)
        {
            this.combos.ElementAt(index).Value.Add(searchItemView);
            searchItemView.FocusSearch();
        }

        /// <summary>
        /// Walks rows 0 through itemCount inclusive. A row is included only when its editor exists
        /// and returns MultiVaultSearchItemData; its type is then taken from the combo rather than
        /// from the editor. The repositories returned are all of the selector's repositories with
        /// their Selected flags, and the filtering happens later in Search.
        /// </summary>
        private (MultiVaultSearchItemParameters, RepositoryEntity[]) SaveSearchItemParametersFromControls()
        {
            MultiVaultSearchItemParameters parameters = new MultiVaultSearchItemParameters();

            List<MultiVaultSearchItemData> data = new List<MultiVaultSearchItemData>();
            List<RepositoryEntity> repositories = new List<RepositoryEntity>();

            for (int i = 0; i <= this.itemCount; i++)
            {
                ComboBox combo = this.combos.ElementAt(i).Key;
                var searchItemData = this.GetSearchFrame(combo)?.SaveDataFromControls() as MultiVaultSearchItemData;

                if (searchItemData != null)
                {
                    searchItemData.SearchItemType = combo.GetSelectedValue<SearchItemType>();

                    data.Add(searchItemData);
                }
            }

            repositories.AddRange(this.searchItemRepositorySelector.AllRepositoriesWithSelected);

            parameters.Data = data.ToArray();

            return (parameters, repositories.ToArray());
        }

        /// <summary>
        /// Syncs labels and buttons with the current state. The count uses the plural label only
        /// above one, so 0 and 1 both use the singular, giving for example "0 " plus lblItem.
        /// Select-in-navigation is enabled only when the list has a selection.
        /// </summary>
        private void SetControlStates()
        {
            this.lblCount.Visible = this.searchExecuted;
            this.lblLoadedSearch.Visible = this.currentSearchItemParameters != null;
            this.lblCount.Text = this.resultCount.ToString(CultureInfo.InvariantCulture) + " " + (this.resultCount > 1 ? UIResources.lblItems : UIResources.lblItem);
            this.butSelectInNavigationPane.Sensitive = this.ConnectionListView.CurrentSelection != null;
            this.lblLoadedSearchName.Text = this.currentSearchItemParameters != null ? this.currentSearchItemParameters.Name : string.Empty;

            // On a hub data source only row 0 is used: its combo is locked, and the combos of rows
            // 1 to 3 are hidden.
            if (DataSourceManager.IsHub)
            {
                this.cbSearchField0.Sensitive = false;
                this.cbSearchField1.Visible = false;
                this.cbSearchField2.Visible = false;
                this.cbSearchField3.Visible = false;
            }
        }

        /// <summary>
        /// Clears the modified flag and shows the loaded search's name without the asterisk.
        /// </summary>
        private void ShowCurrentSearchName()
        {
            if (this.currentSearchItemParameters == null)
            {
                return;
            }

            this.modified = false;

            this.lblLoadedSearchName.Text = this.currentSearchItemParameters.Name;
            this.lblLoadedSearch.Visible = true;
        }

        /// <summary>
        /// Rebuilds the editor of one row for the chosen type. An index of -1, which comes from
        /// IndexOf on a combo that is not registered, is ignored. When the manager has no
        /// descriptor for the type, the old editor is removed and nothing is added. When the
        /// existing editor already has the descriptor's type and data is supplied, that editor is
        /// just refilled. Otherwise the old editor is removed and a new one is created by type.
        /// </summary>
        private void ShowSearchFields(SearchItemType searchType, int index, MultiVaultSearchItemData searchItemData = null)
        {
            if (index == -1)
            {
                return;
            }

            (ComboBox comboBox, Box contentBox) = this.combos.ElementAt(index);
            var searchFrame = this.GetSearchFrame(comboBox);

            MultiVaultSearchDescriptor descriptor = MultiVaultAdvancedSearchManager.GetDescriptor(this.Engine, searchType);

            if (descriptor == null)
            {
                if (searchFrame != null)
                {
                    contentBox?.Remove(searchFrame);
                }

                return;
            }

            if (searchFrame != null)
            {
                if (descriptor.SearchItemType == searchFrame.SearchItemType && searchItemData != null)
                {
                    searchFrame.LoadDataInControls(searchItemData);
                    return;
                }

                contentBox?.Remove(searchFrame);
            }

            BaseSearchItemView searchItemView = null;

            // Picks the editor class for the type. Free-text fields share the text view, dates use
            // the date-time view, and list-based fields get a combo view filled from their
            // descriptor's content. Any type not listed here throws.
            switch (searchType)
            {
                case SearchItemType.Description:
                case SearchItemType.Notes:
                case SearchItemType.ExternalVaultParameter:
                case SearchItemType.Name:
                case SearchItemType.DisplayName:
                case SearchItemType.CredentialUserName:
                case SearchItemType.UserName:
                case SearchItemType.Token:
                case SearchItemType.Folder:
                case SearchItemType.ExpireDate:
                    searchItemView = new SearchItemTextView(this.Engine, true);
                    break;
                case SearchItemType.CreationDate:
                case SearchItemType.UpdateDate:
                    searchItemView = new SearchItemDateTimeView(this.Engine, true);
                    break;
                case SearchItemType.ConnectionType:
                    ConnectionType[] connectionTypeContent = MultiVaultAdvancedSearchManager.ConnectionTypes;
                    searchItemView = new SearchItemComboBoxEnumView<ConnectionType>(this.Engine, connectionTypeContent, true, null, null, true);
                    break;
                case SearchItemType.CredentialConnection:
                    string[] credentialContent = SearchContactReferenceDescriptor.GetComboBoxContent();
                    searchItemView = new SearchItemComboBoxTextView(this.Engine, credentialContent, false, null, null, true);
                    break;
                case SearchItemType.CustomFields:
                    searchItemView = new SearchItemCustomFieldView(this.Engine, true);
                    break;
                case SearchItemType.Domain:
                    string[] domainContent = SearchDomainDescriptor.GetComboBoxContent();
                    searchItemView = new SearchItemComboBoxTextView(this.Engine, domainContent, false, null, null, true);
                    break;
                case SearchItemType.Host:
                    string[] hostContent = SearchHostDescriptor.GetComboBoxContent();
                    searchItemView = new SearchItemComboBoxTextView(this.Engine, hostContent, false, null, null, true);
                    break;
                case SearchItemType.HasAttachment:
                    searchItemView = new SearchItemBoolView(this.Engine, true);
                    break;
                case SearchItemType.Keyword:
                    searchItemView = new SearchItemKeywordView(this.Engine, true);
                    break;
                case SearchItemType.OperatingSystem:
                    string[] osContent = SearchOSDescriptor.GetComboBoxContent();
                    searchItemView = new SearchItemComboBoxTextView(this.Engine, osContent, false, null, null, true);
                    break;
                case SearchItemType.PasswordStrength:
                    string[] passwordStrengthContent = SearchPasswordStrengthDescriptor.GetPasswordStrengthItems();
                    searchItemView = new SearchItemComboBoxTextView(this.Engine, passwordStrengthContent, true, null, null, true);
                    break;
                case SearchItemType.ServerRole:
                    string[] serverRoleContent = SearchServerRoleDescriptor.GetComboBoxContent();
                    searchItemView = new SearchItemComboBoxTextView(this.Engine, serverRoleContent, true, true, SearchItemText.Default, true);
                    break;
                case SearchItemType.ConnectionStatus:
                    searchItemView = new SearchItemComboBoxTextView(this.Engine, EnumHelper.GetEnumStringArray<ConnectionStatusBehavior>(), true, null, null, true);
                    break;
                case SearchItemType.Url:
                    string[] urlContent = SearchUrlDescriptor.GetComboBoxContent();
                    searchItemView = new SearchItemComboBoxTextView(this.Engine, urlContent, false, null, null, true);
                    break;
                case SearchItemType.Disable:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(searchType), searchType, null);
            }

            if (searchItemData != null && searchItemView != null)
            {
                searchItemView.LoadDataInControls(searchItemData);
            }

            this.InitializeFrame(index, searchItemView);
        }

        /// <summary>
        /// Entry point for OptionChangeManager; the sender is not used.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option) => this.OptionChanged(optionName, option);

        #endregion

        #region GTK Event

        /// <summary>
        /// Opens the double-clicked connection with the default open mode from the options, unless
        /// it is already open.
        /// </summary>
        private void OnDoubleClick(IConnectionSource source)
        {
            Connection connection = source.CurrentConnection;

            if (connection == null)
            {
                return;
            }

            if (!OpenedConnectionManager.IsOpened(this.Engine, connection))
            {
                ActionManager.OpenConnection(this.Engine, connection, new OpenConnectionParameter(OptionManager.Options.NavBarDefaultOpenConnectionMode));
            }
        }

        /// <summary>
        /// Clears the global window reference only if it still points to this instance, then
        /// disposes the window.
        /// </summary>
        private void OnClose(object sender, DeleteEventArgs args)
        {
            if (UIManager.MultiVaultSearchWindow == this)
            {
                UIManager.MultiVaultSearchWindow = null;
            }

            this.Dispose();
        }

        private void OnSearch(object sender, EventArgs args)
        {
            this.Search();
        }

        /// <summary>
        /// Brings the main window to the first selected connection. A private connection switches
        /// the view to Private, a global one to Global, and any other to Vault. In Vault mode the
        /// repository is changed to the one holding that connection. The view and repository change
        /// before the selection is applied in the main window.
        /// </summary>
        private void OnSelectInNavigationPane(object sender, EventArgs args)
        {
            Connection[] connections = this.ConnectionListView.CurrentSelection;

            if (connections == null || !connections.Any())
            {
                return;
            }

            var firstConnection = connections.First();

            if (firstConnection.IsPrivate && UIManager.ViewMode != ViewMode.Private)
            {
                UIManager.ViewMode = ViewMode.Private;
            }
            else if (firstConnection.IsGlobal && UIManager.ViewMode != ViewMode.Global)
            {
                UIManager.ViewMode = ViewMode.Global;
            }
            else if (!firstConnection.IsPrivate && !firstConnection.IsGlobal && UIManager.ViewMode != ViewMode.Vault)
            {
                UIManager.ViewMode = ViewMode.Vault;
            }

            if (UIManager.ViewMode == ViewMode.Vault)
            {
                RepositoryManager.ChangeRepository(this.Engine, new Guid(firstConnection.RepositoryID));
            }

            // Pauses 200 ms before the connections are selected in the main window.
            Thread.Sleep(200);
            UIManager.FrmMain.SelectConnections(connections);
        }

        /// <summary>
        /// The parameters are nulled first, so the change handlers fired by ResetCombobox find no
        /// loaded search and do not mark anything as modified.
        /// </summary>
        private void OnReset(object sender, EventArgs args)
        {
            this.currentSearchItemParameters = null;
            this.SetControlStates();
            this.ResetCombobox();
            this.ClearResults();

            this.modified = false;
        }

        /// <summary>
        /// Finds the row by the combo's position among the dictionary keys, rebuilds its editor
        /// without saved data, and marks the loaded search as edited.
        /// </summary>
        private void OnSearchFieldChange(object sender, EventArgs args)
        {
            if (sender is not ComboBox combo)
            {
                return;
            }

            this.ShowSearchFields(combo.GetSelectedValue<SearchItemType>(), this.combos.Keys.ToList().IndexOf(combo));
            this.SaveSearchItemParametersModified();
        }

        private SessionMenuManager sessionMenuManager = null;
        /// <summary>
        /// Highest row index in use. It starts at 3 for the four designer rows and is raised by
        /// AddSearchBox. SaveSearchItemParametersFromControls reads rows up to and including this
        /// index.
        /// </summary>
        private int itemCount = 3;
        private bool modified;
        private int resultCount;
        private bool searchExecuted;
        private MultiVaultSearchItemParameters currentSearchItemParameters;

        /// <summary>
        /// The menu manager is created once, and its Source is set only at that time. Each
        /// right-click still passes the current source to GetSessionMenu before the popup is shown.
        /// </summary>
        private void OnRightClick(IConnectionSource source)
        {
            this.sessionMenuManager ??= new SessionMenuManager(SessionMenuMode.MultiVaultSearch)
            {
                Source = source
            };

            this.sessionMenuManager.GetSessionMenu(this.Engine, source).Popup();
        }
        #endregion
    }
}
