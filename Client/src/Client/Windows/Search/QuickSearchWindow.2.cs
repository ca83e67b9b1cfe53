/*
 * Runs a quick-search window that lists open tabs, vaults and connections whose name or filter
 * matches the typed text, then selects, opens or brings forward the chosen one. The search-change
 * and menu-hide handlers call RefreshData, which blocks SetControlStates while FilterItems
 * rebuilds the list and then runs it once. Enter, row activation and Ctrl+R lead to Navigate or
 * NavigateRoot, which bring the main window or a tab forward and close the search when the action
 * succeeds. The menu check items mirror stored options: they are loaded on each show and saved
 * when the window is hidden instead of destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views;
using Client.Views.Controls;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Logs;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using Key = Gdk.Key;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using IFormConnectionContainer = Client.Interfaces.IFormConnectionContainer;

namespace Client.Windows.Search
{
    public class QuickSearchWindow : BaseWindow
    {
        /// <summary>
        /// The constructor uses PopupMenu and boxContainer directly, so the [UI] fields must
        /// already be bound when its body runs.
        /// </summary>
        [UI] private readonly Box boxContainer = null;

        [UI] private readonly Gtk.Image imImage = null;

        [UI] private readonly ListBox listQuickSearchItems = null;

        [UI] private readonly CheckMenuItem mnuLaunchOnEnter = null;

        [UI] private readonly CheckMenuItem mnuSearchEmbeddedTabs = null;

        [UI] private readonly CheckMenuItem mnuSearchInGlobalVault = null;

        [UI] private readonly CheckMenuItem mnuSearchInUserVault = null;

        [UI] private readonly CheckMenuItem mnuSearchVaultNames = null;

        [UI] private readonly CheckMenuItem mnuShowDetails = null;

        [UI] private readonly CheckMenuItem mnuUseSearchFilterAndOperators = null;

        [UI] private readonly Menu PopupMenu = null;
#pragma warning disable CS0414

        [UI] private readonly SearchEntry txtSearch = null;

        /// <summary>
        /// This panel is added to boxContainer in the constructor and is visible only while the
        /// selected row has a connection. Its after-button event closes the search window.
        /// </summary>
        private readonly QuickSearchDescriptionView quickSearchDescriptionView;

        /// <summary>
        /// While this is true, SetControlStates returns at once. RefreshData sets it during
        /// FilterItems, so calls made while the list is cleared and refilled (for example from
        /// OnRowSelected) are skipped, and then calls SetControlStates once afterwards.
        /// </summary>
        private bool disableSetControlStates;

        public QuickSearchWindow() : base()
        {
            PopupMenu.Translate();

            quickSearchDescriptionView = new QuickSearchDescriptionView();
            quickSearchDescriptionView.AfterButton += QuickSearchDescriptionView_OnAfterButton;
            boxContainer.Add(quickSearchDescriptionView);

            // Only QuickSearchItem rows are updated here; any other widget added to the list is
            // ignored.
            listQuickSearchItems.Added += (_, args) =>
            {
                // When the list control refreshes, need to update QuickSearchItem labels (in bold) and visibility
                if (args.Widget is QuickSearchItem item) item.SetControlStates();
            };
        }

        /// <summary>
        /// These shared images are built once for the class and set as the alternate state image on
        /// rows from the private vault or the global vault.
        /// </summary>
        private static readonly Daldevel.Drawing.Image privateVaultImageSmall =
            ImageResources.GetSvgSmallImage(SvgNames.PrivateVaultRepository, ImagePaletteType.DarkOrange);

        private static readonly Daldevel.Drawing.Image systemVaultImageSmall =
            ImageResources.GetSvgSmallImage(SvgNames.SystemVaultRepository, ImagePaletteType.DarkOrange);

        /// <summary>
        /// This is null when no row is selected or when the row is not a QuickSearchItem. The three
        /// properties below are null in the same cases, and whichever one the row sets decides
        /// which branch of Navigate or ClearContainer acts.
        /// </summary>
        public QuickSearchItem CurrentQuickSearchItem => listQuickSearchItems.SelectedRow as QuickSearchItem;

        private Connection CurrentConnection => CurrentQuickSearchItem?.Connection;

        private IFormConnectionContainer CurrentContainer => CurrentQuickSearchItem?.Container;

        private RepositoryEntity CurrentRepository => CurrentQuickSearchItem?.Repository;

        /// <summary>
        /// Sorts the given list in place with ConnectionManager.SortConnection, then appends one
        /// row per connection to result, so each vault's rows form their own sorted block after the
        /// rows added earlier. A row uses the connection's own image when it has one, and otherwise
        /// its SVG name and palette. Because the system flag is checked after the private one, the
        /// system image would win if both were true. Connections that are favorites for quick
        /// connect get the Favorites state image, with a palette chosen by the dark or light theme.
        /// </summary>
        private static void CreateQuickSearchItemFromConnection(List<Connection> list, ref List<QuickSearchItem> result,
            bool isPrivateVault, bool isSystemVault)
        {
            using (DebugStopwatchManager.Create("Items"))
            {
                list.Sort(ConnectionManager.SortConnection);

                foreach (var c in list)
                {
                    var item = new QuickSearchItem(c.Name, c.GetGroupNameFormatted())
                    {
                        ItemType = c.ConnectionTypeName,
                        Connection = c
                    };

                    if (c.HasLinkedImage || c.HasImage)
                    {
                        item.Image = c.GetLargeImage();
                    }
                    else
                    {
                        item.SvgName = c.GetSvgName();
                        item.ImagePaletteType = c.GetImagePaletteType();
                    }

                    if (isPrivateVault) item.AlternateStateImage = privateVaultImageSmall;

                    if (isSystemVault) item.AlternateStateImage = systemVaultImageSmall;

                    if (FavoriteManager.IsFavorite(c, FavoriteView.QuickConnect))
                        item.StateImage = ImageResources.GetSvgSmallImage(SvgNames.Favorites,
                            UIManager.Theme == Theme.Dark
                                ? ImagePaletteType.GoldYellow
                                : ImagePaletteType.DarkGoldYellow);

                    result.Add(item);
                }
            }
        }

        /// <summary>
        /// Acts only on tab or vault rows. A vault row closes the search only when ChangeRepository
        /// returns true. A tab row brings its top-level window forward and always closes. With
        /// neither set, nothing happens.
        /// </summary>
        private void ClearContainer()
        {
            // Logic if user select a Vault Item
            if (CurrentRepository != null)
            {
                // Bring FrmMain to front
                (UIManager.FrmMain as Gtk.Window)?.Present();

                if (RepositoryManager.ChangeRepository(CurrentRepository.ID)) Close();
            }

            if (CurrentContainer != null)
            {
                // Bring ContainerTab to front (point to the current tab)
                ((CurrentContainer.EmbeddedView as Widget)?.Toplevel as Gtk.Window)?.Present();

                // Focus is moved only when the tab content does not already report focus; the tab
                // window itself is always presented.
                if (!CurrentContainer.EmbeddedView.IsContentFocused())
                    CurrentContainer.EmbeddedView.FocusContent();

                Close();
            }
        }

        /// <summary>
        /// Filter operators apply only to tabs that have a connection, but a title match adds the
        /// tab regardless. The row reads tabPage.Connection for its image only when the tab has
        /// a connection.
        /// </summary>
        private void FilterEmbeddedTabs(string text, string caseInsensitiveFilter,
            ref List<QuickSearchItem> result)
        {
            // Search in open tabs (embedded sessions and hosted apps)
            foreach (var tabPage in EmbeddedViewManager.TabPages)
                if (mnuUseSearchFilterAndOperators.Active && tabPage.Connection != null &&
                    FilterManager.Include(tabPage.Connection, false, caseInsensitiveFilter) ||
                    tabPage.Title.Contains(text, StringComparison.OrdinalIgnoreCase))
                    result.Add(new QuickSearchItem(tabPage.Title)
                    {
                        SvgName = tabPage.Connection?.GetSvgName(),
                        ImagePaletteType = tabPage.Connection?.GetImagePaletteType() ?? default,
                        ItemType = EmbeddedViewManager.IsUndocked(tabPage.EmbeddedView)
                            ? BusinessResources.ConnectionDisplayMode_Undocked
                            : BusinessResources.ConnectionDisplayMode_Embedded,
                        Container = tabPage
                    });
        }

        /// <summary>
        /// Global connections are searched only when the data source supports editing them;
        /// otherwise an empty list is passed on and no rows are added. A connection matches through
        /// filter operators when that option is on, or through a case-insensitive name substring in
        /// every case. For example, the text "web" matches a connection named "Web01" even with
        /// operators off.
        /// </summary>
        private void FilterGlobalVaultConnections(string text, string caseInsensitiveFilter,
            ref List<QuickSearchItem> result)
        {
            var globalResult = new List<Connection>();

            if (GlobalConnectionManager.IsEditSupported(ConnectionManager.DataSource))
                foreach (var c in VariableManager.ResolveAllConnections(EngineCurrencyManager.GlobalEngine
                             .Connections))
                    if (mnuUseSearchFilterAndOperators.Active &&
                        FilterManager.Include(c, false, caseInsensitiveFilter) ||
                        c.Name.Contains(text, StringComparison.OrdinalIgnoreCase)) globalResult.Add(c);

            CreateQuickSearchItemFromConnection(globalResult, ref result, false, true);
        }

        private void FilterItems(string text)
        {
            using (DebugStopwatchManager.Create("Quick search"))
            {
                listQuickSearchItems.ClearWidgets();

                // For example, null, empty or "ab" return with the list already cleared, while
                // "abc" goes on to search.
                if (string.IsNullOrEmpty(text) || text.Length < 3) return; // Nothing to show

                var result = new List<QuickSearchItem>();
                // The filter is computed once from the text and shared by the connection and tab
                // searches, where only the operator branch uses it.
                var caseInsensitiveFilter = FilterManager.ToCaseInsensitiveFilter(text);

                if (mnuSearchEmbeddedTabs.Active) FilterEmbeddedTabs(text, caseInsensitiveFilter, ref result);

                if (mnuSearchVaultNames.Active) FilterVaultNames(text, ref result);

                // Always search in Local Vault
                FilterVaultConnections(text, caseInsensitiveFilter, ref result);

                if (mnuSearchInUserVault.Active)
                    FilterPrivateVaultConnections(text, caseInsensitiveFilter, ref result);

                if (mnuSearchInGlobalVault.Active)
                    FilterGlobalVaultConnections(text, caseInsensitiveFilter, ref result);

                // Rows reach the list only after every source is collected, in the order the
                // sources were searched.
                foreach (var i in result) listQuickSearchItems.Add(i);
            }
        }

        /// <summary>
        /// This uses the same match rule as the local vault, applied to the private vault's
        /// connections, and its rows get the private vault image.
        /// </summary>
        private void FilterPrivateVaultConnections(string text, string caseInsensitiveFilter,
            ref List<QuickSearchItem> result)
        {
            var privateVaultResult = new List<Connection>();

            foreach (var c in VariableManager.ResolveAllConnections(PrivateConnectionManager.Connections))
                if (mnuUseSearchFilterAndOperators.Active && FilterManager.Include(c, false, caseInsensitiveFilter) ||
                    c.Name.Contains(text, StringComparison.OrdinalIgnoreCase)) privateVaultResult.Add(c);

            CreateQuickSearchItemFromConnection(privateVaultResult, ref result, true, false);
        }

        /// <summary>
        /// This source is searched on every search of three or more characters, whatever the menu
        /// options say. It passes neither vault flag, so its rows get no alternate state image.
        /// </summary>
        private void FilterVaultConnections(string text, string caseInsensitiveFilter,
            ref List<QuickSearchItem> result)
        {
            var result2 = new List<Connection>();

            foreach (var c in VariableManager.ConnectionsVariableResolved())
            {
                if (mnuUseSearchFilterAndOperators.Active &&
                    FilterManager.Include(c, false, caseInsensitiveFilter) ||
                    c.Name.Contains(text, StringComparison.OrdinalIgnoreCase)) result2.Add(c);
            }

            CreateQuickSearchItemFromConnection(result2, ref result, false, false);
        }

        /// <summary>
        /// Matches vault names by substring only, since filter operators do not apply here. The
        /// private and system vault rows are added only when the data source supports them and
        /// their translated label contains the text. After them, every repository whose name
        /// contains the text is added. All these rows set Repository, so choosing one is handled by
        /// ClearContainer.
        /// </summary>
        private void FilterVaultNames(string text, ref List<QuickSearchItem> result)
        {
            if (PrivateConnectionManager.IsSupported(ConnectionManager.DataSource) &&
                UIResources.lblPrivateVault.Contains(text, StringComparison.OrdinalIgnoreCase))
                result.Add(new QuickSearchItem(UIResources.lblPrivateVault)
                {
                    SvgName = SvgNames.PrivateVaultRepository,
                    ImagePaletteType = ImagePaletteType.Orange,
                    Description = UIResources.lblPrivateVault,
                    Repository = RepositoryManager.GetPrivateVaultRepository()
                });

            if (GlobalConnectionManager.IsEditSupported(ConnectionManager.DataSource) &&
                UIResources.gbSystemVault.Contains(text, StringComparison.OrdinalIgnoreCase))
                result.Add(new QuickSearchItem(UIResources.gbSystemVault)
                {
                    SvgName = SvgNames.VaultGlobal,
                    ImagePaletteType = ImagePaletteType.Orange,
                    Description = UIResources.gbSystemVault,
                    Repository = EngineCurrencyManager.GlobalEngine.Repository
                });

            foreach (var c in RepositoryManager.Repositories.Where(r =>
                         r.Name.Contains(text, StringComparison.OrdinalIgnoreCase)))
                result.Add(new QuickSearchItem(c.Name)
                {
                    Image = c.LargeImage,
                    Description = UIResources.lblVault,
                    Repository = c
                });
        }

        /// <summary>
        /// Copies the seven stored quick-search options into the menu check items. It is called
        /// from OnShow before SetControlStates.
        /// </summary>
        private void LoadOptions()
        {
            mnuUseSearchFilterAndOperators.Active = OptionManager.Options.QuickSearchUseSearchOperators;
            mnuLaunchOnEnter.Active = OptionManager.Options.QuickSearchLaunchOnEnter;
            mnuShowDetails.Active = OptionManager.Options.QuickSearchShowDetails;
            mnuSearchEmbeddedTabs.Active = OptionManager.Options.QuickSearchSearchEmbeddedTabs;
            mnuSearchVaultNames.Active = OptionManager.Options.QuickSearchSearchVaultNames;
            mnuSearchInGlobalVault.Active = OptionManager.Options.QuickSearchSearchInGlobalVault;
            mnuSearchInUserVault.Active = OptionManager.Options.QuickSearchSearchInUserVault;
        }

        /// <summary>
        /// Writes the same seven values back to the options. It is called from OnDeleteEvent before
        /// the window is hidden.
        /// </summary>
        private void SaveOptions()
        {
            OptionManager.Options.QuickSearchUseSearchOperators = mnuUseSearchFilterAndOperators.Active;
            OptionManager.Options.QuickSearchLaunchOnEnter = mnuLaunchOnEnter.Active;
            OptionManager.Options.QuickSearchShowDetails = mnuShowDetails.Active;
            OptionManager.Options.QuickSearchSearchEmbeddedTabs = mnuSearchEmbeddedTabs.Active;
            OptionManager.Options.QuickSearchSearchVaultNames = mnuSearchVaultNames.Active;
            OptionManager.Options.QuickSearchSearchInGlobalVault = mnuSearchInGlobalVault.Active;
            OptionManager.Options.QuickSearchSearchInUserVault = mnuSearchInUserVault.Active;
        }

        /// <summary>
        /// The description panel shows only while a connection row is selected. The scrolled list
        /// shows when at least one QuickSearchItem is present, and the placeholder image shows when
        /// none is. For example, a search with zero matches hides the list and shows imImage.
        /// QueueResize then asks for the window size to be recomputed for the new content.
        /// </summary>
        private void SetControlStates()
        {
            if (disableSetControlStates) return;

            var itemCount = listQuickSearchItems.Children.Count(c => c is QuickSearchItem);

            quickSearchDescriptionView.Visible = CurrentConnection != null;

            // Handle visibility of description view and quick search results list
            listQuickSearchItems.GetParentOfType<ScrolledWindow>().Visible = itemCount > 0;
            imImage.Visible = itemCount == 0;

            QueueResize();
        }

        /// <summary>
        /// ChangeViewModeIfNeeded runs first, so the main window shows the vault the connection
        /// belongs to. Without launch, the connection is selected and the search closes only if
        /// selection succeeds; with launch, it is opened and the search always closes.
        /// ClearContainer is then called in every case and acts only on tab or vault rows, so one
        /// path serves all row kinds.
        /// </summary>
        private void Navigate(bool launch = false)
        {
            // Logic if user select a Connection Item
            if (CurrentConnection != null)
            {
                // Bring FrmMain to front
                (UIManager.FrmMain as Gtk.Window)?.Present();

                ChangeViewModeIfNeeded();

                if (!launch)
                {
                    if (ActionManager.SelectConnection(CurrentConnection.IDString)) Close();
                }
                else
                {
                    ActionManager.OpenConnection(CurrentConnection);
                    Close();
                }
            }

            // Logic if user select a Embedded Tab Item
            ClearContainer();
        }

        /// <summary>
        /// The view mode follows the connection's vault: private first, then global, otherwise
        /// default, and it is assigned only when it differs from the current mode. For example, a
        /// global connection chosen while in Default switches the mode to LocalVaultSystem.
        /// CurrentConnection must not be null here, since it is read without a check.
        /// </summary>
        private void ChangeViewModeIfNeeded()
        {
            if (CurrentConnection.IsPrivate && UIManager.ViewMode != ViewMode.LocalVaultPrivate)
                UIManager.ViewMode = ViewMode.LocalVaultPrivate;
            else if (CurrentConnection.IsGlobal && UIManager.ViewMode != ViewMode.LocalVaultSystem)
                UIManager.ViewMode = ViewMode.LocalVaultSystem;
            else if (!CurrentConnection.IsPrivate && !CurrentConnection.IsGlobal &&
                     UIManager.ViewMode != ViewMode.Default)
                UIManager.ViewMode = ViewMode.Default;
        }

        private void NavigateRoot()
        {
            // Ctrl+R: goes to the root connection if one exists; ClearContainer afterwards still
            // handles a selected tab or vault row.
            if (RootConnectionManager.HasRootConnection &&
                ActionManager.SelectConnection(RootConnectionManager.RootConnection.IDString)) Close();

            ClearContainer();
        }
#pragma warning restore CS0414

        #region Event handlers

        private void QuickSearchDescriptionView_OnAfterButton(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The finally block restores the flag and refreshes visibility even if FilterItems throws.
        /// </summary>
        private void RefreshData()
        {
            // We use a disable/enable technique to avoid multiple refreshes in the SetControlStates
            disableSetControlStates = true;
            try
            {
                FilterItems(txtSearch.Text);
            }
            finally
            {
                disableSetControlStates = false;

                SetControlStates();
            }
        }

        /// <summary>
        /// Closing hides the window instead of destroying it. The list and search text are cleared
        /// so the next show starts empty, and options are saved before Hide.
        /// </summary>
        private void OnDeleteEvent(object sender, DeleteEventArgs args)
        {
            listQuickSearchItems.ClearWidgets();
            txtSearch.Text = string.Empty;
            args.Event.SendEvent = false;
            args.RetVal = true; // Don't destroy the dialog
            SaveOptions();
            Hide();
        }

        /// <summary>
        /// The check accepts both letter cases, since the reported key differs when Shift or Caps
        /// Lock is on. Up and Down are forwarded to the list so that arrow keys move its selection.
        /// RetVal is not set, so other keys keep their normal handling.
        /// </summary>
        private void OnKeyPress(object sender, KeyPressEventArgs args)
        {
            // Control together with R, as the tooltip text tells.
            if ((args.Event.State & ModifierType.ControlMask) != 0 && (args.Event.Key == Key.R || args.Event.Key == Key.r))
            {
                NavigateRoot();
                return;
            }

            // Key up or down
            if (args.Event.Key == Key.Up || args.Event.Key == Key.Down)
                listQuickSearchItems.ProcessEvent(args.Event);
        }

        /// <summary>
        /// Release events for the arrows are forwarded as well, so the list gets both halves of
        /// each key stroke.
        /// </summary>
        private void OnKeyRelease(object sender, KeyReleaseEventArgs args)
        {
            // Key up or down
            if (args.Event.Key == Key.Up || args.Event.Key == Key.Down)
                listQuickSearchItems.ProcessEvent(args.Event);
        }

        private void OnMenuHide(object sender, EventArgs args)
        {
            RefreshData();
        }

        /// <summary>
        /// Each time the menu opens, the user vault and global vault options are shown only if
        /// those vaults are supported.
        /// </summary>
        private void OnMenuPoppedUp(object sender, PoppedUpArgs args)
        {
            mnuSearchInUserVault.Visible = PrivateConnectionManager.IsSupported();
            mnuSearchInGlobalVault.Visible = GlobalConnectionManager.IsSupported;
        }

        private void OnQueryHelpTooltip(object sender, QueryTooltipArgs args)
        {
            args.Tooltip.Icon = ImageResources.RibbonInformationLarge;
            args.Tooltip.Text =
                $"{UIResources.lblDefaultSettings}:\n{UIResources.lblPressEnterToNavigate}\n{UIResources.lblPressCtrlEnterToOpen}\n{UIResources.lblPressCtrlRToNavigateRoot}";

            // Returning true from the query makes the tooltip show with the icon and text set
            // above.
            args.RetVal = true;
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            RefreshData();
        }

        private void OnSearchActivate(object sender, EventArgs args)
        {
            // Enter navigates only when a row is selected, and the launch-on-enter option decides
            // between selecting and opening.
            if (CurrentQuickSearchItem != null) Navigate(mnuLaunchOnEnter.Active);
        }

        private void OnRowActivated(object sender, ListRowActivatedArgs args)
        {
            Navigate(true); // Always launch on row activated
        }

        private void OnRowSelected(object sender, RowSelectedArgs args)
        {
            // Rows that are not QuickSearchItem are ignored. For tab and vault rows,
            // item.Connection is null when the description panel is loaded.
            if (!(args.Row is QuickSearchItem item)) return;

            quickSearchDescriptionView.LoadConnectionInControls(item.Connection);
            SetControlStates();
        }

        private void OnShow(object sender, EventArgs args)
        {
            // Each show reloads the options, recomputes visibility for the list (empty after a
            // close), clears TransientFor and focuses the search entry.
            LoadOptions();
            SetControlStates();
            TransientFor = null;
            txtSearch.GrabFocus();
        }

        #endregion
    }
}
