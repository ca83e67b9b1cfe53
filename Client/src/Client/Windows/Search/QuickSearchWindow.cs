/*
 * Runs a search-as-you-type window that collects matching open embedded tabs, vault names and
 * connections from the current vault, and optionally the private and global vaults, into a list of
 * QuickSearchItem rows. Selecting or activating a row navigates to, opens or brings forward the
 * matching target. Text of fewer than three characters leaves the list empty. The popup menu's
 * check items are loaded from OptionManager when the window is shown and saved back when it is
 * closed. Closing hides the window instead of destroying it, so the same instance is reused.
 * RefreshData turns off SetControlStates while rows are rebuilt, then calls it once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using StockSvgIcon = Daldevel.RemoteDesktopManager.Managers.ImageResources;

namespace Client.Windows.Search
{
    public class QuickSearchWindow : BaseWindow
    {
        [UI] private readonly Box boxContainer;
        [UI] private readonly Image imImage;
        [UI] private readonly ListBox listQuickSearchItems;
        [UI] private readonly CheckMenuItem mnuLaunchOnEnter;
        [UI] private readonly CheckMenuItem mnuSearchEmbeddedTabs;
        [UI] private readonly CheckMenuItem mnuSearchInGlobalVault;
        [UI] private readonly CheckMenuItem mnuSearchInUserVault;
        [UI] private readonly CheckMenuItem mnuSearchVaultNames;
        [UI] private readonly CheckMenuItem mnuShowDetails;
        [UI] private readonly CheckMenuItem mnuUseSearchFilterAndOperators;
        [UI] private readonly Menu PopupMenu;
        [UI] private readonly SearchEntry txtSearch;

        /// <summary>
        /// Shows details of the selected connection; the window closes when its AfterButton event
        /// fires.
        /// </summary>
        private readonly QuickSearchDescriptionView quickSearchDescriptionView;

        /// <summary>
        /// Loaded once for all windows and attached to items as a small marker showing which vault
        /// they come from.
        /// </summary>
        private static readonly Daldevel.Drawing.Image privateVaultImageSmall = StockSvgIcon.GetSvgSmallImage(SvgNames.PrivateVaultRepository, ImagePaletteType.WindowsReversed);
        private static readonly Daldevel.Drawing.Image systemVaultImageSmall = StockSvgIcon.GetSvgSmallImage(SvgNames.SystemVaultRepository, ImagePaletteType.WindowsReversed);

        /// <summary>
        /// While true, SetControlStates returns at once; RefreshData sets it for the duration of a
        /// rebuild.
        /// </summary>
        private bool disableSetControlStates;

        public QuickSearchWindow(ConnectionEngine engine) : base(engine)
        {
            this.PopupMenu.Translate();

            this.quickSearchDescriptionView = new QuickSearchDescriptionView(this.Engine);
            this.quickSearchDescriptionView.AfterButton += this.QuickSearchDescriptionView_OnAfterButton;

            this.boxContainer.Add(this.quickSearchDescriptionView);

            // Each row added to the list updates its own control states; this is the row's method,
            // not the window's.
            this.listQuickSearchItems.Added += delegate(object sender, AddedArgs args)
            {
                (args.Widget as QuickSearchItem)?.SetControlStates();
            };
        }

        /// <summary>
        /// Null when nothing is selected or the selected row is not a QuickSearchItem, so the three
        /// properties below return null too.
        /// </summary>
        public QuickSearchItem CurrentQuickSearchItem => this.listQuickSearchItems.SelectedRow as QuickSearchItem;

        private Connection CurrentConnection => this.CurrentQuickSearchItem?.Connection;

        private IFormConnectionContainer CurrentContainer => this.CurrentQuickSearchItem?.Container;

        private RepositoryEntity CurrentRepository => this.CurrentQuickSearchItem?.Repository;

        /// <summary>
        /// Sorts the caller's list in place with the engine's connection order, then appends one
        /// item per connection to result. Custom or linked images take priority over the SVG icon.
        /// Favorites in the quick connect view get a gold star, lighter in the dark theme.
        /// </summary>
        private static void CreateQuickSearchItemFromConnection(ConnectionEngine engine, List<Connection> list, ref List<QuickSearchItem> result, bool isPrivateVault, bool isSystemVault)
        {
            using (DebugStopwatchManager.Create("Items"))
            {
                list.Sort((c1, c2) => ConnectionManager.SortConnection(engine, c1, c2));

                foreach (var connection in list)
                {
                    var item = new QuickSearchItem(connection.Name, connection.GetGroupNameFormatted(engine))
                    {
                        ItemType = connection.ConnectionTypeName(engine),
                        Connection = connection
                    };

                    if (connection.HasLinkedImage || connection.HasImage)
                    {
                        item.Image = connection.GetLargeImage(engine);
                    }
                    else
                    {
                        item.SvgName = connection.GetSvgName(engine);
                        item.ImagePaletteType = connection.GetImagePaletteType();
                    }

                    if (isPrivateVault)
                    {
                        item.AlternateStateImage = QuickSearchWindow.privateVaultImageSmall;
                    }

                    // If both flags were true, the system vault marker would win because it is set
                    // last; the callers shown pass at most one true.
                    if (isSystemVault)
                    {
                        item.AlternateStateImage = QuickSearchWindow.systemVaultImageSmall;
                    }

                    if (FavoriteManager.IsFavorite(engine, connection, FavoriteView.QuickConnect))
                    {
                        item.StateImage = StockSvgIcon.GetSvgSmallImage(SvgNames.Favorites, UIManager.Theme == Theme.Dark ? ImagePaletteType.GoldLighter : ImagePaletteType.GoldDarker);
                    }

                    result.Add(item);
                }
            }
        }

        /// <summary>
        /// Handles rows that are not connections. A vault row brings the main window forward and
        /// switches to that repository, closing only when the switch succeeds. A tab row brings the
        /// tab's top-level window forward, focuses its content and closes.
        /// </summary>
        private void ClearContainer()
        {
            if (this.CurrentRepository != null)
            {
                if (UIManager.FrmMain is Window wind)
                {
                    wind.Present();
                }

                if (RepositoryManager.ChangeRepository(this.Engine, this.CurrentRepository.ID))
                    Close();
            }

            if (this.CurrentContainer != null)
            {
                // Matches only when the embedded view is a Widget whose top-level is a Window.
                if (this.CurrentContainer.EmbeddedView is Widget { Toplevel: Window { } w })
                {
                    w.Present();
                }

                if (!this.CurrentContainer.EmbeddedView.IsContentFocused())
                {
                    this.CurrentContainer.EmbeddedView.FocusContent();
                }

                Close();
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a tab whose title contains the text always
        /// matches, while the operator filter is tried only when that option is on and the tab has
        /// a connection. Tab rows carry their container so that ClearContainer can focus them.
        /// </summary>
        private void FilterEmbeddedTabs(string text, string caseInsensitiveFilter, ref List<QuickSearchItem> result)
        {
            foreach (var childDisplayManagers in EmbeddedViewManager.Children)
            {
                if (this.mnuUseSearchFilterAndOperators.Active && childDisplayManagers.Connection != null && FilterManager.Include(this.Engine, childDisplayManagers.Connection, false, caseInsensitiveFilter) || childDisplayManagers.Title.Contains(text, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(new(childDisplayManagers.Title, null)
                    {
                        SvgName = childDisplayManagers.Connection?.GetSvgName(this.Engine),
                        ImagePaletteType = childDisplayManagers.Connection?.GetImagePaletteType() ?? default,
                        ItemType = EmbeddedViewManager.IsUndocked(childDisplayManagers.EmbeddedView) ? BusinessResources.ConnectionDisplayMode_Undocked : BusinessResources.ConnectionDisplayMode_Embedded,
                        Container = childDisplayManagers
                    });
                }
            }
        }

        /// <summary>
        /// Checks the menu option again and also requires the global vault to be visible for this
        /// engine. Matches are built from the global engine and marked with the system vault image.
        /// </summary>
        private void FilterGlobalVaultConnections(string text, string caseInsensitiveFilter, ref List<QuickSearchItem> result)
        {
            if (!this.mnuSearchInGlobalVault.Active)
            {
                return;
            }
            
            if (!GlobalConnectionManager.IsVisible(this.Engine))
            {
                return;
            }

            var list = new List<Connection>();
            var sourceEngine = this.Engine.GlobalEngine;
            var connections = VariableManager.ResolveAllConnections(sourceEngine, sourceEngine.Connections);
            foreach (var connection in connections)
            {
                if (this.mnuUseSearchFilterAndOperators.Active && FilterManager.Include(sourceEngine, connection, false, caseInsensitiveFilter) || connection.Name.Contains(text, StringComparison.OrdinalIgnoreCase))
                {
                    list.Add(connection);
                }
            }

            CreateQuickSearchItemFromConnection(sourceEngine, list, ref result, false, true);
        }

        /// <summary>
        /// The list is cleared first, so short text leaves it empty. For example, "ab" shows
        /// nothing and "abc" runs the search. Rows appear in source order: tabs, vault names,
        /// current vault, private vault, global vault. Each connection source is sorted only within
        /// itself.
        /// </summary>
        private void FilterItems(string text)
        {
            using (DebugStopwatchManager.Create("Quick search"))
            {
                listQuickSearchItems.ClearWidgets();

                if (string.IsNullOrEmpty(text) || text.Length < 3)
                {
                    return;
                }

                var result = new List<QuickSearchItem>();
                var caseInsensitiveFilter = FilterManager.ToCaseInsensitiveFilter(text);

                if (mnuSearchEmbeddedTabs.Active)
                {
                    this.FilterEmbeddedTabs(text, caseInsensitiveFilter, ref result);
                }

                if (mnuSearchVaultNames.Active)
                {
                    this.FilterVaultNames(text, ref result);
                }

                // The current vault's connections are searched no matter which options are set.
                this.FilterVaultConnections(text, caseInsensitiveFilter, ref result);

                if (mnuSearchInUserVault.Active)
                {
                    this.FilterPrivateVaultConnections(text, caseInsensitiveFilter, ref result);
                }
                
                if (mnuSearchInGlobalVault.Active)
                {
                    FilterGlobalVaultConnections(text, caseInsensitiveFilter, ref result);
                }

                foreach (var item in result)
                {
                    this.listQuickSearchItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Has no guard of its own; FilterItems calls it only when mnuSearchInUserVault is active.
        /// Connections are read from this.Engine.GlobalEngine, and matches get the private vault
        /// marker.
        /// </summary>
        private void FilterPrivateVaultConnections(string text, string caseInsensitiveFilter, ref List<QuickSearchItem> result)
        {
            var list = new List<Connection>();
            var sourceEngine = this.Engine.GlobalEngine;
            var connections = VariableManager.ResolveAllConnections(sourceEngine, sourceEngine.Connections);
            foreach (var connection in connections)
            {
                if (this.mnuUseSearchFilterAndOperators.Active && FilterManager.Include(sourceEngine, connection, false, caseInsensitiveFilter) || connection.Name.Contains(text, StringComparison.OrdinalIgnoreCase))
                {
                    list.Add(connection);
                }
            }

            CreateQuickSearchItemFromConnection(sourceEngine, list, ref result, true, false);
        }

        /// <summary>
        /// Searches the current engine's connections with their variables resolved, using the same
        /// name or operator-filter test as the other sources.
        /// </summary>
        private void FilterVaultConnections(string text, string caseInsensitiveFilter, ref List<QuickSearchItem> result)
        {
            var list = new List<Connection>();
            var connections = VariableManager.ConnectionsVariableResolved(this.Engine);
            foreach (var connection in connections)
            {
                if (this.mnuUseSearchFilterAndOperators.Active && FilterManager.Include(this.Engine, connection, false, caseInsensitiveFilter) || connection.Name.Contains(text, StringComparison.OrdinalIgnoreCase))
                {
                    list.Add(connection);
                }
            }

            CreateQuickSearchItemFromConnection(this.Engine, list, ref result, false, false);
        }

        /// <summary>
        /// Compares the text with the localized private and system vault labels and with every
        /// repository name, ignoring case. The private entry needs private vault support and the
        /// system entry needs a visible global vault. These rows carry a Repository and no
        /// Connection, so navigating them goes through ClearContainer.
        /// </summary>
        private void FilterVaultNames(string text, ref List<QuickSearchItem> result)
        {
            var _ = this.Engine.DataSource;

            if (PrivateConnectionManager.IsSupported(this.Engine) && UIResources.lblPrivateVault.Contains(text, StringComparison.OrdinalIgnoreCase))
            {
                result.Add(new(UIResources.lblPrivateVault, null)
                {
                    SvgName = SvgNames.PrivateVaultRepository,
                    ImagePaletteType = ImagePaletteType.GreyMedium,
                    Description = UIResources.lblPrivateVault,
                    Repository = RepositoryManager.GetPrivateVaultRepository(this.Engine)
                });
            }

            if (GlobalConnectionManager.IsVisible(Engine) && UIResources.lblSystemVault.Contains(text, StringComparison.OrdinalIgnoreCase))
            {
                result.Add(new(UIResources.lblSystemVault, null)
                {
                    SvgName = SvgNames.VaultGlobal,
                    ImagePaletteType = ImagePaletteType.GreyMedium,
                    Description = UIResources.lblSystemVault,
                    Repository = Engine.GlobalEngine.Repository
                });
            }

            foreach (var repository in RepositoryManager.Repositories.Where(r => r.Name.Contains(text, StringComparison.OrdinalIgnoreCase)))
            {
                result.Add(new(repository.Name, null)
                {
                    Image = repository.LargeImage,
                    Description = UIResources.lblVault,
                    Repository = repository
                });
            }
        }

        /// <summary>
        /// Mirrors SaveOptions; any new option has to be added to both methods.
        /// </summary>
        private void LoadOptions()
        {
            this.mnuUseSearchFilterAndOperators.Active = OptionManager.Options.QuickSearchUseSearchOperators;
            this.mnuLaunchOnEnter.Active = OptionManager.Options.QuickSearchLaunchOnEnter;
            this.mnuShowDetails.Active = OptionManager.Options.QuickSearchShowDetails;
            this.mnuSearchEmbeddedTabs.Active = OptionManager.Options.QuickSearchSearchEmbeddedTabs;
            this.mnuSearchVaultNames.Active = OptionManager.Options.QuickSearchSearchVaultNames;
            this.mnuSearchInGlobalVault.Active = OptionManager.Options.QuickSearchSearchInGlobalVault;
            this.mnuSearchInUserVault.Active = OptionManager.Options.QuickSearchSearchInUserVault;
        }

        private void SaveOptions()
        {
            OptionManager.Options.QuickSearchUseSearchOperators = this.mnuUseSearchFilterAndOperators.Active;
            OptionManager.Options.QuickSearchLaunchOnEnter = this.mnuLaunchOnEnter.Active;
            OptionManager.Options.QuickSearchShowDetails = this.mnuShowDetails.Active;
            OptionManager.Options.QuickSearchSearchEmbeddedTabs = this.mnuSearchEmbeddedTabs.Active;
            OptionManager.Options.QuickSearchSearchVaultNames = this.mnuSearchVaultNames.Active;
            OptionManager.Options.QuickSearchSearchInGlobalVault = this.mnuSearchInGlobalVault.Active;
            OptionManager.Options.QuickSearchSearchInUserVault = this.mnuSearchInUserVault.Active;
        }

        /// <summary>
        /// With no rows the scrolled list is hidden and the placeholder image is shown instead. The
        /// description view appears only when the selected row is a connection. QueueResize lets
        /// the window shrink or grow to fit.
        /// </summary>
        private void SetControlStates()
        {
            if (this.disableSetControlStates)
            {
                return;
            }

            var childrenCount = this.listQuickSearchItems.Children.Count(c => c is QuickSearchItem);

            this.quickSearchDescriptionView.Visible = this.CurrentConnection != null;

            this.listQuickSearchItems.GetParentOfType<ScrolledWindow>().Visible = childrenCount > 0;
            this.imImage.Visible = childrenCount == 0;

            this.QueueResize();
        }

        /// <summary>
        /// For a connection row, brings the main window forward and switches the view mode to the
        /// connection's vault. It then either selects the connection, closing only when selection
        /// succeeds, or opens it and always closes. ClearContainer runs afterwards in every case to
        /// handle vault and tab rows.
        /// </summary>
        private void Navigate(bool launch = false)
        {
            if (this.CurrentConnection != null)
            {
                if (UIManager.FrmMain is Window wind)
                {
                    wind.Present();
                }

                // Private is checked first, then global, then neither; each branch changes the
                // mode only when it differs from the current one.
                if (this.CurrentConnection.IsPrivate && UIManager.ViewMode != ViewMode.PrivateVault)
                {
                    UIManager.ViewMode = ViewMode.PrivateVault;
                }
                else if (this.CurrentConnection.IsGlobal && UIManager.ViewMode != ViewMode.Global)
                {
                    UIManager.ViewMode = ViewMode.Global;
                }
                else if (!this.CurrentConnection.IsPrivate && !this.CurrentConnection.IsGlobal && UIManager.ViewMode != ViewMode.Normal)
                {
                    UIManager.ViewMode = ViewMode.Normal;
                }

                if (!launch)
                {
                    if (ActionManager.SelectConnection(this.Engine, this.CurrentConnection.IDString))
                        this.Close();
                }
                else
                {
                    ActionManager.OpenConnection(this.Engine, this.CurrentConnection, new OpenConnectionParameter(OpenConnectionMode.Default));

                    Close();
                }
            }

            this.ClearContainer();
        }

        /// <summary>
        /// Selects the engine's root connection, if there is one, and closes on success; then
        /// ClearContainer still acts on any selected vault or tab row.
        /// </summary>
        private void NavigateRoot()
        {
            if (this.Engine.HasRootConnection && ActionManager.SelectConnection(this.Engine, this.Engine.RootConnection.IDString))
                Close();

            this.ClearContainer();
        }

        private void QuickSearchDescriptionView_OnAfterButton(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The finally block resets the flag even if filtering throws, then updates visibility once
        /// for the finished list.
        /// </summary>
        private void RefreshData()
        {
            this.disableSetControlStates = true;

            try
            {
                FilterItems(this.txtSearch.Text);
            }
            finally
            {
                this.disableSetControlStates = false;

                SetControlStates();
            }
        }

        /// <summary>
        /// Setting RetVal to true stops the default destroy, so the window is only hidden and can
        /// be shown again. The list and search text are cleared first so the next show starts
        /// empty.
        /// </summary>
        private void OnDeleteEvent(object sender, DeleteEventArgs args)
        {
            this.listQuickSearchItems.ClearWidgets();
            this.txtSearch.Text = string.Empty;
            args.Event.SendEvent = false;
            args.RetVal = true;

            SaveOptions();

            Hide();
        }

        /// <summary>
        /// Ctrl+R works with either letter case. Up and Down go to the list, so the arrows move the
        /// selection while focus stays in the search entry.
        /// </summary>
        private void OnKeyPress(object sender, KeyPressEventArgs args)
        {
            // ControlMask is the Control modifier in GDK.
            if ((args.Event.State & Gdk.ModifierType.ControlMask) != 0 && (args.Event.Key == Gdk.Key.R || args.Event.Key == Gdk.Key.r))
            {
                this.NavigateRoot();
            }
            else if (args.Event.Key == Gdk.Key.Down || args.Event.Key == Gdk.Key.Up)
            {
                this.listQuickSearchItems.ProcessEvent(args.Event);
            }
        }

        /// <summary>
        /// The matching key release also goes to the list, so it sees both halves of each arrow key
        /// press.
        /// </summary>
        private void OnKeyRelease(object sender, KeyReleaseEventArgs args)
        {
            if (args.Event.Key == Gdk.Key.Down || args.Event.Key == Gdk.Key.Up)
            {
                this.listQuickSearchItems.ProcessEvent(args.Event);
            }
        }

        /// <summary>
        /// Options may have been toggled while the menu was open, so the search runs again with the
        /// new settings.
        /// </summary>
        private void OnMenuHide(object sender, EventArgs args)
        {
            this.RefreshData();
        }

        /// <summary>
        /// Recomputed on every popup, so the vault options appear only when this engine supports
        /// them.
        /// </summary>
        private void OnMenuPoppedUp(object sender, PoppedUpArgs args)
        {
            this.mnuSearchInUserVault.Visible = PrivateConnectionManager.IsSupported(Engine);
            this.mnuSearchInGlobalVault.Visible = GlobalConnectionManager.IsVisible(Engine);
        }

        /// <summary>
        /// The tooltip lists the keyboard shortcuts; RetVal true makes GTK show it.
        /// </summary>
        private void OnQueryHelpTooltip(object sender, QueryTooltipArgs args)
        {
            args.Tooltip.Icon = (Gdk.Pixbuf)StockSvgIcon.GetSvgLargeImage(SvgNames.Information, ImagePaletteType.Blue);
            args.Tooltip.Text = $"{UIResources.lblDefaultSettings}:\n{UIResources.lblPressEnterToNavigate}\n{UIResources.lblPressCtrlEnterToOpen}\n{UIResources.lblPressCtrlRToNavigateRoot}";

            args.RetVal = true;
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            this.RefreshData();
        }

        /// <summary>
        /// Enter opens the connection when "launch on enter" is checked and only selects it
        /// otherwise; nothing happens without a selected row.
        /// </summary>
        private void OnSearchActivate(object sender, EventArgs args)
        {
            if (this.CurrentQuickSearchItem != null)
            {
                this.Navigate(this.mnuLaunchOnEnter.Active);
            }
        }

        /// <summary>
        /// Activating a row, for example by double-click, always opens the connection rather than
        /// only selecting it.
        /// </summary>
        private void OnRowActivated(object sender, ListRowActivatedArgs args)
        {
            Navigate(true);
        }

        /// <summary>
        /// Tab and vault rows pass a null connection to the description view; SetControlStates then
        /// hides it.
        /// </summary>
        private void OnRowSelected(object sender, RowSelectedArgs args)
        {
            if (args.Row is not QuickSearchItem row)
            {
                return;
            }

            this.quickSearchDescriptionView.LoadConnectionInControls(row.Connection);
            this.SetControlStates();
        }

        /// <summary>
        /// Options are reloaded on every show because the window is reused after being hidden.
        /// TransientFor is cleared so the window is not tied to a parent, and focus goes to the
        /// search box.
        /// </summary>
        private void OnShow(object sender, EventArgs args)
        {
            LoadOptions();
            
            this.SetControlStates();

            TransientFor = null;

            this.txtSearch.GrabFocus();
        }
    }
}
