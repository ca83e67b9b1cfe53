/*
 * Builds a connection search from rows that each pair a field combo box with a box holding an
 * editor view for that field, runs it, and lists the matches in a connection grid. Controls are
 * gathered into a SearchItemParameters, which AdvancedSearchManager searches; subconnections and
 * parents can then be added to the result set before it is shown and counted. The combos
 * dictionary ties each combo to its box, and a row's index is its position when combos is
 * enumerated. A search loaded or saved through the manager and editor windows becomes the current
 * parameters, and the modified flag adds an asterisk to its name until it is saved or replaced.
 * Option-change signals named ItemChanged and EnterPressed mark the search as modified or start a
 * search.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Controls.SearchItemTypes;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Task = System.Threading.Tasks.Task;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Windows.Search
{
    /// <summary>
    /// Acts as an option-change dispatcher, so editor views can report edits and Enter presses back
    /// to this window through OptionChangeManager.
    /// </summary>
    public class AdvancedSearchWindow : BaseWindow, IOptionChangeDispatcher
    {
        /// <summary>
        /// Column layout shared by every combo store here: column 0 holds the display text bound to
        /// the cell renderer, and column 1 holds the enum value that getters and setters compare.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;
        private const string PREFIX_CBSEARCHFIELD = "cbSearchField";
        /// <summary>
        /// Prefix for naming rows added at run time, followed by the new itemCount, so the first
        /// added box is named boxSearchField4.
        /// </summary>
        private const string PREFIX_BOXSEARCHFIELD = "boxSearchField";
        /// <summary>
        /// Fields marked Builder.Object are filled by builder.Autoconnect in the constructor, so
        /// they are null before that call and must not be used earlier.
        /// </summary>
        [Builder.Object]
        private readonly Grid gridSearch;
        [Builder.Object]
        private readonly Grid gridSettings;
        [Builder.Object]
        private readonly Box boxSearchField0;
        [Builder.Object]
        private readonly Box boxSearchField1;
        [Builder.Object]
        private readonly Box boxSearchField2;
        [Builder.Object]
        private readonly Box boxSearchField3;
        [Builder.Object]
        private readonly Box boxSearchLabel;
        [Builder.Object]
        private readonly Label lblLoadedSearch;
        [Builder.Object]
        private readonly Label lblLoadedSearchName;
        [Builder.Object]
        private readonly Label lblCount;
        [Builder.Object]
        private readonly CheckButton chkHideDuplicates;
        [Builder.Object]
        private readonly CheckButton chkShowSubConnections;
        [Builder.Object]
        private readonly CheckButton chkShowParentConnection;
        [Builder.Object]
        private readonly Button butLoad;
        [Builder.Object]
        private readonly Button butSave;
        [Builder.Object]
        private readonly Button butSaveAs;
        [Builder.Object]
        private readonly Button butExport;
        [Builder.Object]
        private readonly Button butSearch;
        [Builder.Object]
        private readonly Button butSelectInNavigationPane;
        [Builder.Object]
        private readonly ComboBox cbSearchField0;
        [Builder.Object]
        private readonly ComboBox cbSearchField1;
        [Builder.Object]
        private readonly ComboBox cbSearchField2;
        [Builder.Object]
        private readonly ComboBox cbSearchField3;
        [Builder.Object]
        private readonly ComboBox cbSubConnectionsOption;
        [Builder.Object]
        private readonly ComboBox cbConnectionExportType;
        [Builder.Object]
        private readonly ComboBox cbLogicalOperator;
        [Builder.Object]
        private readonly ListStore storeSearchField0;
        [Builder.Object]
        private readonly ListStore storeSearchField1;
        [Builder.Object]
        private readonly ListStore storeSearchField2;
        [Builder.Object]
        private readonly ListStore storeSearchField3;
        [Builder.Object]
        private readonly ListStore storeSubConnectionsOption;
        [Builder.Object]
        private readonly ListStore storeConnectionExportType;
        [Builder.Object]
        private readonly ListStore storeLogicalOperator;
        /// <summary>
        /// Maps each search-field combo to the box that hosts its editor view. Row code uses the
        /// enumeration position as the row index, so entries are only ever added, never removed.
        /// </summary>
        private readonly Dictionary<ComboBox, Box> combos;
        /// <summary>
        /// The loaded or last saved search. It is null when nothing is loaded, which hides the
        /// loaded-search label and stops edits from being marked as modified.
        /// </summary>
        private SearchItemParameters currentSearchItemParameters;

        /// <summary>
        /// Highest row index, not a row count: it starts at 3 for the four rows from the builder
        /// (indices 0 to 3), and SaveSearchItemParametersFromControls loops up to and including it.
        /// </summary>
        private int itemCount = 3;
        /// <summary>
        /// True once the loaded search has been edited since it was last loaded or saved; it drives
        /// the asterisk and the save prompts in OnLoad and OnReset.
        /// </summary>
        private bool modified;
        /// <summary>
        /// Number shown in the count label, which in Exclude mode includes hidden child connections
        /// (see LoadResults).
        /// </summary>
        private int resultCount;
        private bool searchExecuted;
        /// <summary>
        /// Created on the first right-click and reused afterwards.
        /// </summary>
        private SessionMenuManager sessionMenuManager;

        /// <summary>
        /// Registration happens inside the private constructor, and the dispatcher is only
        /// signalled ready after that constructor has finished wiring controls and loading options.
        /// </summary>
        public AdvancedSearchWindow() :
            this(BuilderHelper.CreateBuilder())
        {
            OptionChangeManager.SignalDispatcherReady(this);
        }

        /// <summary>
        /// The window widget is taken from the builder definition and handed to the base class
        /// before any field is wired.
        /// </summary>
        private AdvancedSearchWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(AdvancedSearchWindow)))
        {
            // Autoconnect must run first, because every line after it reads builder-bound fields.
            builder.Autoconnect(this);
            this.Translate();


            OptionChangeManager.RegisterDispatcher(this);
            // Unregistering on Destroyed stops OptionChangeManager from dispatching to a destroyed
            // window.
            Destroyed += (sender, args) => { OptionChangeManager.UnregisterDispatcher(this); };


            this.ConnectionListView = new ConnectionListView(builder.GetRawOwnedObject("tvConnectionGrid"));
            this.ConnectionListView.OnDoubleClick += OnDoubleClick;
            this.ConnectionListView.OnRightClick += this.OnRightClick;

            // The grid ignores subconnections, so LoadResults adds children back into the count by
            // hand when the mode is Exclude.
            this.ConnectionListView.UseOptionFilter = false;
            this.ConnectionListView.ConnectionSourceContext = ConnectionSourceContext.AdvancedSearch;
            this.ConnectionListView.IgnoreSubConnection = true;

            // Only the four builder rows exist here; AddSearchBox appends further rows while
            // loading a saved search that has more criteria.
            combos = new Dictionary<ComboBox, Box>
            {
                {cbSearchField0, boxSearchField0},
                {cbSearchField1, boxSearchField1},
                {cbSearchField2, boxSearchField2},
                {cbSearchField3, boxSearchField3}
            };


            // currentSearchItemParameters is still null here, so only the combo stores are filled
            // and the parameter-loading step returns at once.
            LoadOptions();
            SetControlStates();

        }

        public ConnectionListView ConnectionListView { get; }

        public bool IsReady { get; set; }

        /// <summary>
        /// Set by Search to the full expanded result set and exported by OnExport.
        /// </summary>
        protected Connection[] CurrentConnections { get; private set; }

        /// <summary>
        /// Reads the enum from the value column of the active row and falls back to None when no
        /// row is active. The setter walks the store and selects the first row whose value matches;
        /// returning true stops the walk, and when no row matches the selection is left unchanged.
        /// </summary>
        private ConnectionExportType CurrentConnectionExportType
        {
            get
            {
                if (cbConnectionExportType.GetActiveIter(out TreeIter iter))
                {
                    return (ConnectionExportType)this.storeConnectionExportType.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return ConnectionExportType.None;
            }
            set
            {
                storeConnectionExportType.Foreach(
                    (model, path, iter) =>
                    {
                        if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not ConnectionExportType val || val != value)
                        {
                            return false;
                        }

                        cbConnectionExportType.SetActiveIter(iter);
                        return true;
                    });
            }
        }

        /// <summary>
        /// Same read and select pattern as the export type, with Exclude as the fallback when
        /// nothing is selected.
        /// </summary>
        private SearchItemSubConnectionMode CurrentSubConnectionsOption
        {
            get
            {
                if (cbSubConnectionsOption.GetActiveIter(out TreeIter iter))
                {
                    return (SearchItemSubConnectionMode)this.storeSubConnectionsOption.GetValue(iter,
                        COMBOBOX_COLUMN_VALUE);
                }

                return SearchItemSubConnectionMode.Exclude;
            }
            set
            {
                storeSubConnectionsOption.Foreach(
                    (model, path, iter) =>
                    {
                        if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not SearchItemSubConnectionMode val || val != value)
                        {
                            return false;
                        }

                        cbSubConnectionsOption.SetActiveIter(iter);
                        return true;
                    });
            }
        }

        /// <summary>
        /// Same read and select pattern, with And as the fallback when nothing is selected.
        /// </summary>
        private SearchItemLogicalOperator CurrentLogicalOperator
        {
            get
            {
                if (cbLogicalOperator.GetActiveIter(out TreeIter iter))
                {
                    return (SearchItemLogicalOperator)this.storeLogicalOperator.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return SearchItemLogicalOperator.And;
            }
            set
            {
                storeLogicalOperator.Foreach(
                    (model, path, iter) =>
                    {
                        if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not SearchItemLogicalOperator val || val != value)
                        {
                            return false;
                        }

                        cbLogicalOperator.SetActiveIter(iter);
                        return true;
                    });
            }
        }

        /// <summary>
        /// Has no effect without a loaded search. After the first edit the flag short-circuits, so
        /// the asterisk is appended once rather than on every change.
        /// </summary>
        public void SaveSearchItemParametersModified()
        {
            if (currentSearchItemParameters == null)
            {
                return;
            }

            if (modified)
            {
                return;
            }

            modified = true;
            lblLoadedSearchName.Text = currentSearchItemParameters.Name + "*";
        }

        /// <summary>
        /// Searches with whatever the controls currently hold, not the last saved parameters. The
        /// result is stored for export before being shown.
        /// </summary>
        public void Search()
        {
            SearchItemParameters searchItemParameters = SaveSearchItemParametersFromControls();

            UIManager.ShowWaitProgress(MsgResources.Searching, this);


            // ToList materialises the results so the expansion loop below can append to them.
            var enumerable = AdvancedSearchManager.Search(Engine, searchItemParameters).ToList();

            // Iterates a snapshot because the loop appends to the list. Appended children and
            // parents are not expanded again. An entry that matched and is also a child of another
            // match appears twice; a parent is added only when it is not already listed.
            foreach (var connection in enumerable.ToArray())
            {
                if (searchItemParameters.ShowSubConnections && connection.HasChildrenLegacy)
                {
                    enumerable.AddRange(connection.GetChildrenSorted(Engine));
                }

                if (searchItemParameters.ShowParentConnection && connection.ParentLegacy != null && !enumerable.Contains(connection.ParentLegacy))
                {
                    enumerable.Add(connection.ParentLegacy);
                }
            }


            UIManager.HideWaitProgress();


            // Two separate arrays are built, one kept for export and one handed to the grid.
            CurrentConnections = enumerable.ToArray();

            LoadResults(enumerable.ToArray());
        }

        /// <summary>
        /// Switches to the given engine through the base class and immediately reruns the current
        /// search against it.
        /// </summary>
        public void RefreshData(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);
            LoadEngine(engine);
            this.Search();
        }

        /// <summary>
        /// Restores the defaults that LoadComboBox uses: Host in the first row and None in every
        /// other row, Exclude subconnection mode, Json export and the And operator.
        /// </summary>
        public void ResetCombobox()
        {
            var isFirstRow = true;

            foreach (var (cb, _) in combos)
            {
                var comboBox = cb;

                comboBox.SelectValue(isFirstRow ? SearchItemType.Host : SearchItemType.None);
                // Called directly so each row's editor is rebuilt for its new type without relying
                // on SelectValue raising Changed.
                OnSearchFieldChange(comboBox, EventArgs.Empty);
                isFirstRow = false;
            }

            CurrentSubConnectionsOption = SearchItemSubConnectionMode.Exclude;
            CurrentConnectionExportType = ConnectionExportType.Json;
            CurrentLogicalOperator = SearchItemLogicalOperator.And;
        }

        /// <summary>
        /// Only bool payloads are acted on; any other option name or payload type is ignored.
        /// </summary>
        private void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "ItemChanged" when option is bool:
                    SaveSearchItemParametersModified();
                    break;
                case "EnterPressed" when option is bool:
                    Search();
                    break;
            }
        }

        /// <summary>
        /// Adds one criterion row to the grid, preselected to the given type, and is used when a
        /// saved search has more criteria than there are rows.
        /// </summary>
        private void AddSearchBox(SearchItemType searchItemType = SearchItemType.None)
        {
            // The counter is bumped before naming and registering the row, so going from 3 to 4
            // creates boxSearchField4 as row index 4, which SaveSearchItemParametersFromControls
            // then reaches.
            this.itemCount++;

            var box = new Box(Orientation.Horizontal, 5);
            box.Name = PREFIX_BOXSEARCHFIELD + itemCount;
            box.Visible = true;

            var cb = CreateSearchComboBox();


            this.combos.Add(cb, box);

            var hideList = new List<SearchItemType>();

            // For engines where the user is neither admin nor vault owner, PasswordStrength is
            // hidden, and a row requested with that type is not attached to the grid.
            if (this.Engine.IsAdminOrVaultOwner is false)
            {
                hideList.Add(SearchItemType.PasswordStrength);

                if (searchItemType == SearchItemType.PasswordStrength)
                {
                    return;
                }
            }

            // The combo is added to the grid and its box is placed to its right, mirroring the
            // layout of the builder rows.
            gridSearch.Add(cb);
            gridSearch.AttachNextTo(box, cb, PositionType.Right, 1, 1);


            cb.PopulateLocalized(value => value == searchItemType, hideList.ToArray());

            this.SetControlStates();
        }

        /// <summary>
        /// LoadResults with an empty array sets the count to 0 and marks a search as executed, so
        /// the count label stays visible; its text is then blanked afterwards.
        /// </summary>
        private void ClearResults()
        {
            this.LoadResults(Array.Empty<Connection>());

            lblCount.Text = string.Empty;
        }

        /// <summary>
        /// Builds a combo for an added row with the same two-column store layout as the builder
        /// combos and hooks Changed to OnSearchFieldChange, so it behaves like the first four rows.
        /// </summary>
        private ComboBox CreateSearchComboBox()
        {
            ComboBox comboBox = new ComboBox(new ListStore(typeof(string), typeof(SearchItemType)));
            CellRendererText cellRendererText = new CellRendererText();

            comboBox.Visible = true;
            comboBox.Valign = Align.Start;
            comboBox.PackStart(cellRendererText, true);
            comboBox.AddAttribute(cellRendererText, "text", COMBOBOX_COLUMN_NAME);
            comboBox.Changed += OnSearchFieldChange;

            return comboBox;
        }

        /// <summary>
        /// Returns the editor view hosted in a row, taken as the first child of its box. It returns
        /// null for an empty box or a child of another type, and the indexer throws if the combo
        /// was never registered.
        /// </summary>
        private BaseSearchItemView GetSearchFrame(ComboBox comboBox)
        {
            var box = this.combos[comboBox];

            if (box == null || !box.Children.Any())
            {
                return null;
            }

            return box.Children[0] as BaseSearchItemView;
        }

        private void SetSearchItemType(ComboBox comboBox, SearchItemType newSearchItemType)
        {
            // Selects the first model row holding the requested type; when the model is null or no
            // row matches, nothing changes.
            comboBox.Model?.Foreach((model, path, iter) =>
            {
                if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is not SearchItemType val ||
                    val != newSearchItemType)
                {
                    return false;
                }

                comboBox.SetActiveIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Clearing every store first keeps a repeated LoadOptions call from stacking duplicate
        /// entries.
        /// </summary>
        private void LoadComboBox()
        {
            this.storeSearchField0.Clear();
            this.storeSearchField1.Clear();
            this.storeSearchField2.Clear();
            this.storeSearchField3.Clear();
            this.storeSubConnectionsOption.Clear();
            this.storeConnectionExportType.Clear();
            this.storeLogicalOperator.Clear();

            // Each call gets a predicate that matches exactly one value, and that value is the
            // same default ResetCombobox restores.
            cbSubConnectionsOption.PopulateLocalized(value => value == SearchItemSubConnectionMode.Exclude);
            cbConnectionExportType.PopulateLocalized(value => value == ConnectionExportType.Json, ConnectionExportType.None, ConnectionExportType.Rdm, ConnectionExportType.Csv);
            cbLogicalOperator.PopulateLocalized(value => value == SearchItemLogicalOperator.And, SearchItemLogicalOperator.Or);


            var hideList = new List<SearchItemType>();

            // The same PasswordStrength restriction as in AddSearchBox, applied to the four
            // builder rows.
            if (this.Engine.IsAdminOrVaultOwner is false)
            {
                hideList.Add(SearchItemType.PasswordStrength);
            }

            cbSearchField0.PopulateLocalized(value => value == SearchItemType.Host, hideList.ToArray());
            cbSearchField1.PopulateLocalized(value => value == SearchItemType.None, hideList.ToArray());
            cbSearchField2.PopulateLocalized(value => value == SearchItemType.None, hideList.ToArray());
            cbSearchField3.PopulateLocalized(value => value == SearchItemType.None, hideList.ToArray());
        }

        /// <summary>
        /// Order matters: the combos must be filled before a loaded search can select values in
        /// them.
        /// </summary>
        private void LoadOptions()
        {
            LoadComboBox();
            LoadSearchItemParametersInControls();
        }

        /// <summary>
        /// Shows the given connections in the grid and recomputes the count label and button
        /// states.
        /// </summary>
        private void LoadResults(Connection[] connections)
        {
            searchExecuted = true;

            ConnectionListView.LoadConnectionList(connections, ConnectionViewMode.Default);

            // The count starts with the listed items; for example, 3 results where one has 2
            // children give 5 in Exclude mode.
            resultCount = connections.Length;

            if (CurrentSubConnectionsOption == SearchItemSubConnectionMode.Exclude)
            {
                // Connections that are hidden because they are child connections
                foreach (var connection in connections)
                {
                    resultCount += connection.ChildrenCount;
                }
            }

            this.SetControlStates();
        }

        /// <summary>
        /// Copies the loaded search into the controls, creating extra rows when it has more
        /// criteria than rows exist.
        /// </summary>
        private void LoadSearchItemParametersInControls()
        {
            if (currentSearchItemParameters == null)
            {
                return;
            }

            for (var index = 0; index < currentSearchItemParameters.Data.Length; index++)
            {
                // ElementAtOrDefault yields a default pair with a null combo once the index passes
                // the last row, which triggers AddSearchBox.
                var (comboBox, _) = this.combos.ElementAtOrDefault(index);

                var newSearchItemType = currentSearchItemParameters.Data[index].SearchItemType;
                if (comboBox == null)
                {
                    AddSearchBox(newSearchItemType);
                }
                else
                {
                    comboBox.SelectValue(newSearchItemType);
                }

                // If the selection change already built an editor of the same type, this step only
                // loads the saved data into it; otherwise it replaces the editor with one that
                // holds the data.
                ShowSearchFields(newSearchItemType, index, currentSearchItemParameters.Data[index]);
            }

            this.CurrentSubConnectionsOption = currentSearchItemParameters.SubConnectionMode;
            this.CurrentConnectionExportType = currentSearchItemParameters.ExportType;
            this.CurrentLogicalOperator = currentSearchItemParameters.ExpressionLogicalOperator;

            this.chkHideDuplicates.Active = currentSearchItemParameters.HideDuplicates;
            this.chkShowSubConnections.Active = currentSearchItemParameters.ShowSubConnections;
            this.chkShowParentConnection.Active = currentSearchItemParameters.ShowParentConnection;

            // Shows the loaded name without an asterisk and clears the modified flag that the
            // selection changes above may have set.
            ShowCurrentSearchName();
        }

        /// <summary>
        /// Hosts the editor in the box of the given row and moves focus to its search input.
        /// </summary>
        private void InitializeFrame(int index, BaseSearchItemView searchItemView)
        {
            this.combos.ElementAt(index).Value.Add(searchItemView);

            searchItemView.FocusSearch();
        }

        /// <summary>
        /// Updates the loaded search in place when it is found in the saved list using ==.
        /// Otherwise, as with a search that was never saved, it falls back to Save As.
        /// </summary>
        private void Save()
        {
            if (OptionManager.Options.SavedSearchItemParametersList.FindIndex(searchItemParameters =>
                    searchItemParameters != null && searchItemParameters == currentSearchItemParameters) == -1)
            {
                SaveAs();
                return;
            }

            // The name and description are kept, and the returned object replaces the current
            // parameters. The modified flag is not cleared here; OnSave does that through
            // ShowCurrentSearchName.
            currentSearchItemParameters = AdvancedSearchManager.EditSavedSearch(currentSearchItemParameters,
                SaveSearchItemParametersFromControls(), currentSearchItemParameters.Name,
                currentSearchItemParameters.Description);
        }

        /// <summary>
        /// Opens the editor with a snapshot of the controls. Cancelling leaves the current search
        /// and modified flag unchanged, while OK adopts the saved parameters and clears the
        /// asterisk.
        /// </summary>
        private void SaveAs()
        {
            using var advancedSearchEditorWindow = new AdvancedSearchEditorWindow(
                SaveSearchItemParametersFromControls());

            if (advancedSearchEditorWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            currentSearchItemParameters = advancedSearchEditorWindow.SavedSearchItemParameters;
            ShowCurrentSearchName();
        }

        /// <summary>
        /// Runs on close and replaces the current parameters with a new object built from the
        /// controls.
        /// </summary>
        private void SaveOptions()
        {
            currentSearchItemParameters = SaveSearchItemParametersFromControls();
        }

        private SearchItemParameters SaveSearchItemParametersFromControls()
        {
            var newSearchItemParameters = new SearchItemParameters();
            var searchItemDataList = new List<SearchItemData>();

            // The inclusive bound covers every row from 0 to itemCount, so 3 covers the four
            // builder rows.
            for (var index = 0; index <= itemCount; index++)
            {
                var (comboBox, _) = combos.ElementAt(index);

                // Rows without an editor, or whose editor returns no SearchItemData, add no
                // criterion.
                if (GetSearchFrame(comboBox)?.SaveDataFromControls() is not SearchItemData searchItemData)
                {
                    continue;
                }

                // The type comes from the row's combo and overwrites any type the editor set.
                searchItemData.SearchItemType = comboBox.GetSelectedValue<SearchItemType>();

                searchItemDataList.Add(searchItemData);
            }

            newSearchItemParameters.Data = searchItemDataList.ToArray();
            newSearchItemParameters.SubConnectionMode = CurrentSubConnectionsOption;
            newSearchItemParameters.ExportType = CurrentConnectionExportType;
            newSearchItemParameters.HideDuplicates = chkHideDuplicates.Active;
            newSearchItemParameters.ExpressionLogicalOperator = CurrentLogicalOperator;
            newSearchItemParameters.ShowSubConnections = chkShowSubConnections.Active;
            newSearchItemParameters.ShowParentConnection = chkShowParentConnection.Active;

            return newSearchItemParameters;
        }

        /// <summary>
        /// Selects the given connections in the main window's navigation pane; a null or empty
        /// array does nothing.
        /// </summary>
        private static void SelectConnections(Connection[] selectedConnections)
        {
            if (selectedConnections is not { Length: > 0 })
            {
                return;
            }

            ((IConnectionSource)UIManager.FrmMain).SelectConnections(selectedConnections, true);
        }

        private void SetControlStates()
        {
            this.lblCount.Visible = searchExecuted;
            this.lblLoadedSearch.Visible = currentSearchItemParameters != null;
            // Only counts greater than 1 use the plural label, so 0 and 1 both show the singular,
            // and 5 shows "5 " followed by the plural text.
            this.lblCount.Text = resultCount.ToString(CultureInfo.InvariantCulture) + " " +
                                 (resultCount > 1
                                     ? UIResources.lblItems
                                     : UIResources.lblItem);
            // The navigation button is enabled only while the grid has a selection.
            this.butSelectInNavigationPane.Sensitive = ConnectionListView.CurrentSelection != null;
            this.lblLoadedSearchName.Text = currentSearchItemParameters != null
                ? currentSearchItemParameters.Name + (modified ? "*" : string.Empty)
                : string.Empty;
        }

        /// <summary>
        /// Marks the loaded search as unmodified and shows its plain name; it does nothing when no
        /// search is loaded.
        /// </summary>
        private void ShowCurrentSearchName()
        {
            if (currentSearchItemParameters == null)
            {
                return;
            }

            modified = false;
            lblLoadedSearchName.Text = currentSearchItemParameters.Name;
            lblLoadedSearch.Visible = true;
        }

        /// <summary>
        /// Builds or refreshes the editor for one row. An index of -1 means the combo is not
        /// registered and nothing is done.
        /// </summary>
        private void ShowSearchFields(SearchItemType searchType, int index,
            SearchItemData searchItemData = null)
        {
            if (index == -1)
            {
                return;
            }

            var (comboBox, box) = combos.ElementAt(index);
            var container = box;

            var searchFrame = GetSearchFrame(comboBox);
            var descriptor = AdvancedSearchManager.GetDescriptor(Engine, searchType);

            // Without a descriptor, any existing editor is removed and the row stays empty.
            if (descriptor == null)
            {
                if (searchFrame != null)
                {
                    container?.Remove(searchFrame);
                }

                return;
            }

            // An editor of the same type is kept and reloaded only when data is supplied; a type
            // change, or a call without data, replaces it with a fresh editor.
            if (searchFrame != null)
            {
                if (descriptor.SearchItemType == searchFrame.SearchItemType && searchItemData != null)
                {
                    searchFrame.LoadDataInControls(searchItemData);
                    return;
                }

                container?.Remove(searchFrame);
            }

            BaseSearchItemView result = null;

            // Maps each field type to an editor view. Most list-style types take their choices
            // from their descriptor, and any type not listed throws.
            switch (searchType)
            {
                case SearchItemType.Description:
                case SearchItemType.Domain:
                case SearchItemType.EnvironmentVariable:
                case SearchItemType.Host:
                case SearchItemType.HyperVHostVm:
                case SearchItemType.Locality:
                case SearchItemType.Notes:
                case SearchItemType.PrivateKey:
                case SearchItemType.SshKey:
                case SearchItemType.SshPreferredAuthentication:
                case SearchItemType.SshTunnelPrivateKey:
                case SearchItemType.Username:
                case SearchItemType.WebBrowserUrl:
                case SearchItemType.WebUrlDomainName:
                case SearchItemType.WindowUrl:
                case SearchItemType.WindowUsername:
                    result = new SearchItemTextView(Engine);
                    break;
                case SearchItemType.CreatedDate:
                case SearchItemType.ModifiedDate:
                    result = new SearchItemDateTimeView(Engine);
                    break;
                case SearchItemType.ConnectionType:
                    var connectionTypeDescriptor = descriptor as SearchConnectionTypeDescriptor;
                    result = new SearchItemComboBoxTextView(Engine,
                        connectionTypeDescriptor?.GetComboBoxContent(), true);
                    break;
                case SearchItemType.ContactReference:
                    var contactReferenceDescriptor = descriptor as SearchContactReferenceDescriptor;
                    result = new SearchItemComboBoxTextView(Engine,
                        contactReferenceDescriptor?.GetComboBoxContent());
                    break;
                case SearchItemType.CustomField:
                    result = new SearchItemCustomFieldView(Engine);
                    break;
                case SearchItemType.ItemDomain:
                    var domainDescriptor = descriptor as SearchDomainDescriptor;
                    result = new SearchItemComboBoxTextView(Engine,
                        domainDescriptor?.GetComboBoxContent());
                    break;
                case SearchItemType.ItemHost:
                    var hostDescriptor = descriptor as SearchHostDescriptor;
                    result = new SearchItemComboBoxTextView(Engine,
                        hostDescriptor?.GetComboBoxContent());
                    break;
                case SearchItemType.IsDeleted:
                    result = new SearchItemBoolView(Engine);
                    break;
                case SearchItemType.Keywords:
                    result = new SearchItemKeywordView(Engine);
                    break;
                case SearchItemType.OperatingSystem:
                    var osDescriptor = descriptor as SearchOSDescriptor;
                    result = new SearchItemComboBoxTextView(Engine,
                        osDescriptor?.GetComboBoxContent());
                    break;
                // Password strength takes its choices from a static list rather than from the
                // descriptor.
                case SearchItemType.PasswordStrength:
                    var passwordStrengthDescriptor =
                        SearchPasswordStrengthDescriptor.GetPasswordStrengthItems();
                    result = new SearchItemComboBoxTextView(Engine,
                        passwordStrengthDescriptor, true);
                    break;
                case SearchItemType.Role:
                    var roleDescriptor = descriptor as SearchServerRoleDescriptor;
                    result = new SearchItemComboBoxTextView(Engine,
                        roleDescriptor?.GetComboBoxContent(), true, true, SearchItemText.Number);
                    break;
                case SearchItemType.Status:
                    result = new SearchItemComboBoxTextView(Engine,
                        EnumHelper.GetEnumStringArray<ConnectionStatusBehavior>(), true);
                    break;
                case SearchItemType.Url:
                    var urlDescriptor = descriptor as SearchUrlDescriptor;
                    result = new SearchItemComboBoxTextView(Engine,
                        urlDescriptor?.GetComboBoxContent());
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(searchType), searchType, null);
            }

            // Saved data is loaded before the view is attached, so it is shown filled in.
            if (searchItemData != null && result != null)
            {
                result.LoadDataInControls(searchItemData);
            }

            InitializeFrame(index, result);
        }

        /// <summary>
        /// Entry point from OptionChangeManager; the sender is ignored and handling is delegated to
        /// OptionChanged.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            OptionChanged(optionName, option);
        }

        private void OnDoubleClick(IConnectionSource source)
        {
            var connection = source.CurrentConnection;

            // A connection is opened only if it is not already open for this engine, using the
            // navigation bar's default open mode.
            if (connection != null && !OpenedConnectionManager.IsOpened(Engine, connection))
            {
                ActionManager.OpenConnection(Engine, connection,
                    new OpenConnectionParameter(OptionManager.Options.NavBarDefaultOpenConnectionMode));
            }
        }

        /// <summary>
        /// Snapshots the controls, clears the global window reference only if it still points at
        /// this window, then disposes.
        /// </summary>
        private void OnClose(object sender, DeleteEventArgs args)
        {
            SaveOptions();

            if (UIManager.AdvancedSearchWindow == this)
            {
                UIManager.AdvancedSearchWindow = null;
            }

            Dispose();
        }

        /// <summary>
        /// The save prompt only appears after a search was picked with OK, and Save runs against
        /// the old search before it is replaced.
        /// </summary>
        private void OnLoad(object sender, EventArgs args)
        {
            using var advancedSearchManagerWindow = new AdvancedSearchManagerWindow();
            if (advancedSearchManagerWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            if (modified &&
                UIManager.ShowConfirmationMessage(
                    Daldevel.RemoteDesktopManager.Properties.MsgResources.DoYouWantToSaveYourChanges, false))
            {
                Save();
            }

            currentSearchItemParameters = advancedSearchManagerWindow.SelectedSearchItemParameters;
            LoadOptions();
            // Earlier results are cleared because they belong to the previous criteria.
            ClearResults();
        }

        private void OnSave(object sender, EventArgs args)
        {
            // Clears the asterisk after saving, because Save leaves the modified flag set.
            Save();
            ShowCurrentSearchName();
        }

        private void OnSaveAs(object sender, EventArgs args)
        {
            SaveAs();
        }

        private void OnExport(object sender, EventArgs args)
        {
            ConnectionExportType type = CurrentConnectionExportType;

            // Exports the full expanded result set of the last Search, including any added
            // children and parents, not the grid selection.
            ActionManager.ExportDataEntry(this.Engine, type, this.CurrentConnections);
        }

        private void OnSearch(object sender, EventArgs args)
        {
            Search();
        }

        private void OnSelectInNavigationPane(object sender, EventArgs args)
        {
            SelectConnections(this.ConnectionListView.CurrentSelection);
        }

        /// <summary>
        /// Offers to save pending edits, then drops the loaded search and returns every control to
        /// its defaults.
        /// </summary>
        private void OnReset(object sender, EventArgs args)
        {
            if (modified &&
                UIManager.ShowConfirmationMessage(
                    Daldevel.RemoteDesktopManager.Properties.MsgResources.DoYouWantToSaveYourChanges, false))
            {
                Save();
            }

            currentSearchItemParameters = null;
            // Hides the loaded-search label before the rows are reset.
            SetControlStates();
            ResetCombobox();
            ClearResults();
            // Cleared last so later Load or Reset actions do not prompt to save the discarded
            // search.
            modified = false;
        }

        private void OnSearchFieldChange(object sender, EventArgs args)
        {
            if (sender is not ComboBox cb)
            {
                return;
            }

            // The row index is the combo's position among the dictionary keys, or -1 when it is
            // not registered.
            var index = this.combos.Keys.ToList().IndexOf(cb);

            // No saved data is passed, so a changed row always starts with an empty editor.
            ShowSearchFields(cb.GetSelectedValue<SearchItemType>(), index);
            SaveSearchItemParametersModified();
        }

        private void OnRightClick(IConnectionSource source)
        {
            // The Source is set only when the menu manager is created, so later right-clicks reuse
            // the source from the first click.
            this.sessionMenuManager ??= new SessionMenuManager(SessionMenuMode.AdvancedSearch)
            {
                Source = source
            };

            this.sessionMenuManager.GetSessionMenu(this.Engine).Popup();
        }
    }
}
