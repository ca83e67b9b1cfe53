/*
 * Embedded view that logs in with the connection's dashboard settings, lists safes in a combo box
 * and accounts in a tree view, and starts connections for the selected account through PVWA, PSM
 * or directly to the host. The constructor logs in, builds the action buttons, then fills the
 * safe, username-format and PSM component lists; this order matters because SetControlStates
 * touches the buttons and loading safes needs the login Context. Context holds the session whose
 * token the load and connect calls use, and a null Token puts the view in its logged-out state.
 * Choosing a safe row drives RefreshAccounts, and choosing an account rebuilds the PVWA menus and
 * recomputes which actions are visible and enabled. A timer repeats the account query while
 * auto-refresh is checked and is paused during each load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;
using Object = GLib.Object;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Windows.Select;
using Key = Gdk.Key;
using TreeIter = Gtk.TreeIter;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using Menu = Gtk.Menu;
using MenuItem = Gtk.MenuItem;

namespace Client.Views.Embedded
{
    /// <summary>
    /// Implements IPAMDashboard, whose members expose the session and the current account selection
    /// to code outside the view.
    /// </summary>
    public class EmbeddedCyberArkDashboardView : BaseEmbeddedView, IPAMDashboard
    {
        /// <summary>
        /// Column indices of storeSafe: display text, the SafeComboItem, and a flag that is false
        /// for separator rows.
        /// </summary>
        private const int COMBO_BOX_STRING = 0;
        private const int COMBO_BOX_VALUE = 1;
        private const int COMBO_BOX_VISIBLE = 2;

        /// <summary>
        /// Column of storeAccounts that holds the account object itself; the four columns before it
        /// hold username, address, platform id and safe name.
        /// </summary>
        private const int TV_COLUMN_VALUE = 4;

        #region Widgets

        #pragma warning disable CS0649
        [Builder.Object] private readonly Button butLogin;
        [Builder.Object] private readonly ComboBox cbSafe;
        [Builder.Object] private readonly ListStore storeSafe;
        [Builder.Object] private readonly ComboBox cbUsernameFormat;
        [Builder.Object] private readonly ListStore storeUsernameFormat;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly CheckButton chkAutoRefresh;
        [Builder.Object] private readonly TreeView tvAccounts;
        [Builder.Object] private readonly ListStore storeAccounts;
        [Builder.Object] private readonly Menu menuPVWA;
        [Builder.Object] private readonly Menu menuPSM;
        [Builder.Object] private readonly Menu menuAccounts;
        [Builder.Object] private readonly Menu subMenuPVWA;
        [Builder.Object] private readonly Menu subMenuPSM;
        [Builder.Object] private readonly MenuItem mnuConnectPVWA;
        [Builder.Object] private readonly MenuItem mnuConnectPSM;
        [Builder.Object] private readonly MenuItem mnuConnectToHost;
        [Builder.Object] private readonly MenuItem mnuAddToFavorites;
        [Builder.Object] private readonly MenuItem mnuRemoveFromFavorites;
        [Builder.Object] private readonly FlowBox fbActions;
        #pragma warning restore CS0649

        /// <summary>
        /// Component names from the configured PSM server connection; null when none is configured
        /// or found, which OnConnectUsingPSM checks before prompting.
        /// </summary>
        private string[] psmServerComponents;
        
        /// <summary>
        /// Action buttons created in LoadActions; SetControlStates dereferences them, so
        /// LoadActions must run before any path reaches SetControlStates.
        /// </summary>
        private FlowBoxChildButton fbButLogout;
        private FlowBoxChildButton fbButLogin;
        private FlowBoxChildButton fbButConnectPVWA;
        private FlowBoxChildButton fbButConnectUsingPSM;
        private FlowBoxChildButton fbButConnectToHost;
        private FlowBoxChildButton fbButRefresh;
        private FlowBoxChildButton fbAddToFavorites;
        private FlowBoxChildButton fbRemoveFromFavorites;

        #endregion

        /// <summary>
        /// LoadSafes and RefreshAccounts stop this timer while they run and restart it in their
        /// finally blocks.
        /// </summary>
        private readonly System.Timers.Timer refreshTimer;

        /// <summary>
        /// Kind of row in the safe combo: one of the three special entries listed after the
        /// separator, or a concrete safe.
        /// </summary>
        private enum SafeComboItemType
        {
            ShowAll,
            Favorites,
            Browse,
            Safe,
        }

        public EmbeddedCyberArkDashboardView(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult) : this(engine, embeddedConnectionResult, BuilderHelper.CreateBuilder())
        {

        }

        /// <summary>
        /// Starts true, so PSM actions stay enabled when no PSM server connection id is configured;
        /// LoadPSMConnectionComponents sets it false only when the configured connection or its
        /// component list is missing.
        /// </summary>
        private bool psmServerFound = true;
        
        private EmbeddedCyberArkDashboardView(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult, Builder builder)
            : base(engine, embeddedConnectionResult, builder.GetRawOwnedObject("EmbeddedCyberArkDashboardView"))
        {
            // Binds the [Builder.Object] fields; every widget access below depends on this running
            // first.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(this.menuAccounts);

            // 30 000 ms, so the list refreshes every 30 s while auto-refresh is checked.
            // System.Timers raises Elapsed on a pool thread, so the tick is handed to the UI thread.
            this.refreshTimer = new System.Timers.Timer(30_000);
            this.refreshTimer.Elapsed += (o, a) => Gtk.Application.Invoke(delegate { this.OnRefreshTimerTick(o, a); });

            // Rows whose third column is false are drawn as separators, which is how the separator
            // row appended in LoadSafes appears.
            this.cbSafe.RowSeparatorFunc = (model, iter) =>
            {
                return !(bool)model.GetValue(iter, 2);
            };
            
            // The accounts context menu opens only when the selected row carries an object in the
            // value column.
            this.tvAccounts.SetContextMenu(this.menuAccounts, w => ((TreeView)w).GetSelectedValue<object>(TV_COLUMN_VALUE) != null);

            // Login
            this.Login();

            // Bottom actions
            LoadActions();

            // Populate safes
            LoadSafes();

            // Populate username formats
            LoadUsernameFormats();
            
            // Fills the PSM menus from the configured PSM server connection; this does not depend
            // on the login result.
            LoadPSMConnectionComponents();            
            
        }

        /// <summary>
        /// Null until a login succeeds and again after logout; a failed login keeps the previous
        /// value because the assignment in Login is skipped.
        /// </summary>
        public CyberArkContext Context { get; private set; }

        public Connection DashboardConnection => this.Connection;
        
        /// <summary>
        /// True only when an account is selected, it reports CanConnect, and its component list
        /// exists and is non-empty.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                CyberArkAccountV10 account = this.SelectedAccount;
                if (account != null && account.CanConnect)
                {
                    var components = account.ConnectionComponents;
                    if (components != null)
                        return components.Length != 0;
                }

                return false;
            }
        }

        /// <summary>
        /// Display the currently selected account
        /// </summary>
        public string MenuText
        {
            get
            {
                // For a connection named Vault with selected user admin this yields "Vault
                // (admin)"; with no selection it is just the connection name.
                return this.SelectedAccount != null ? ((string)this.Connection.Name + " (" + this.SelectedAccount.Username + ")") : (string)this.Connection.Name;
            }
        }

        /// <summary>
        /// Every connection started from this dashboard is requested in an external window.
        /// </summary>
        public OpenConnectionMode OpenConnectionMode => OpenConnectionMode.ExternalWindow;
        
        /// <summary>
        /// Requires a session token, PVWA connections allowed in the dashboard settings, and at
        /// least one listed account.
        /// </summary>
        public bool Ready => this.Token != null && this.Connection.CyberArkDashboard.AllowConnectPVWA && this.storeAccounts.IterNChildren() > 0;

        /// <summary>
        /// Reads the object column of the selected tree row; null when nothing is selected or the
        /// cell does not hold an account.
        /// </summary>
        public CyberArkAccountV10 SelectedAccount
        {
            get
            {
                ITreeModel model;
                TreeIter treeIter;
                if (!this.tvAccounts.Selection.GetSelected(out model, out treeIter))
                    return (CyberArkAccountV10) null;
                return model.GetValue(treeIter, TV_COLUMN_VALUE) as CyberArkAccountV10;
            }
        }

        /// <summary>
        /// Null whenever Context is null, which the view treats as logged out.
        /// </summary>
        public string Token => this.Context?.Token;

        /// <summary>
        /// True when the active safe row is the Favorites entry; used to hide the add-to-favourites
        /// action and to reload after removing one.
        /// </summary>
        private bool IsFavoritesCurrent
        {
            get
            {
                var item = this.cbSafe.GetSelectedValue<object>(-1) as SafeComboItem;
                if (item == null)
                    return false;

                return item.Type == SafeComboItemType.Favorites;
            }
        }

        /// <summary>
        /// Write-only: selects the combo row for the given safe without raising OnSafeChange. Rows
        /// are matched by SafeName with current-culture comparison, and null clears the selection.
        /// </summary>
        private CyberArkSafe SelectedSafe
        {
            set
            {
                // Detaching the handler keeps this programmatic change from starting another
                // account load or Browse dialog; the finally block reattaches it on every exit,
                // including the early return.
                this.cbSafe.Changed -= this.OnSafeChange;
                try
                {
                    if (value == null)
                    {
                        this.cbSafe.Active = -1;
                        return;
                    }

                    // Tracks the most recent concrete-safe row visited, so a safe that is not
                    // listed can replace it.
                    TreeIter lastSafe = TreeIter.Zero;
                    bool found = false;
                    this.storeSafe.Foreach((model, path, iter) =>
                    {
                        // Returning false continues the walk over the store; returning true stops
                        // it at the match.
                        if (!(model.GetValue(iter, 1) is SafeComboItem item))
                            return false;

                        if (item.Type != SafeComboItemType.Safe || !(item.Value is CyberArkSafe safe))
                            return false;

                        lastSafe = iter;

                        if ((value.SafeName ?? "").Equals(safe.SafeName, StringComparison.CurrentCulture))
                        {
                            found = true;
                            this.cbSafe.SetActiveIter(iter);
                            return true;
                        }

                        return false;
                    });

                    // A safe that is not already listed overwrites the last concrete-safe row and
                    // becomes active; with rows A, B, C and chosen safe X the list becomes A, B,
                    // X.
                    if (!found)
                    {
                        storeSafe.SetValues(lastSafe, value.SafeName, new SafeComboItem(SafeComboItemType.Safe, value), true);
                        cbSafe.SetActiveIter(lastSafe);
                    }
                }
                finally
                {
                    this.cbSafe.Changed += this.OnSafeChange;
                }
            }
        }

        /// <summary>
        /// Turns the active safe row into a tuple of a concrete safe, a show-all flag and a
        /// favourites flag, all empty when nothing usable is selected. A Browse row opens the safe
        /// picker only when prompt is true, and a picked safe is also written into the combo
        /// through SelectedSafe.
        /// </summary>
        private (CyberArkSafe safe, bool showAll, bool showFavorites) GetCurrentSafe(bool prompt = false)
        {
            if (!this.cbSafe.GetActiveIter(out TreeIter iter))
                return (null, false, false);

            var item = this.storeSafe.GetValue(iter, COMBO_BOX_VALUE) as SafeComboItem;
            if (item == null)
                return (null, false, false);

            switch (item.Type)
            {
                case SafeComboItemType.ShowAll:
                    return (null, true, false);
                case SafeComboItemType.Favorites:
                    return (null, false, true);
                case SafeComboItemType.Browse:
                    if(!prompt)
                        return (null, false, false);
                    
                    using (var selectWin = new SelectCyberArkSafeWindow(this.Context))
                    {
                        if ((ResponseType)selectWin.Run() != ResponseType.Ok)
                        {
                            return (null, false, false);
                        }

                        SelectedSafe = selectWin.Safe;
                        return (selectWin.Safe, false, false);
                    }
                case SafeComboItemType.Safe:
                    return (item.Value as CyberArkSafe, false, false);
            }

            return (null, false, false);
        }
        
        /// <summary>
        /// Reads the enum stored in column 1 of the active format row; None when no row is active.
        /// </summary>
        public Daldevel.RemoteDesktopManager.ConnectionUserNameFormat CyberArkUserNameFormat
        {
            get
            {
                return !this.cbUsernameFormat.GetActiveIter(out TreeIter iter) ? Daldevel.RemoteDesktopManager.ConnectionUserNameFormat.None : (Daldevel.RemoteDesktopManager.ConnectionUserNameFormat) this.storeUsernameFormat.GetValue(iter, 1);
            }
        }

        /// <summary>
        /// Replaces Context with a new session from the dashboard settings. A user cancel is
        /// ignored, a bad request with a message is shown and logged, and any other exception is
        /// only logged, so callers carry on and must check Token.
        /// </summary>
        private void Login()
        {
            UIManager.ShowWaitProgress(MsgResources.Login);

            try
            {
                this.Context = CyberArkDashboardManager.Login(this.Connection.CyberArkDashboard);
            }
            catch (UserCancelConnectionException)
            {
            }
            catch (CyberArkDashboardManager.BadRequestException ex) when (!string.IsNullOrEmpty(ex.Message))
            {
                UIManager.ShowErrorMessage(ex.Message);
                LogManager.LogDebug(ex.Message);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex.Message);
            }
            finally
            {
                // Dismisses the progress indicator even when login throws.
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Creates the bottom action buttons once, in the order they appear in fbActions; their
        /// visibility and sensitivity are set later by SetControlStates.
        /// </summary>
        private void LoadActions()
        {
            this.fbButLogout = this.AddFlowBoxButton(
                (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.LogOff), 
                UIResources.butLogout, 
                (sender, args) => this.OnLogout(sender, args));

            this.fbButLogin = this.AddFlowBoxButton(
                (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Login), 
                UIResources.lblLogin, 
                (sender, args) => this.OnLogin(sender, args));

            this.fbButRefresh = this.AddFlowBoxButton(
                (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Refresh), 
                UIResources.lblRefresh, 
                (sender, args) => this.OnRefresh(sender, args));

            this.fbButConnectPVWA = this.AddFlowBoxButton(
                (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Connect), 
                UIResources.lblConnect, 
                (sender, args) => this.OnConnectUsingPVWA(sender, args));

            this.fbButConnectToHost = this.AddFlowBoxButton(
                (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.OpenHost), 
                UIResources.lblConnectToHost, 
                (sender, args) => this.OnConnectToHost(sender, args));

            this.fbAddToFavorites = this.AddFlowBoxButton(
                (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Favorites), 
                UIResources.mnuAddToFavorites, 
                (sender, args) => this.OnAddToFavorite(sender, args));            
            
            // Same favourites icon as the add button, drawn with the red palette.
            this.fbRemoveFromFavorites = this.AddFlowBoxButton(
                (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Favorites, ImagePaletteType.Red), 
                UIResources.mnuRemoveFromFavorites, 
                (sender, args) => this.OnRemoveFromFavorite(sender, args));      
            
            this.fbButConnectUsingPSM = this.AddFlowBoxButton(
                (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Open), 
                UIResources.lblConnectUsingPSM, 
                (sender, args) => this.OnConnectUsingPSM(sender, args));

        }

        /// <summary>
        /// Wires the click handler, aligns the button to the top of its cell and appends it to
        /// fbActions.
        /// </summary>
        private FlowBoxChildButton AddFlowBoxButton(Pixbuf image, string title, EventHandler action)
        {
            var flowBoxButton = new FlowBoxChildButton(image, title);
            flowBoxButton.Clicked += action;
            flowBoxButton.Valign = Align.Start;

            this.fbActions.Add(flowBoxButton);

            return flowBoxButton;
        }

        /// <summary>
        /// Rebuilds the safe combo: a few concrete safes, a separator, then Show all, Favorites
        /// and, when more safes exist than are listed, Browse; then chooses the initial row.
        /// </summary>
        private void LoadSafes()
        {
            // Logged out: only the control states are updated and the existing rows are left as
            // they are.
            if (this.Token == null)
            {
                this.SetControlStates();
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.LoadingSafeList);

            this.refreshTimer.Stop();

            // Cleared before the request, so an empty result leaves the combo empty; the finally
            // block still hides the progress, restarts the timer and updates controls.
            this.storeSafe.Clear();
            try
            {

                int filteredCount;
                // The code below treats any result longer than 10 entries as too many to list in
                // full.
                var safes = CyberArkManager.GetFirstDisplayedSafes(this.Context, 11, 0, out filteredCount, true);
                if (safes == null || safes.Length <= 0)
                    return;

                // With 11 safes returned only 5 are listed and Browse is added; with 7, all 7 are
                // listed and Browse is not.
                bool needExpander = false;
                int maxBoxedSafeCount = safes.Length;
                if (maxBoxedSafeCount > 10)
                {
                    needExpander = true;
                    maxBoxedSafeCount = 5;
                }


                TreeIter defaultSafe = TreeIter.Zero;

                // A configured default safe is fetched and placed first; in the short list it
                // takes one of the five slots, leaving four.
                if (!string.IsNullOrEmpty(this.Connection.CyberArkDashboard.DefaultSafe))
                {
                    var csSafe = CyberArkManager.GetSafe(this.Context, this.Connection.CyberArkDashboard.DefaultSafe, false, false);
                    if (csSafe != null)
                    {
                        defaultSafe = this.cbSafe.AppendValues(csSafe.SafeName, new SafeComboItem(SafeComboItemType.Safe, csSafe), true);
                        if (needExpander)
                            maxBoxedSafeCount--;
                    }
                }

                // Skips the default safe so it is not listed twice, and in the short list each
                // skip raises the bound by one: with 11 safes and safes[2] equal to the default,
                // the bound goes from 4 to 5 and safes 0, 1, 3 and 4 follow the default.
                for (int i = 0; i < maxBoxedSafeCount; i++)
                {
                    if (string.IsNullOrEmpty(this.Connection.CyberArkDashboard.DefaultSafe) || safes[i].SafeName != this.Connection.CyberArkDashboard.DefaultSafe)
                    {
                        this.storeSafe.AppendValues(safes[i].SafeName, new SafeComboItem(SafeComboItemType.Safe, safes[i]), true);
                    }
                    else if(needExpander)
                    {
                        maxBoxedSafeCount++;
                    }
                }

                // The false flag makes this row a separator through RowSeparatorFunc; its value
                // column is null.
                storeSafe.AppendValues("separator", null, false);
                storeSafe.AppendValues(UIResources.lblShowAll, new SafeComboItem(SafeComboItemType.ShowAll, UIResources.lblShowAll), true);
                TreeIter favoriteSafe = storeSafe.AppendValues(UIResources.lblFavorites, new SafeComboItem(SafeComboItemType.Favorites, UIResources.lblFavorites), true);

                // safes.Length exceeds the bound only in the short-list case, so Browse appears
                // only when the list is truncated.
                if (safes.Length > maxBoxedSafeCount)
                    storeSafe.AppendValues(UIResources.lblBrowse + "...", new SafeComboItem(SafeComboItemType.Browse, UIResources.lblBrowse + "..."), true);

                // Initial selection priority: the configured default safe, then Favorites when the
                // settings ask for it, otherwise TreeIter.Zero.
                if (!string.IsNullOrEmpty(this.Connection.CyberArkDashboard.DefaultSafe) )
                {
                    cbSafe.SetActiveIter(defaultSafe);
                }
                else if (this.Connection.CyberArkDashboard.LoadFavoritesByDefault)
                {
                    cbSafe.SetActiveIter(favoriteSafe);
                }
                else
                    this.cbSafe.SetActiveIter(TreeIter.Zero);
            }
            finally
            {
                UIManager.HideWaitProgress();
                refreshTimer.Start();
                this.SetControlStates();
            }
        }

        /// <summary>
        /// Offers only UPN and DownLevelLogonName, each labelled "username format : localized
        /// name"; the predicate compares each entry with the connection's configured format.
        /// </summary>
        private void LoadUsernameFormats()
        {
            // Distinct drops duplicate values that Enum.GetValues returns when members share a
            // value, which would otherwise make ToDictionary throw on a repeated key.
            var localizedValues = ((Daldevel.RemoteDesktopManager.ConnectionUserNameFormat[]) Enum.GetValues(typeof (Daldevel.RemoteDesktopManager.ConnectionUserNameFormat))).Distinct()
                .Select(value => new
                {
                    value,
                    text = string.Format(UIResources.lblUsernameFormat + @" : {0}", LocalizationManager.GetEnumText(value))
                })
                .ToDictionary(value => value.value, value => value.text);

            this.cbUsernameFormat.PopulateLocalized(x => x == this.Connection.CyberArkDashboard.UserNameFormat, new[]
            {
                Daldevel.RemoteDesktopManager.ConnectionUserNameFormat.UPN,
                Daldevel.RemoteDesktopManager.ConnectionUserNameFormat.DownLevelLogonName,
            },
            localizedValues);
        }

        /// <summary>
        /// Replaces the account list with favourites for this host, all accounts, or one safe's
        /// accounts. A null or empty safe name is passed on as empty, exactly as Show all is.
        /// </summary>
        private void RefreshAccounts(bool showAll = false, bool showFavorites = false, string safe = "")
        {
            UIManager.ShowWaitProgress(MsgResources.LoadingAccountList);

            this.refreshTimer.Stop();

            // At most two passes: an Unauthorized response triggers one new login and a second
            // pass, and a second Unauthorized ends the loop.
            bool retry = true;
            while (true)
            {
                try
                {
                    List<CyberArkAccountV10> accounts = new List<CyberArkAccountV10>();

                    // Cleared at the start of every pass and filled only after the whole fetch
                    // succeeds, so a failed pass leaves the list empty.
                    this.storeAccounts.Clear();

                    if (showFavorites)
                    {
                        // Each favourite is stored as a pair of host and account; the accounts
                        // of this host are resolved.
                        var favorites = OptionManager.OptionExtension.CyberArkDashboardFavoritesList
                            .Where(x => x.Item1 == this.Connection.Host)
                            .Select(x => x.Item2);
                        // Each stored favourite is fetched separately with the dashboard's domain
                        // search settings, one call per account.
                        foreach (var favorite in favorites)
                        {
                            CyberArkAccountV10 account = CyberArkManager.GetAccountExtended(
                                this.Context, 
                                favorite, 
                                this.Connection.CyberArkDashboard.CyberArkDomainSearchMethod, 
                                this.Connection.CyberArkDashboard.CyberArkDomainField, 
                                this.Connection.CyberArkDashboard.CyberArkDomainCustomField, 
                                true, 
                                true);
                            accounts.Add(account);
                        }
                    }
                    else
                    {
                        (accounts, _) = CyberArkManager.GetAccountsExtended(
                            this.Context, 
                            showAll || string.IsNullOrEmpty(safe) ? string.Empty : safe, 
                            0, 
                            this.Connection.CyberArkDashboard.CyberArkDomainCustomField, 
                            true, 
                            false);
                    }

                    // Only the search branch can yield null here; the favourites branch starts
                    // from a new list.
                    if(accounts == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.AnErrorOccuredWhileFetchingTheAccounts);
                        break;
                    }

                    foreach (CyberArkAccountV10 account in accounts)
                    {
                        // Column order matches TV_COLUMN_VALUE: four text columns, then the
                        // account object.
                        this.storeAccounts.AppendValues(account.Username, account.Address, account.PlatformID, account.SafeName, account);
                    }

                    break;
                }
                catch (System.Net.WebException ex) when (ex.Response is System.Net.HttpWebResponse { StatusCode: System.Net.HttpStatusCode.Unauthorized })
                {
                    // Login replaces Context only when it succeeds; otherwise the second pass
                    // reuses the old session.
                    if (retry)
                    {
                        retry = false;
                        Login();
                    }
                    else
                    {
                        break;
                    }
                }
                finally
                {
                    // Runs after every pass, including the one that leads to a retry; exceptions
                    // other than Unauthorized propagate after it.
                    UIManager.HideWaitProgress();
                    this.SetControlStates();
                    refreshTimer.Start();
                }
            }
        }

        /// <summary>
        /// Adds one entry per PSM server component to both the PSM menu and its submenu. A missing
        /// id leaves psmServerFound true and the menus untouched; a missing connection or empty
        /// component list sets it false.
        /// </summary>
        private void LoadPSMConnectionComponents()
        {
            if (string.IsNullOrEmpty(this.Connection.CyberArkDashboard.PSMServerConnectionID))
                return;
            var PSMServerConnection =
                EngineCurrencyManager.DataSourceEngine.FindConnection(this.Connection.CyberArkDashboard.PSMServerConnectionID);

            if (PSMServerConnection == null)
            {
                this.psmServerFound = false;
                return;
            }
            
            this.psmServerComponents = PSMServerConnection.CyberArkPSM.ComponentList;
            
            if (this.psmServerComponents.IsNullOrEmpty())
            { 
                this.psmServerFound = false;
                return;
            }
            
            Menu[] menus = { this.menuPSM, this.subMenuPSM };
            menus.ForEach(m => m.ClearWidgets());
            foreach (string component in this.psmServerComponents)
            {
                foreach (Menu menu in menus)
                {
                    // Each menu gets its own MenuItem because a GTK widget can have only one
                    // parent; the label carries the component name that OnConnectUsingPSM reads
                    // back.
                    MenuItem menuItem = new MenuItem(component)
                    {
                        Visible = true
                    };
                    menuItem.Activated += this.OnConnectUsingPSM;
                    menu.Add(menuItem);
                }
            }
            
        }

        /// <summary>
        /// Rebuilds the PVWA menu and submenu for the selected account; they are cleared first, so
        /// with no selection they stay empty.
        /// </summary>
        private void RefreshPVWAComponentList()
        {
            Menu[] menus = new[] { this.menuPVWA, this.subMenuPVWA };

            menus.ForEach(m => m.ClearWidgets());

            CyberArkAccountV10 account = this.SelectedAccount;

            if (account == null)
                return;

            foreach ((string name, string text) in account.ConnectionComponents)
            {
                foreach (Menu menu in menus)
                {
                    // Name holds the component id that OnConnectUsingPVWA passes on; the label is
                    // the display text, with the account's default component suffixed by
                    // lblDefault in parentheses.
                    MenuItem menuItem = new MenuItem(name == account.DefaultConnectionComponent ? $"{text} ({UIResources.lblDefault})" : text)
                    {
                        Name = name,
                        Visible = true
                    };
                    menuItem.Activated += this.OnConnectUsingPVWA;
                    menu.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Recomputes every action's visibility and sensitivity from login state, selection and
        /// settings; call it after any change to Token, the selected account or favourites.
        /// </summary>
        private void SetControlStates()
        {
            this.fbButLogin.Visible = this.Token == null;
            this.fbButLogout.Visible = this.Token != null;
            this.cbSafe.Sensitive = this.Token != null;
            this.cbUsernameFormat.Sensitive = this.Token != null;

            // Visibility follows the dashboard's Allow flags, and each chained assignment sets the
            // flow-box button and its menu item together.
            this.fbButConnectToHost.Visible = this.mnuConnectToHost.Visible = this.Connection.CyberArkDashboard.AllowConnectHost;
            this.fbButConnectPVWA.Visible = this.mnuConnectPVWA.Visible = this.Connection.CyberArkDashboard.AllowConnectPVWA;
            this.fbButConnectUsingPSM.Visible = this.mnuConnectPSM.Visible = this.Connection.CyberArkDashboard.AllowConnectPSM;
            
            // Connect actions need a session and a selected account; PSM also needs
            // psmServerFound.
            this.fbButConnectToHost.Sensitive = this.mnuConnectToHost.Sensitive = this.Token != null && this.SelectedAccount != null;
            this.fbButConnectPVWA.Sensitive = this.mnuConnectPVWA.Sensitive = this.Token != null && this.SelectedAccount != null;
            this.fbButConnectUsingPSM.Sensitive = mnuConnectPSM.Sensitive = this.Token != null && this.SelectedAccount != null && this.psmServerFound;
            this.fbButRefresh.Sensitive = this.butRefresh.Sensitive = this.Token != null;

            // Add is hidden while Favorites is the active row or the account is already a
            // favourite, and Remove shows only for an existing favourite, so at most one of the
            // two is visible.
            this.mnuAddToFavorites.Visible = this.fbAddToFavorites.Visible = (!this.IsFavoritesCurrent && this.SelectedAccount != null && this.Connection != null && !CyberArkDashboardManager.IsFavorite(this.Connection.Host,
                this.SelectedAccount));
            this.mnuRemoveFromFavorites.Visible = this.fbRemoveFromFavorites.Visible = (this.SelectedAccount != null && this.Connection != null && CyberArkDashboardManager.IsFavorite(this.Connection.Host, this.SelectedAccount));

            this.menuAccounts.SetSeparatorStates();
        }

        /// <summary>
        /// Runs on the UI thread through Application.Invoke, does nothing while auto-refresh is off
        /// or logged out, and never prompts, so a Browse row yields no safe.
        /// </summary>
        private void OnRefreshTimerTick(object sender, System.Timers.ElapsedEventArgs args)
        {
            if (!this.chkAutoRefresh.Active || this.Token == null)
                return;

            var (safe, showAll, showFavorites) = this.GetCurrentSafe();
            // Only a concrete safe or Show all is refreshed; a Favorites row has neither, so the
            // timer leaves it as it is.
            if (safe == null && !showAll)
                return;

            this.RefreshAccounts(showAll, showFavorites, safe?.SafeName);
        }

        /// <summary>
        /// Logs in again and rebuilds the safe list, which also resets control states.
        /// </summary>
        private void OnLogin(object sender, EventArgs args)
        {
            this.Login();
            this.LoadSafes();
        }

        /// <summary>
        /// Ends the session, empties both lists and drops Context, so Token becomes null and the
        /// login button returns.
        /// </summary>
        private void OnLogout(object sender, EventArgs args)
        {
            if(this.Token == null)
                return;

            UIManager.ShowWaitProgress(MsgResources.Login);

            try
            {
                // If Logoff throws, the lists and Context are kept, and the finally block still
                // hides the progress and updates controls.
                CyberArkManager.Logoff(this.Context);
                this.storeSafe.Clear();
                this.storeAccounts.Clear();
                this.Context = null;
            }
            finally
            {
                UIManager.HideWaitProgress();
                this.SetControlStates();
            }
        }

        /// <summary>
        /// Manual refresh passes prompt true, so a Browse row opens the safe picker; nothing loads
        /// when no usable row is active or the picker is cancelled.
        /// </summary>
        private void OnRefresh(object sender, EventArgs args)
        {
            var (safe, showAll, showFavorites) = this.GetCurrentSafe(true);
            if (safe == null && !showAll && !showFavorites)
                return;

            this.RefreshAccounts(showAll, showFavorites, safe?.SafeName);
        }

        /// <summary>
        /// The component id comes from the Name of a PVWA menu item; for any other sender it is
        /// null.
        /// </summary>
        private void OnConnectUsingPVWA(object sender, EventArgs args)
        {
            string componentId = (sender as MenuItem)?.Name;
            AnalyticsManager.AddFeatureEvent(FeatureType.IPAM, "Connect", "PVWA");
            CyberArkDashboardManager.ConnectPVWA(this.Connection, this.SelectedAccount, this.Context, componentId, this.CyberArkUserNameFormat, this.OpenConnectionMode, "");
           
        }

        /// <summary>
        /// Menu items carry the component in their label; other senders get a picker built from
        /// psmServerComponents, each name serving as both id and text. No component list, or an
        /// empty choice, means no connection.
        /// </summary>
        private void OnConnectUsingPSM(object sender, EventArgs args)
        {
            if (sender is not MenuItem && this.psmServerComponents == null)
                return;

            var psmConnectionComponent = sender is MenuItem menuItem
                                         ? menuItem.Label
                                         : CyberArkDashboardManager.SelectComponent(
                                             this.psmServerComponents.Select(c => (c, c)).ToArray());            
            
            if (string.IsNullOrEmpty(psmConnectionComponent))
                return;
            

            AnalyticsManager.AddFeatureEvent(FeatureType.IPAM, "Connect", "PSM");
            CyberArkDashboardManager.ConnectUsingPSM(
                this.Connection, 
                this.SelectedAccount, 
                this.Context, 
                psmConnectionComponent, 
                this.CyberArkUserNameFormat, 
                this.OpenConnectionMode,
                this.Engine);
        }

        /// <summary>
        /// Uses the selected account and the username format active in the format combo.
        /// </summary>
        private void OnConnectToHost(object sender, EventArgs args)
        {
            AnalyticsManager.AddFeatureEvent(FeatureType.IPAM, "Connect", "ToHost");
            CyberArkDashboardManager.ConnectToHost(this.Connection, this.SelectedAccount, this.Context, this.CyberArkUserNameFormat, this.OpenConnectionMode);
        }

        /// <summary>
        /// Last safe picked through Browse; restored when a later Browse is cancelled, and while it
        /// is null a cancel clears the selection instead.
        /// </summary>
        private CyberArkSafe oldSafe;
        /// <summary>
        /// Loads accounts for the newly active safe row: Show all and Favorites load directly,
        /// while Browse opens the picker first.
        /// </summary>
        private void OnSafeChange(object sender, EventArgs args)
        {
            if (!this.cbSafe.GetActiveIter(out TreeIter iter))
                return;

            var item = (SafeComboItem) this.storeSafe.GetValue(iter, COMBO_BOX_VALUE);

            string safeName = string.Empty;

            switch (item.Type)
            {
                case SafeComboItemType.Safe:
                    safeName = (item.Value as CyberArkSafe)?.SafeName;
                    break;

                case SafeComboItemType.Browse:
                    using (var selectWin = new SelectCyberArkSafeWindow(this.Context))
                    {
                        if ((ResponseType)selectWin.Run() != ResponseType.Ok)
                        {
                            // SelectedSafe detaches this handler, so restoring the previous safe
                            // does not re-enter here.
                            this.SelectedSafe = this.oldSafe;
                            return;
                        }

                        this.SelectedSafe = selectWin.Safe;
                        this.oldSafe = selectWin.Safe;
                        safeName = selectWin.Safe.SafeName;
                    }
                    break;

                case SafeComboItemType.ShowAll:
                    this.RefreshAccounts(true);
                    return;

                case SafeComboItemType.Favorites:
                    this.RefreshAccounts(false, true);
                    return;
            }

            // Reached for a concrete safe or a confirmed Browse; a null SafeName is passed on like
            // an empty one, which loads all accounts.
            this.RefreshAccounts(false, false,  safeName);
        }

        /// <summary>
        /// Rebuilds the PVWA menus before control states so the menus match the new selection.
        /// </summary>
        private void OnSelectedChange(object sender, EventArgs args)
        {
            this.RefreshPVWAComponentList();
            this.SetControlStates();
        }

        /// <summary>
        /// Control states are recomputed so Add hides and Remove appears for this account.
        /// </summary>
        private void OnAddToFavorite(object sender, EventArgs args)
        {
            CyberArkDashboardManager.AddToFavorites(this.Connection.Host, SelectedAccount);
            SetControlStates();
        }
        
        /// <summary>
        /// While Favorites is the active row the list is reloaded so the removed account
        /// disappears.
        /// </summary>
        private void OnRemoveFromFavorite(object sender, EventArgs args)
        {
            CyberArkDashboardManager.RemoveFromFavorites(this.Connection.Host, SelectedAccount);
            if (this.IsFavoritesCurrent)
            {
                RefreshAccounts(false, true);
            }
            SetControlStates();
        }


        /// <summary>
        /// Value of a safe combo row: the label string for the special entries, or the CyberArkSafe
        /// for a concrete safe.
        /// </summary>
        private class SafeComboItem
        {
            public SafeComboItem(SafeComboItemType type, object value)
            {
                this.Type = type;
                this.Value = value;
            }

            public object Value { get; private set; }
            public SafeComboItemType Type { get; private set; }

            /// <summary>
            /// Yields the label, the safe name, or an empty string for any other value.
            /// </summary>
            public override string ToString()
            {
                if (Value is string str)
                    return str;

                if (Value is CyberArkSafe safe)
                    return safe.SafeName;

                return string.Empty;
            }
        }
    }
}
