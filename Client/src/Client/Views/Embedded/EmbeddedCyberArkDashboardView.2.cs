/*
 * Hosts a CyberArk dashboard inside a connection view: it logs in, fills a safe combo, lists that
 * safe's accounts and launches PVWA, PSM or direct host connections for the selected account. The
 * constructor runs Login, builds the action buttons, then loads safes, username formats and PSM
 * components. All of these share Context, whose Token gates every enabled state. Choosing a safe
 * (OnSafeChange), pressing refresh, or a 30-second timer tick funnels into RefreshAccounts, which
 * reloads storeAccounts. SetControlStates is called after each of these steps so buttons and menu
 * items follow the login and selection state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;

using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Windows.Select;

using Gdk;
using Gtk;

using Builder = Gtk.Builder;

using Timer = System.Timers.Timer;
using System.Net;
// ReSharper disable InconsistentNaming

namespace Client.Views.Embedded
{
	public class EmbeddedCyberArkDashboardView : BaseEmbeddedView, IPAMDashboard
    {
		/// <summary>
		/// Column indexes of storeSafe: display text, the SafeComboItem, and a flag that is false
		/// only for the separator row.
		/// </summary>
		const int COMBO_BOX_STRING = 0;
        const int COMBO_BOX_VALUE = 1;
        const int COMBO_BOX_VISIBLE = 2;
		/// <summary>
		/// Column of storeAccounts that holds the CyberArkAccountV10 object itself; RefreshAccounts
		/// appends username, address, platform and safe name in columns 0 to 3 before it.
		/// </summary>
		const int TV_COLUMN_VALUE = 4;

		/// <summary>
		/// Kinds of safe combo rows; only Safe rows carry a CyberArkSafe, while the other three
		/// carry their localized label string.
		/// </summary>
		private enum SafeComboItemType
		{
			ShowAll,
			Favorites,
			Browse,
			Safe
		}

		private class SafeComboItem
		{
			public SafeComboItem(SafeComboItemType type, object value)
			{
				Type = type;
				Value = value;
			}

			public object Value { get; }
			public SafeComboItemType Type { get; }

			/// <summary>
			/// Returns the string value as is, or the safe's name; any other value, including null,
			/// gives an empty string.
			/// </summary>
			public override string ToString()
			{
				switch (Value)
				{
					case string s:
						return s;
					case CyberArkSafe safe:
						return safe.SafeName;
				}

				return string.Empty;
			}
		}

		#region Widgets
		[Builder.ObjectAttribute] private readonly Button butLogin;
		[Builder.ObjectAttribute] private readonly ComboBox cbSafe;
        [Builder.ObjectAttribute] private readonly ListStore storeSafe;
		[Builder.ObjectAttribute] private readonly ComboBox cbUsernameFormat;
        [Builder.ObjectAttribute] private readonly ListStore storeUsernameFormat;
		[Builder.ObjectAttribute] private readonly Button butRefresh;
		[Builder.ObjectAttribute] private readonly CheckButton chkAutoRefresh;
		[Builder.ObjectAttribute] private readonly TreeView tvAccounts;
		[Builder.ObjectAttribute] private readonly ListStore storeAccounts;
		[Builder.ObjectAttribute] private readonly Menu menuPVWA;
		[Builder.ObjectAttribute] private readonly Menu menuPSM;
        [Builder.ObjectAttribute] private readonly Menu menuAccounts;
        [Builder.ObjectAttribute] private readonly Menu subMenuPVWA;
        [Builder.ObjectAttribute] private readonly Menu subMenuPSM;
		[Builder.ObjectAttribute] private readonly MenuItem mnuConnectPVWA;
        [Builder.ObjectAttribute] private readonly MenuItem mnuConnectPSM;
        [Builder.ObjectAttribute] private readonly MenuItem mnuConnectToHost;
        [Builder.ObjectAttribute] private readonly MenuItem mnuAddToFavorites;
        [Builder.ObjectAttribute] private readonly MenuItem mnuRemoveFromFavorites;
        [Builder.ObjectAttribute] private readonly FlowBox fbActions;
        #endregion

        /// <summary>
        /// System.Timers timer; Elapsed fires off the GTK thread, so OnRefreshTimerTick marshals
        /// its work back with Application.Invoke.
        /// </summary>
        readonly Timer refreshTimer;

        private string[] psmServerComponents;
        /// <summary>
        /// Last safe picked through the Browse dialog; OnSafeChange restores it when that dialog is
        /// cancelled.
        /// </summary>
        private CyberArkSafe oldSafe;
        /// <summary>
        /// Starts true so PSM actions stay enabled when no PSM server connection is configured;
        /// LoadPSMConnectionComponents clears it only when a configured server is missing or has no
        /// components.
        /// </summary>
        private bool psmServerFound = true;

        private FlowBoxChildButton fbButLogout;
        private FlowBoxChildButton fbButLogin;
        private FlowBoxChildButton fbButConnectPVWA;
        private FlowBoxChildButton fbButConnectUsingPSM;
        private FlowBoxChildButton fbButConnectToHost;
        private FlowBoxChildButton fbButRefresh;
        private FlowBoxChildButton fbAddToFavorites;
        private FlowBoxChildButton fbRemoveFromFavorites;
        
        public EmbeddedCyberArkDashboardView(EmbeddedConnectionResult embeddedConnectionResult) : this(embeddedConnectionResult, BuilderHelper.CreateBuilder())
        {
        }

        EmbeddedCyberArkDashboardView(EmbeddedConnectionResult embeddedConnectionResult, Builder builder) : base(embeddedConnectionResult, builder.GetRawOwnedObject(nameof(EmbeddedCyberArkDashboardView)))
        {
            builder.Autoconnect(this);
            this.Translate();
			menuAccounts.Translate();
            // The timer is created stopped; LoadSafes and RefreshAccounts start it in their
            // finally blocks, and only once a token exists.
            refreshTimer = new Timer(30000); // Refresh account list every 30 seconds.
            refreshTimer.Elapsed += OnRefreshTimerTick;

            // Rows whose visible column is false are drawn as separators, which is how the
            // "separator" row added in LoadSafes shows up.
            cbSafe.RowSeparatorFunc     = delegate (ITreeModel model, TreeIter pathIter) { return !(bool) model.GetValue(pathIter, COMBO_BOX_VISIBLE); };
            // The accounts context menu opens only when the selected row holds an account object
            // in the value column.
            tvAccounts.SetContextMenu(menuAccounts, widget => ((TreeView) widget).GetSelectedValue<object>(TV_COLUMN_VALUE) != null); 
            
            // Login must come first so Token is set when LoadSafes runs. LoadActions must also
            // precede LoadSafes, because LoadSafes ends in SetControlStates, which dereferences
            // the flow box button fields.
            Login();
            LoadActions();
            LoadSafes();
            LoadUsernameFormats();
            LoadPSMConnectionComponents();
        }

        #region Properties and Indexers
        public CyberArkContext Context { get; private set; }

        public string Token => Context?.Token;

        public Connection DashboardConnection => Connection;

        /// <summary>
        /// True when an account is selected, it can connect, and it lists at least one connection
        /// component.
        /// </summary>
        public bool IsAvailable => SelectedAccount is {CanConnect: true, ConnectionComponents.Length: > 0};
        
        public string MenuText => (SelectedAccount is not null ? $"{Connection.Name} ({SelectedAccount.Username})" : Connection.Name);

        public OpenConnectionMode OpenConnectionMode => OpenConnectionMode.Tab;

        /// <summary>
        /// Ready needs a token, PVWA connections allowed on the dashboard, and at least one row in
        /// the account list.
        /// </summary>
        public bool Ready => Token is not null && Connection.CyberArkDashboard.AllowConnectPVWA && storeAccounts.IterNChildren() > 0;

        /// <summary>
        /// Reads the account object from the selected row's value column; null when nothing is
        /// selected or the row holds something else.
        /// </summary>
        public CyberArkAccountV10 SelectedAccount => tvAccounts.Selection.GetSelected(out var model, out var iter) ? model.GetValue(iter, TV_COLUMN_VALUE) as CyberArkAccountV10 : null;

		private bool IsFavoritesCurrent
		{
			get
			{
				// An empty combo or a separator row, whose value is null, counts as not showing
				// favorites.
				if (cbSafe.GetSelectedValue<object>() is not SafeComboItem item) return false;
				return item.Type == SafeComboItemType.Favorites;
			}
		}

		/// <summary>
		/// Setting this selects the combo row for the given safe without running OnSafeChange. A
		/// matching Safe row is activated; otherwise the last Safe row seen is overwritten with the
		/// new safe and activated. Null clears the selection.
		/// </summary>
		private CyberArkSafe SelectedSafe
        {
            set
            {
                TreeIter lastSafe;
                bool found;

                // Detached so the programmatic selection does not trigger OnSafeChange, which
                // would refresh accounts or reopen the browse dialog; the finally block reattaches
                // it on every exit path.
                cbSafe.Changed -= OnSafeChange;

                try
                {
                    if (value == null)
                    {
                        cbSafe.Active = -1;
                        return;
                    }

                    lastSafe = TreeIter.Zero;
                    found = false;
                    storeSafe.Foreach((model, path, iter) =>
                    {
                        if (model.GetValue(iter, COMBO_BOX_VALUE) is not SafeComboItem item) return false;
                        if (item.Type != SafeComboItemType.Safe || item.Value is not CyberArkSafe showSafe) return false;
                        lastSafe = iter;
                        // A null SafeName on the value compares as an empty string, using
                        // current-culture equality.
                        if (!(value.SafeName ?? string.Empty).Equals(showSafe.SafeName, StringComparison.CurrentCulture)) return false;
                        found = true;
                        cbSafe.SetActiveIter(iter);
                        return true;
                    });

                    if (found) return;
                    storeSafe.SetValues(lastSafe, value.SafeName, new SafeComboItem(SafeComboItemType.Safe, value), true);
                    cbSafe.SetActiveIter(lastSafe);
                }
                finally
                {
                    cbSafe.Changed += OnSafeChange;
                }
            }
        }

		/// <summary>
		/// Returns (safe, showAll, showFavorites) for the active row; at most one part is set, and
		/// all-null/false means there is nothing to load. With prompt true, a Browse row opens the
		/// safe picker and selects the chosen safe; without it, Browse yields nothing.
		/// </summary>
		private (CyberArkSafe, bool, bool) GetCurrentSafe(bool prompt = false)
        {
            if (!cbSafe.GetActiveIter(out var iter))
				return (null, false, false);

			if (storeSafe.GetValue(iter, COMBO_BOX_VALUE) is not SafeComboItem s)
				return (null, false, false);

            switch (s.Type)
            {
				case SafeComboItemType.Safe:
					return (s.Value as CyberArkSafe, false, false);
					
				case SafeComboItemType.Browse:
					if (!prompt)
						return (null, false, false);

                    using (var window = new SelectCyberArkSafeWindow(Context))
                    {
                        if (window.Run() != (int) ResponseType.Ok)
                            return (null, false, false);

                        SelectedSafe = window.Safe;
                        return (window.Safe, false, false);
                    }
				case SafeComboItemType.ShowAll:
					return (null, true, false);
				
				case SafeComboItemType.Favorites:
					return (null, false, true);
			}

            return (null, false, false);
        }

        /// <summary>
        /// Falls back to None when no format row is active; otherwise it casts the value column
        /// back to the enum.
        /// </summary>
        public ConnectionUserNameFormat CyberArkUserNameFormat => cbUsernameFormat.GetActiveIter(out var iter) ? (ConnectionUserNameFormat) storeUsernameFormat.GetValue(iter, COMBO_BOX_VALUE) : ConnectionUserNameFormat.None;

        #endregion

        #region Private Members
        /// <summary>
        /// On any failure Context keeps its previous value, so Token-based checks reflect the
        /// outcome. A cancel is silent, a bad request with a message is shown and logged, and
        /// anything else is only logged.
        /// </summary>
        void Login()
        {
            UIManager.ShowWaitProgress(MsgResources.Login);

            try
            {
                Context = CyberArkDashboardManager.Login(Connection.CyberArkDashboard);
            }
            catch (UserCancelConnectionException)
            {
            }
            catch (CyberArkDashboardManager.BadRequestException badRequest) when (!string.IsNullOrEmpty(badRequest.Message))
            {
                UIManager.ShowErrorMessage(badRequest.Message);
                LogManager.LogDebug(badRequest.Message);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex.Message);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// The order of these calls sets the order of the buttons in the fbActions flow box.
        /// </summary>
        void LoadActions()
        {
            fbButLogout = AddFlowBoxButton(ImageResources.RibbonLogOffLarge, UIResources.butLogout, OnLogout);
            fbButLogin = AddFlowBoxButton(ImageResources.RibbonLoginLarge, UIResources.butLogin, OnLogin);
            fbButRefresh = AddFlowBoxButton(ImageResources.RibbonRefreshLarge, UIResources.lblRefresh, OnRefresh);
            fbButConnectPVWA = AddFlowBoxButton(ImageResources.RibbonConnectLarge, UIResources.lblConnect, OnConnectUsingPVWA);
            fbButConnectToHost = AddFlowBoxButton(ImageResources.RibbonOpenHostLarge, UIResources.butConnectToHost, OnConnectToHost);
            fbAddToFavorites = AddFlowBoxButton(ImageResources.RibbonFavoritesLarge, UIResources.mnuAddToFavorites, OnAddToFavorite);
            fbRemoveFromFavorites = AddFlowBoxButton(ImageResources.GetSvgLargeImage(SvgNames.Favorites, color: ImagePaletteType.Favorite1), UIResources.mnuRemoveFromFavorites, OnRemoveFromFavorite);
            fbButConnectUsingPSM = AddFlowBoxButton(ImageResources.RibbonOpenLarge, UIResources.butConnectUsingPSM, OnConnectUsingPSM);
        }

        /// <summary>
        /// Creates a flow box button, wires its click handler, top-aligns it and adds it to
        /// fbActions; the caller keeps the returned button to toggle it later.
        /// </summary>
        FlowBoxChildButton AddFlowBoxButton(Pixbuf image, string title, EventHandler action)
        {
            var button = new FlowBoxChildButton(image, title);

            button.Clicked += action;
            button.Valign = Align.Start;
            fbActions.Add(button);
            return button;
        }

        /// <summary>
        /// Without a token it only refreshes control states. Otherwise it rebuilds the safe combo:
        /// up to a few safes, the configured default safe, a separator, Show all, Favorites, and
        /// Browse when some safes were left out. It then picks the initial row.
        /// </summary>
        void LoadSafes()
        {
            if (Token == null)
            {
                SetControlStates();
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.LoadingSafeList);
            refreshTimer.Stop();
            storeSafe.Clear();

            try
            {
                // Asks for 11 safes so that receiving more than 10 signals the list is longer than
                // shown; in that case only 5 entries, the default safe included, are placed in the
                // combo.
                var safes = CyberArkManager.GetFirstDisplayedSafes(Context, 11, 0, out _, true);
                
                // With no safes the combo stays empty; the finally block still hides the progress,
                // restarts the timer and updates the controls.
                if (safes is not {Length: > 0})
                    return;

                var toNext = false;
                var max = safes.Length;

                if (max > 10)
                {
                    toNext = true;
                    max = 5;
                }

                var defaultIter = TreeIter.Zero;

                if (!string.IsNullOrEmpty(Connection.CyberArkDashboard.DefaultSafe))
                {
                    var safe = CyberArkManager.GetSafe(Context, Connection.CyberArkDashboard.DefaultSafe, false, false);
                    
                    if (safe is not null)
                    {
                        // The default safe goes first. When the list is truncated it takes one of
                        // the 5 slots: with 11 safes returned, max drops from 5 to 4.
                        defaultIter = cbSafe.AppendValues(safe.SafeName, new SafeComboItem(SafeComboItemType.Safe, safe), true);
                        if (toNext)
                            max--;
                    }
                }

                for (var i = 0; i < max; i++)
                {
                    // Skips the default safe so it is not listed twice. When truncating, max++
                    // hands its slot to the next safe: with 11 safes and the default at index 2,
                    // indexes 0, 1, 3 and 4 are added, so 5 safes appear in total.
                    if (string.IsNullOrEmpty(Connection.CyberArkDashboard.DefaultSafe) || safes[i].SafeName != Connection.CyberArkDashboard.DefaultSafe)
                        storeSafe.AppendValues(safes[i].SafeName, new SafeComboItem(SafeComboItemType.Safe, safes[i]), true);
					else if (toNext)
						max++;
				}

                storeSafe.AppendValues("separator", null, false);
                storeSafe.AppendValues(UIResources.lblShowAll, new SafeComboItem(SafeComboItemType.ShowAll, UIResources.lblShowAll), true);
                var favIter = storeSafe.AppendValues(UIResources.lblFavorites, new SafeComboItem(SafeComboItemType.Favorites, UIResources.lblFavorites), true);

                // Browse appears only if some returned safes were not added. With 8 safes and no
                // default, max is 8 and no Browse row is added; with 11, max ends at 5 or less, so
                // it is added.
                if (safes.Length > max)
                    storeSafe.AppendValues(UIResources.lblBrowse + "...", new SafeComboItem(SafeComboItemType.Browse, UIResources.lblBrowse + "..."), true);

                // A configured default safe wins over the favorites option; with neither,
                // TreeIter.Zero is passed to the combo.
                if (!string.IsNullOrEmpty(Connection.CyberArkDashboard.DefaultSafe))
                    cbSafe.SetActiveIter(defaultIter);
                else if (Connection.CyberArkDashboard.LoadFavoritesByDefault)
					cbSafe.SetActiveIter(favIter);
				else
                    cbSafe.SetActiveIter(TreeIter.Zero);
            }
            finally
            {
                UIManager.HideWaitProgress();
                refreshTimer.Start();
                SetControlStates();
            }
        }

        /// <summary>
        /// Builds a label for every username format value, but offers only Username and
        /// UsernameAtAddress; the predicate matches the connection's configured format.
        /// </summary>
        void LoadUsernameFormats()
        {
            var allConnectionAccessModes = ((ConnectionUserNameFormat[]) Enum.GetValues(typeof(ConnectionUserNameFormat)))
                .Select(value => (value, string.Format($"{UIResources.lblUsernameFormat} : {{0}}", LocalizationManager.GetEnumText(value))))
                .ToDictionary(value => value.Item1, value => value.Item2);

            cbUsernameFormat.PopulateLocalized(value => value == Connection.CyberArkDashboard.UserNameFormat, new [] {ConnectionUserNameFormat.Username, ConnectionUserNameFormat.UsernameAtAddress}, allConnectionAccessModes);
        }

        /// <summary>
        /// Reloads storeAccounts from favorites, from every safe (showAll or an empty safe name
        /// gives an empty filter), or from one named safe. A 401 WebException triggers one Login
        /// and a second pass through the loop; a second 401 is not caught and propagates.
        /// </summary>
        void RefreshAccounts(bool showAll = false, bool showFavorites = false, string safe = "")
        {
            UIManager.ShowWaitProgress(MsgResources.LoadingAccountList);
            refreshTimer.Stop();
            var retry = true;

            // The finally block runs on every pass, including the one that ends in the retry, so
            // controls and the timer are reset before the retry as well.
            while (true)
            {
                try
                {
                    var accounts = new List<CyberArkAccountV10>();
                    storeAccounts.Clear();

                    if (showFavorites)
                    {
                        // Each favorite is a pair whose second item identifies an account; each
                        // one is fetched separately with the dashboard's domain search settings.
                        var favorites = OptionExtension.CyberArkDashboardFavorites.Select(x => x.Item2);
                        foreach (var favorite in favorites)
                        {
                            var acc = CyberArkManager.GetAccountExtended(Context, favorite, Connection.CyberArkDashboard.CyberArkDomainSearchMethod,
                                Connection.CyberArkDashboard.CyberArkDomainField,
                                Connection.CyberArkDashboard.CyberArkDomainCustomField);
                            accounts.Add(acc);
                        }
                    }
                    else
                    {
                        (accounts, _) = CyberArkManager.GetAccountsExtended(Context, showAll || string.IsNullOrEmpty(safe) ? string.Empty : safe, 0,
                            Connection.CyberArkDashboard.CyberArkDomainCustomField);
                    }

                    // A null result shows an error and leaves the list empty, because
                    // storeAccounts was already cleared above.
                    if (accounts is null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.AnErrorOccuredWhileFetchingTheAccounts);
                        return;
                    }

                    foreach (var account in accounts)
                        storeAccounts.AppendValues(account.Username, account.Address, account.PlatformID, account.SafeName, account);

                    return;
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse { StatusCode: HttpStatusCode.Unauthorized } && retry)
                {
                    // Clearing retry makes the exception filter reject a second 401, so Login runs
                    // at most once per refresh.
                    retry = false;
                    Login();
                }
                finally
                {
                    UIManager.HideWaitProgress();
                    SetControlStates();
                    refreshTimer.Start();
                }
            }
        }

        /// <summary>
        /// Without a configured PSM server id nothing happens and psmServerFound stays true. A
        /// missing server or an empty component list sets psmServerFound false, which disables PSM
        /// actions in SetControlStates.
        /// </summary>
        void LoadPSMConnectionComponents()
        {
            if (string.IsNullOrEmpty(Connection.CyberArkDashboard.PSMServerConnectionID)) return;

            var psmServerConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(Connection.CyberArkDashboard.PSMServerConnectionID);

            if (psmServerConnection == null)
            {
                psmServerFound = false;
                return;
            }

            psmServerComponents = psmServerConnection.CyberArkPSM.ComponentList;

            if (psmServerComponents.IsNullOrEmpty())
            {
                psmServerFound = false;
                return;
            }

            var menus = new[] {menuPSM, subMenuPSM};

            // Both PSM menus are cleared before rebuilding them.
            menus.ForEach(m => m.ClearWidgets());

            foreach (var component in psmServerComponents)
            {
                foreach (var menu in menus)
                {
                    // A separate MenuItem is created for each menu, since one widget can belong to
                    // only one parent. OnConnectUsingPSM later uses the item's label as the
                    // component name.
                    var item = new MenuItem(component) {Visible = true};
                    item.Activated += OnConnectUsingPSM;
                    menu.Add(item);
                }
            }
        }

        /// <summary>
        /// Rebuilds both PVWA menus from the selected account's connection components. The menus
        /// are cleared first, so with no selection they are left empty.
        /// </summary>
        void RefreshPVWAComponentList()
        {
            var menus = new[] { menuPVWA, subMenuPVWA };

            menus.ForEach(m => m.ClearWidgets());
            
            var account = SelectedAccount;
            if (account is null) return;

            foreach(var (key, description) in account.ConnectionComponents)
            {
                foreach (var menu in menus)
                {
                    // The component key is stored in the item's Name, and OnConnectUsingPVWA reads
                    // it back. The account's default component gets a "(Default)" suffix in its
                    // label.
                    var item = new MenuItem(key == account.DefaultConnectionComponent ? $"{description} ({UIResources.lblDefault})" :  description)
                    {
                        Name = key,
                        Visible = true,
                    };
                    item.Activated += OnConnectUsingPVWA;
                    menu.Add(item);
                }
            }
        }

		/// <summary>
		/// Recomputes visibility and sensitivity from Token, the selected account, the dashboard's
		/// Allow* flags, psmServerFound and favorites membership. The Allow* flags decide
		/// visibility, and the token plus selection decide sensitivity.
		/// </summary>
		void SetControlStates()
        {
	        fbButLogin.Visible = Token == null;
	        fbButLogout.Visible = Token != null;
            cbSafe.Sensitive = Token != null;
            cbUsernameFormat.Sensitive = Token != null;
            mnuConnectToHost.Visible = fbButConnectToHost.Visible = Connection.CyberArkDashboard.AllowConnectHost;
            mnuConnectPVWA.Visible = fbButConnectPVWA.Visible = Connection.CyberArkDashboard.AllowConnectPVWA;
			mnuConnectPSM.Visible = fbButConnectUsingPSM.Visible = Connection.CyberArkDashboard.AllowConnectPSM;
			mnuConnectToHost.Sensitive = fbButConnectToHost.Sensitive = Token != null && SelectedAccount != null;
			mnuConnectPVWA.Sensitive = fbButConnectPVWA.Sensitive = Token != null && SelectedAccount != null;
			mnuConnectPSM.Sensitive = fbButConnectUsingPSM.Sensitive = Token != null && SelectedAccount != null && psmServerFound;
			fbButRefresh.Sensitive = butRefresh.Sensitive = Token != null;
            // Add to favorites is hidden while the Favorites view is active and when the account
            // is already a favorite of this host.
            mnuAddToFavorites.Visible = fbAddToFavorites.Visible = !IsFavoritesCurrent && SelectedAccount != null && Connection != null && !CyberArkDashboardManager.IsFavorite(Connection.Host, SelectedAccount);
            mnuRemoveFromFavorites.Visible = fbRemoveFromFavorites.Visible = SelectedAccount != null && Connection != null && CyberArkDashboardManager.IsFavorite(Connection.Host, SelectedAccount);
            menuAccounts.SetSeparatorStates();
        }
        #endregion
        #region Events

        /// <summary>
        /// Auto-refresh reloads only a specific safe or Show all. Favorites and an unresolved
        /// Browse row yield no safe and skip the tick, because GetCurrentSafe is called without
        /// prompting.
        /// </summary>
        void OnRefreshTimerTick(object sender, System.Timers.ElapsedEventArgs args)
        {
            Gtk.Application.Invoke(delegate
            {
                if (!chkAutoRefresh.Active || Token == null) return;
                (CyberArkSafe safe, bool showAll, bool showFavorites) = GetCurrentSafe();
                if (safe == null && !showAll) return;
                RefreshAccounts(showAll, showFavorites, safe?.SafeName);
            });
        }

        /// <summary>
        /// LoadSafes also refreshes control states, so the login and logout buttons swap once a
        /// token exists.
        /// </summary>
        void OnLogin(object sender, EventArgs args)
        {
            Login();
            LoadSafes();
        }

        /// <summary>
        /// Clearing Context also clears Token, which SetControlStates uses to disable the safe
        /// combo, refresh and connect actions.
        /// </summary>
        void OnLogout(object sender, EventArgs args)
        {
            if (Token == null)
                return;

            UIManager.ShowWaitProgress(MsgResources.Login);

            try
            {
                CyberArkManager.Logoff(Context);
                storeSafe.Clear();
                storeAccounts.Clear();
                Context = null;
            }
            finally
            {
                UIManager.HideWaitProgress();
                SetControlStates();
            }
        }

        void OnRefresh(object sender, EventArgs args)
        {
            (CyberArkSafe safe, bool showAll, bool showFavorites) = GetCurrentSafe(true);
            // GetCurrentSafe(true) may open the safe picker for a Browse row; cancelling it
            // returns nothing, and the refresh is skipped.
            if (safe == null && !showAll && !showFavorites) return;
            RefreshAccounts(showAll, showFavorites, safe?.SafeName);
        }

        void OnConnectUsingPVWA(object sender, EventArgs args)
        {
            // When triggered from the flow box button, sender is not a MenuItem, so component is
            // null and ConnectPVWA receives no component key.
            var menuItem = sender as MenuItem;
            string component = menuItem?.Name;
            AnalyticsManager.AddFeatureEvent(FeatureType.Connection, "Connect", "PVWA");
            CyberArkDashboardManager.ConnectPVWA(Connection, SelectedAccount, Context, component, CyberArkUserNameFormat, OpenConnectionMode);
        }

        void OnConnectUsingPSM(object sender, EventArgs args)
        {
            var menuItem = sender as MenuItem;
            // From the flow box button there is no MenuItem, so the user picks a component from
            // the PSM server list. Each component is offered as a (value, label) pair of the same
            // string.
            if (menuItem == null && psmServerComponents == null) return;
            var component = menuItem == null ? CyberArkDashboardManager.SelectComponent(psmServerComponents.Select(c => (c, c)).ToArray()) : menuItem.Label;

            // An empty result means no component was chosen, so no analytics event is recorded and
            // no connection is made.
            if (string.IsNullOrEmpty(component)) return;
			AnalyticsManager.AddFeatureEvent(FeatureType.Connection, "Connect", "PSM");
            CyberArkDashboardManager.ConnectUsingPSM(Connection, SelectedAccount, Context, component, CyberArkUserNameFormat, OpenConnectionMode, Engine);
        }

        void OnConnectToHost(object sender, EventArgs args)
        {
	        AnalyticsManager.AddFeatureEvent(FeatureType.Connection, "Connect", "ToHost");
	        CyberArkDashboardManager.ConnectToHost(Connection, SelectedAccount, Context, CyberArkUserNameFormat, OpenConnectionMode);
        }

        /// <summary>
        /// Reacts to a user choice in the safe combo. Safe rows load that safe. Browse opens the
        /// picker, and on cancel reselects the previous browsed safe through SelectedSafe, or
        /// clears the selection if there was none. Show all and Favorites load their own lists.
        /// </summary>
        void OnSafeChange(object sender, EventArgs args)
		{
            if(!cbSafe.GetActiveIter(out TreeIter iter))
	            return;
            
            // The hard cast assumes an active row always holds a SafeComboItem; the separator row,
            // whose value is null, would make value.Type throw.
            var value = (SafeComboItem)storeSafe.GetValue(iter, COMBO_BOX_VALUE);
            var safeName = string.Empty;
            switch (value.Type)
            {
				case SafeComboItemType.Safe:
                    safeName = (value.Value as CyberArkSafe)?.SafeName;
                    break;

				case SafeComboItemType.Browse:
                {
                    using var window = new SelectCyberArkSafeWindow(Context);
                    if (window.Run() != (int)ResponseType.Ok)
                    {
                        SelectedSafe = oldSafe;
                        return;
                    }

                    SelectedSafe = window.Safe;
                    oldSafe = window.Safe;
                    safeName = window.Safe.SafeName;
                    break;
                }

				case SafeComboItemType.ShowAll:
					RefreshAccounts(true, false);
					return;
				case SafeComboItemType.Favorites:
					RefreshAccounts(false, true);
					return;
			}

            // Reached for Safe rows and a confirmed Browse; the named safe is loaded with showAll
            // and showFavorites left false.
            RefreshAccounts(safe: safeName);
        }

        /// <summary>
        /// The PVWA menus depend on the selected account, so they are rebuilt before the control
        /// states are recomputed.
        /// </summary>
        private void OnSelectedChange(object sender, EventArgs args)
        {
            RefreshPVWAComponentList();
            SetControlStates();
        }

        private void OnAddToFavorite(object sender, EventArgs args)
        {
            CyberArkDashboardManager.AddToFavorites(Connection.Host, SelectedAccount);
            SetControlStates();
        }

        private void OnRemoveFromFavorite(object sender, EventArgs args)
        {
            CyberArkDashboardManager.RemoveFromFavorites(Connection.Host, SelectedAccount);
            // While the Favorites view is shown, the list is reloaded so the removed account
            // disappears.
            if (IsFavoritesCurrent) RefreshAccounts(false, true);
            SetControlStates();
        }

		#endregion
	}
}
