/*
 * Drives an embedded macOS dashboard that logs in to a CyberArk web service, lists safes in a
 * pop-up menu, shows the accounts of a chosen safe, of all safes or of favorites in a bound table,
 * and opens sessions for the selected account. After the nib loads, a short delayed block logs in,
 * builds the safe menu, looks up the PSM server connection and starts watching the table
 * selection. Login must come first, because the safe menu needs the resulting Context. A menu
 * choice is stored as its title in currentSafeName, and refresh, search and clear turn that title
 * back into a request through GetCurrentSafe. Fetched accounts go into loadedAccounts, and
 * SetControlStates copies that list into the array controller, so every list change needs a later
 * SetControlStates call to appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;
using Daldevel.Hub.Clients.Clients.Http.Models.CyberArk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Frames.Embedded.PAM;
using Daldevel.RemoteDesktopManager.Hub;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Utils.Http;
using Client.Interfaces;

namespace Client
{
    /// <summary>
    /// The Register attribute exposes the class to the Objective-C runtime under this name so the
    /// nib can create it. The class implements the text-editing callback used by
    /// DoCommandBySelector and the menu callback used by MenuWillOpen.
    /// </summary>
    [Register("EmbeddedCyberArkDashboardViewController")]
    public class EmbeddedCyberArkDashboardViewController : BaseEmbeddedViewController, IPAMDashboard, INSControlTextEditingDelegate, INSMenuDelegate
    {
        #region Constants

        /// <summary>
        /// Title of the Browse entry in the safe menu: the localized Browse label followed by an
        /// ellipsis. Menu choices are matched by title, so GetCurrentSafe and SafeMenuChanged
        /// compare against this exact string. A safe whose name equals one of the special labels is
        /// therefore handled as that special entry.
        /// </summary>
        private readonly string browseLabel = $"{UIResources.lblBrowse}...";

        #endregion

        #region Bindings

        /// <summary>
        /// Can check in the selected account
        /// </summary>
        [Export("canCheckIn")]
        private bool CanCheckIn
        {
            get => canCheckIn;
            set
            {
                // Each bound property wraps its backing field in WillChangeValue and
                // DidChangeValue with the exported key. That is what lets the view's Cocoa
                // bindings see the new value. Assigning the backing field directly changes the
                // value without updating the bound controls.
                this.WillChangeValue("canCheckIn");
                canCheckIn = value;
                this.DidChangeValue("canCheckIn");
            }
        }

        /// <summary>
        /// Set on every selection change. It is true only when the selected account has a non-empty
        /// LockedBy.
        /// </summary>
        private bool canCheckIn;

        /// <summary>
        /// Can search a Safe
        /// </summary>
        [Export("canSearch")]
        private bool CanSearch
        {
            get => canSearch;
            set
            {
                // False only while Favorites is the chosen menu entry, because favorites are
                // fetched without the search string.
                this.WillChangeValue("canSearch");
                canSearch = value;
                this.DidChangeValue("canSearch");
            }
        }

        private bool canSearch;

        /// <summary>
        /// Has multiple components
        /// </summary>
        [Export("hasMultipleComponents")]
        private bool HasMultipleComponents
        {
            get => hasMultipleComponents;
            set
            {
                // True when the selected account offers more than one connection component. It is
                // false when nothing is selected or the component array is null.
                this.WillChangeValue("hasMultipleComponents");
                hasMultipleComponents = value;
                this.DidChangeValue("hasMultipleComponents");
            }
        }

        private bool hasMultipleComponents;

        /// <summary>
        /// Should open the session externally
        /// </summary>
        [Export("shouldOpenExternally")]
        private bool ShouldOpenExternally
        {
            get => shouldOpenExternally;
            set
            {
                // Initialized in AwakeFromNib from the connection's OpenSessionsExternally
                // setting. It is read through OpenConnectionMode by every connect action.
                this.WillChangeValue("shouldOpenExternally");
                shouldOpenExternally = value;
                this.DidChangeValue("shouldOpenExternally");
            }
        }

        private bool shouldOpenExternally;

        /// <summary>
        /// bindings : Selected account
        /// </summary>
        [Export("accountSelected")]
        public bool AccountSelected
        {
            get => accountSelected;
            set
            {
                // Mirrors whether the array controller has a selection; it is updated in
                // ArrayControllerSelectionChanged.
                this.WillChangeValue("accountSelected");
                accountSelected = value;
                this.DidChangeValue("accountSelected");
            }
        }

        private bool accountSelected;

        /// <summary>
        /// bindings : available UserName format list
        /// </summary>
        [Export("availableUserNameFormats")]
        public NSArray AvailableUserNameFormats
        {
            // Built on the first read and cached, so every later read returns the same array of
            // ConnectionUserNameFormat values.
            get { return availableUserNameFormats ?? (availableUserNameFormats = UIHelper.GetEnumValues<ConnectionUserNameFormat>()); }
        }

        private NSArray availableUserNameFormats;

        /// <summary>
        /// bindings : The selected connection
        /// </summary>
        [Export("connectionModel")]
        public ConnectionModel ConnectionModel
        {
            get { return connectionModel; }
            set
            {
                // The engine constructor sets this to a model around a clone of Connection.
                // HideConnectSeparator and TableViewDoubleClick read the connect options through
                // this model rather than through Connection.
                this.WillChangeValue("connectionModel");
                connectionModel = value;
                this.DidChangeValue("connectionModel");
            }
        }

        private ConnectionModel connectionModel = null;

        /// <summary>
        /// Session from the last successful Login. It is null before login, after a failed first
        /// login and after logout. Token is read from it.
        /// </summary>
        public CyberArkContext Context { get; private set; }

        /// <summary>
        /// bindings : Connection PSM config	
        /// </summary>
        [Export("cyberArkUserNameFormat")]
        public EnumValueModel CyberArkUserNameFormat
        {
            set
            {
                this.WillChangeValue("cyberArkUserNameFormat");
                // The property has only a setter: the binding writes the chosen entry, and it is
                // stored as usernameFormat. A null entry, or a number that is not a defined
                // ConnectionUserNameFormat, falls back to the enum default. Only a defined format
                // therefore reaches the PSM and host connect calls.
                if (value == null || !Enum.IsDefined(typeof(ConnectionUserNameFormat), value.Value))
                {
                    usernameFormat = default;
                }
                else
                {
                    usernameFormat = (ConnectionUserNameFormat)value.Value;
                }
                this.DidChangeValue("cyberArkUserNameFormat");
            }
        }

        /// <summary>
        /// bindings : Connection to display
        /// </summary>
        public Connection DashboardConnection => Connection;

        /// <summary>
        /// Are we using legacy mode for favorites
        /// </summary>
        private static bool UseLegacyFavorites => OptionManager.Options.CyberArkFavoritesMode == CyberArkFavoritesMode.Legacy;

        /// <summary>
        /// bindings : Should show the Connect section
        /// </summary>
        [Export("hideConnectSeparator")]
        public bool HideConnectSeparator
        {
            get
            {
                // True when none of host, PSM or PVWA connect is allowed, which hides the Connect
                // separator. For example, allowing only PSM gives false.
                return !ConnectionModel.CyberArkDashboard.AllowConnectHost
                       && !ConnectionModel.CyberArkDashboard.AllowConnectPSM
                       && !ConnectionModel.CyberArkDashboard.AllowConnectPVWA;
            }
        }

        /// <summary>
        /// bindings : Is the selected account in tableView
        /// </summary>
        public bool IsAvailable => SelectedAccount is { CanConnect: true, CyberArkAccount.ConnectionComponents.Length: > 0 };
        
        /// <summary>
        /// bindings : Is favorite
        /// </summary>
        [Export("isFavoriteVisible")]
        public bool IsFavoriteVisible
        {
            get => isFavoriteVisible;
            set
            {
                // The value is recomputed with the same expression in SetControlStates and
                // ArrayControllerSelectionChanged. In legacy mode it asks CyberArkDashboardManager
                // about the Connection.Host and account pair. Otherwise it reads the account's
                // IsFavorite flag.
                this.WillChangeValue("isFavoriteVisible");
                isFavoriteVisible = value;
                this.DidChangeValue("isFavoriteVisible");
            }
        }

        private bool isFavoriteVisible;

        /// <summary>
        /// bindings : Connection menu name
        /// </summary>
        public string MenuText => SelectedAccount == null ? ConnectionModel.Connection.Name : ConnectionModel.Connection.Name + " (" + SelectedAccount.Username + ")";

        /// <summary>
        /// bindings : Mode used to open the connection
        /// </summary>
        public OpenConnectionMode OpenConnectionMode => ShouldOpenExternally ? OpenConnectionMode.ExternalTool : OpenConnectionMode.Embedded;

        /// <summary>
        /// bindings : Is there a PSM server
        /// </summary>
        [Export("psmServerFound")]
        public bool PsmServerFound
        {
            get => psmServerFound;
            set
            {
                // Set to true in AwakeFromNib. It becomes false only when
                // LoadPSMConnectionComponents cannot find the configured PSM server connection, or
                // that connection lists no components.
                this.WillChangeValue("psmServerFound");
                psmServerFound = value;
                this.DidChangeValue("psmServerFound");
            }
        }

        private bool psmServerFound;

        /// <summary>
        /// bindings : Is ready to be used
        /// </summary>
        public bool Ready => Token != null && ConnectionModel.Connection.CyberArkDashboard.AllowConnectPVWA && loadedAccounts.Count > 0;

        /// <summary>
        /// Only the first selected object counts. An empty selection, or a selected object of
        /// another type, yields null, so callers that dereference SelectedAccount require a
        /// selected account row.
        /// </summary>
        public CyberArkAccountV10Model SelectedAccount
        {
            get
            {
                if (acAccounts.SelectedObjects.Length == 0)
                {
                    return null;
                }

                return acAccounts.SelectedObjects[0] as CyberArkAccountV10Model;
            }
        }

        /// <summary>
        /// Always true, telling the caller that this dashboard handles ConnectFromTreeView.
        /// </summary>
        public bool SupportConnectFromTreeView => true;

        /// <summary>
        /// Null whenever Context is null. LoadSafesMenu and LogoutClicked use this as their
        /// not-logged-in test.
        /// </summary>
        public string Token => Context?.Token;

        /// <summary>
        /// bindings : Is a token present?
        /// </summary>
        [Export("tokenIsEmpty")]
        public bool TokenIsEmpty
        {
            get => tokenIsEmpty;
            set
            {
                // Set to false after a successful Login and to true on logout. Both safe-loading
                // methods check it; LoadSafesMenu checks Token as well.
                this.WillChangeValue("tokenIsEmpty");
                tokenIsEmpty = value;
                this.DidChangeValue("tokenIsEmpty");
            }
        }

        private bool tokenIsEmpty;

        /// <summary>
        /// Typed access to the root view of the EmbeddedCyberArkDashboardView nib. The cast throws
        /// if that view is of another class.
        /// </summary>
        public new EmbeddedCyberArkDashboardView View => (EmbeddedCyberArkDashboardView)base.View;

        #endregion

        #region Properties

        /// <summary>
        /// Accounts of the current safe, search or favorites list. It is cleared before each fetch
        /// and reaches the table only when SetControlStates copies it into acAccounts.Content.
        /// </summary>
        private readonly SortableBindingList<CyberArkAccountV10Model> loadedAccounts = new SortableBindingList<CyberArkAccountV10Model>();

        /// <summary>
        /// Username Format value
        /// </summary>
        private ConnectionUserNameFormat usernameFormat;

        /// <summary>
        /// Entries backing the safe menu, in the order they are added as menu items. LoadSafesMenu
        /// and LoadSpecificSafeMenu rebuild it. GetCurrentSafe also appends a browsed safe here
        /// without adding a menu item.
        /// </summary>
        private readonly List<SafeComboItem> safeComboItems = new List<SafeComboItem>();

        /// <summary>
        /// PAM Server connection
        /// </summary>
        private CyberArkPSMConnection psmServer;

        /// <summary>
        /// Title of the last chosen safe menu entry: a safe name, or the Show all, Favorites or
        /// Browse label. While it is empty, GetCurrentSafe reports nothing to refresh.
        /// </summary>
        private string currentSafeName = string.Empty;

        /// <summary>
        /// Text committed with Enter in the search field. It is sent with non-favorite account
        /// fetches and reset when the field is cleared or the safe menu is rebuilt.
        /// </summary>
        private string searchString = string.Empty;

        #endregion

        #region Outlets

        /// <summary>
        /// Bound to the account table. Its selection drives SelectedAccount, and SetControlStates
        /// replaces its Content on each call.
        /// </summary>
        [Outlet]
        private NSArrayController acAccounts { get; set; }

        [Outlet]
        private NSMenu safeMenu { get; set; }

        [Outlet]
        private NSSearchField searchField { get; set; }

        [Outlet]
        private NSButton selectSafeButton { get; set; }

        /// <summary>
        /// The Connect with submenu, rebuilt from the selected account's connection components on
        /// every selection change.
        /// </summary>
        [Outlet]
        private NSMenu tableViewConnectWithMenu { get; set; }

        [Outlet]
        private NSTableView tvAccounts { get; set; }

        #endregion

        #region Enums

        /// <summary>
        /// To differentiate the different combobox item type
        /// </summary>
        public enum SafeComboItemType
        {
            /// <summary>
            /// Kinds of safe menu entries. Only Safe entries stand for a real safe; ShowAll, Browse
            /// and Favorites carry their label as their tag.
            /// </summary>
            ShowAll,
            Browse,
            Safe,
            Favorites
        }

        #endregion

        #region Custom Class

        /// <summary>
        /// Holds the name, kind and tag of one safe menu entry. The menu itself receives plain
        /// NSMenuItem objects titled with Name, so a choice is later recognized by its title rather
        /// than by this object.
        /// </summary>
        public class SafeComboItem : NSMenuItem
        {
            /// <summary>
            /// Proper constructor
            /// </summary>
            /// <param name="type">Type of the item</param>
            /// <param name="tag">Tag for ComboBox</param>
            public SafeComboItem(SafeComboItemType type, CyberArkSafe tag)
            {
                // The CyberArkSafe itself is kept as SafeTag, and its SafeName becomes the title
                // shown in the menu.
                Name = tag.SafeName;
                Type = type;
                SafeTag = tag;
            }

            /// <summary>
            /// Alternate Constructor
            /// </summary>
            /// <param name="type"></param>
            /// <param name="tag"></param>
            public SafeComboItem(SafeComboItemType type, string tag)
            {
                // For the fixed entries, the label serves as both the name and the tag.
                Name = tag;
                Type = type;
                SafeTag = tag;
            }

            /// <summary>
            /// Exported under the key name so Objective-C key-value access can read it.
            /// </summary>
            [Export("name")]
            public string Name { get; set; }

            public object SafeTag { get; private set; }

            public SafeComboItemType Type { get; private set; }
        }

        #endregion

        /// <summary>
        /// Used when the runtime creates the controller from a native handle. This path sets no
        /// ConnectionModel.
        /// </summary>
        public EmbeddedCyberArkDashboardViewController(NativeHandle handle) : base(handle)
        {
        }

        public EmbeddedCyberArkDashboardViewController(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult) : base(engine, embeddedConnectionResult, "EmbeddedCyberArkDashboardView")
        {
            // The base class loads the EmbeddedCyberArkDashboardView nib. The model works on a
            // clone of Connection, while the connect, safe and favorites calls keep using
            // Connection itself.
            ConnectionModel = new ConnectionModel(engine, Connection.Clone());
        }

        #region Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // On Big Sur and later, the safe button shows an up/down chevron symbol on its right
            // side, like a pop-up button.
            if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur)
            {
                selectSafeButton.ImagePosition = NSCellImagePosition.ImageRight;
                selectSafeButton.Image = NSImage.GetSystemSymbol("chevron.up.chevron.down", null);
            }

            ShouldOpenExternally = Connection.CyberArkDashboard.OpenSessionsExternally;

            // The search field's cancel button clears the search and reloads the current choice
            // without the filter.
            searchField.Cell.CancelButtonCell.Activated += ClearSearchField;

            // Assumed true until LoadPSMConnectionComponents finds otherwise.
            PsmServerFound = true;

            // The setup runs after a 100 ms delay, dispatched through ThreadManager.Invoke. Login
            // goes first because LoadSafesMenu returns at once when no Token exists.
            // SetControlStates comes last so the table and favorite state reflect whatever was
            // loaded.
            Task.Delay(100)
                .ContinueWith(_ => ThreadManager.Invoke(() =>
                {
                    Login();
                    LoadSafesMenu();
                    LoadPSMConnectionComponents();
                    SetControlStates();

                    // With the Initial option the handler runs once right away. This sets the
                    // selection flags and the Connect with menu before any user click.
                    ObservingHandler.StartObserving(acAccounts, "selectionIndexes", NSKeyValueObservingOptions.Initial, ArrayControllerSelectionChanged);
                }));
        }

        public void ConnectFromTreeView(Connection connection)
        {
            // Opens a PVWA session for the selected account against the host of the given
            // tree-view connection. An account without connection components does nothing.
            var account = SelectedAccount.CyberArkAccount;

            if (account.ConnectionComponents == null ||
                account.ConnectionComponents.Length < 1)
            {
                return;
            }

            // The preselected component is the account's default, or else the ID of its first
            // component. For example, with no default and components (A, …) and (B, …), the
            // preselected ID is A.
            var componentID = string.IsNullOrEmpty(account.DefaultConnectionComponent) ? account.ConnectionComponents[0].Item1 : account.DefaultConnectionComponent;

            // With more than one component, the user confirms or changes the choice in a sheet.
            // Cancelling throws UserCancelConnectionException to the caller instead of returning.
            // The finally block releases the sheet controller in either case.
            if (account.ConnectionComponents.Length > 1)
            {
                var viewController = new SelectCyberArkComponentViewController(account.ConnectionComponents, componentID);
                try
                {
                    if (DialogHelper.RunSheetForController(viewController) != System.Windows.Forms.DialogResult.OK)
                    {
                        throw new UserCancelConnectionException();
                    }
                    componentID = viewController.SelectedComponentID;
                }
                finally
                {
                    viewController.Release();
                }
            }

            // The host comes from the tree-view connection with its variables replaced, and that
            // connection is passed on as the original connection.
            ConnectPVWA(componentID, VariableManager.ReplaceVariables(Engine, ConnectionTypeManager.GetHost(Engine, connection), false), connection);
        }

        [Export("menuWillOpen:")]
        public void MenuWillOpen(NSMenu menu)
        {
            // Right-clicking a row selects it before the context menu opens, so the menu acts on
            // the clicked row. ClickedRow is -1 for a click outside any row, and the selection
            // then stays as it was.
            var selectedRow = tvAccounts.ClickedRow;

            if (selectedRow >= 0)
            {
                acAccounts.SelectionIndexes = new NSIndexSet(selectedRow);
            }
        }

        public override void SetControlStates()
        {
            base.SetControlStates();

            // A fresh NSArray built from loadedAccounts replaces the controller content on every
            // call. This is the only place in the class where fetched accounts are handed to the
            // table.
            acAccounts.Content = NSArray.FromObjects(loadedAccounts.ToArray());

            IsFavoriteVisible = (!UseLegacyFavorites && SelectedAccount is { CyberArkAccount.IsFavorite: true }) ||
                                (UseLegacyFavorites && Connection != null && SelectedAccount != null && CyberArkDashboardManager.IsFavorite(Connection.Host, SelectedAccount.CyberArkAccount));
        }

        private void ArrayControllerSelectionChanged()
        {
            // Runs on every selection change of acAccounts and once at start. With no selection,
            // every flag set here is false.
            AccountSelected = SelectedAccount != null;
            IsFavoriteVisible = (!UseLegacyFavorites && SelectedAccount is { CyberArkAccount.IsFavorite: true }) ||
                                (UseLegacyFavorites && Connection != null && SelectedAccount != null && CyberArkDashboardManager.IsFavorite(Connection.Host, SelectedAccount.CyberArkAccount));
            // Check-in is offered only for an account that someone holds, shown by a non-empty
            // LockedBy.
            CanCheckIn = SelectedAccount != null && !string.IsNullOrEmpty(SelectedAccount.LockedBy);
            HasMultipleComponents = SelectedAccount != null && SelectedAccount.CyberArkAccount.ConnectionComponents?.Length > 1;

            // The Connect with submenu follows the new selection.
            RefreshPVWAComponentList();
        }

        #endregion

        #region Private Methods

        private void ClearSearchField(object sender, EventArgs e)
        {
            searchField.StringValue = string.Empty;
            searchString = string.Empty;

            // Prompting is on, so a Browse choice reopens the safe picker. With nothing chosen
            // yet, the method stops without fetching.
            var safeResult = GetCurrentSafe(true);
            var safe = safeResult.Item1;
            var showAll = safeResult.Item2;
            var showFavorites = safeResult.Item3;
            if (safe == null && !showAll && !showFavorites)
            {
                return;
            }

            RefreshAccounts(showAll, showFavorites, safe?.SafeName);
        }

        /// <summary>
        /// Connect with PSM using a user-defined username
        /// </summary>
        /// <param name="connectionComponent">The connectionComponent</param>
        private void ConnectPSM(string connectionComponent)
        {
            AnalyticsManager.AddFeatureEvent(FeatureType.Connection, "Connect", "PSM");
            // Uses the username format chosen through the binding and the current open mode; a
            // selected account is required.
            CyberArkDashboardManager.ConnectUsingPSM(Engine, Connection, SelectedAccount.CyberArkAccount, Context, connectionComponent, usernameFormat, OpenConnectionMode);
        }

        /// <summary>
        /// Connect with PVWA using a user-defined username
        /// </summary>
        /// <param name="connectionComponent">The connectionComponent</param>
        /// <param name="hostName">base on how the connection was started (context menu on connection or on PAM session)</param>
        /// <param name="originalConnection">base on how the connection was started (context menu on connection or on PAM session)</param>
        private async void ConnectPVWA(string connectionComponent, string hostName = "", Connection originalConnection = null)
        {
            // The session is started, and two seconds later the account is re-read so its lock
            // owner and available actions reflect the new session.
            AnalyticsManager.AddFeatureEvent(FeatureType.Connection, "Connect", "PVWA");

            // The account is captured before the wait, so the later update goes to this account
            // even if the selection changes in the meantime. A null component or an empty host
            // name is passed through to the manager unchanged.
            var account = SelectedAccount.CyberArkAccount;

            CyberArkDashboardManager.ConnectPVWA(Engine, Connection, account, Context, connectionComponent, OpenConnectionMode, hostName, originalConnection);
            await Task.Delay(2000).ContinueWith(_ =>
            {
                // This fetch runs inside the delayed continuation. Only the model and table
                // updates are sent through ThreadManager.Invoke.
                var updatedAccount = CyberArkManager.GetAccountExtended(Engine, Context, account.ID, Connection.CyberArkDashboard.CyberArkDomainSearchMethod, Connection.CyberArkDashboard.CyberArkDomainField, Connection.CyberArkDashboard.CyberArkDomainCustomField, false);
                ThreadManager.Invoke(() =>
                {
                    account.LockedBy = updatedAccount.LockedBy;
                    account.DisplayedActions = updatedAccount.DisplayedActions;

                    // ReloadData redraws rows whose model objects were changed in place.
                    // SetControlStates then refreshes the content and favorite state.
                    tvAccounts.ReloadData();
                    SetControlStates();
                });
            });
        }

        /// <summary>
        /// Connect to Remote Desktop Manager host
        /// </summary>
        private void ConnectToHost()
        {
            AnalyticsManager.AddFeatureEvent(FeatureType.Connection, "Connect", "ToHost");
            // Uses the same username format and open mode as the PSM path, with the selected
            // account.
            CyberArkDashboardManager.ConnectToHost(Engine, Connection, SelectedAccount.CyberArkAccount, Context, usernameFormat, OpenConnectionMode);
        }

        [Export("control:textView:doCommandBySelector:")]
        private bool DoCommandBySelector(NSControl control, NSTextView textView, Selector selector)
        {
            // Only Enter is handled. Any other command returns false, so the text view applies its
            // default behavior.
            if (selector.Name == "insertNewline:")
            {
                if (control is NSSearchField searchField)
                {
                    // Enter commits the typed text as the search and reloads the current choice.
                    // Returning true consumes the newline even when no safe is chosen and nothing
                    // is fetched.
                    searchString = searchField.StringValue;

                    var safeResult = GetCurrentSafe(true);
                    var safe = safeResult.Item1;
                    var showAll = safeResult.Item2;
                    var showFavorites = safeResult.Item3;
                    if (safe != null || showAll || showFavorites)
                    {
                        RefreshAccounts(showAll, showFavorites, safe?.SafeName);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turns currentSafeName back into a request of the form (safe, showAll, showFavorites). At
        /// most one part is set, and an all-empty result means there is nothing to refresh.
        /// </summary>
        private (CyberArkSafeModel, bool, bool) GetCurrentSafe(bool prompt = false)
        {
            if (string.IsNullOrEmpty(currentSafeName))
            {
                return (null, false, false);
            }

            if (currentSafeName == UIResources.lblShowAll)
            {
                // The Show all and named-safe cases also restore the button title.
                selectSafeButton.Title = UIResources.lblShowAll;
                return (null, true, false);
            }
            else if (currentSafeName == browseLabel)
            {
                // Without prompt, a Browse choice yields nothing. With prompt, the safe picker
                // runs and its safe is returned and added to safeComboItems. currentSafeName keeps
                // the Browse label, so each later refresh prompts again.
                if (!prompt)
                {
                    return (null, false, false);
                }

                var viewController = new SelectCyberArkSafeViewController(Engine, Context);
                if (DialogHelper.RunSheetForController(viewController) != System.Windows.Forms.DialogResult.OK)
                {
                    return (null, false, false);
                }

                var item = new SafeComboItem(SafeComboItemType.Safe, viewController.Safe.CyberArkSafe);
                safeComboItems.Add(item);

                return (viewController.Safe, false, false);
            }
            else if (currentSafeName == UIResources.lblFavorites)
            {
                // Favorites is reported as a flag; no safe model is built for it.
                return (null, false, true);
            }
            else
            {
                // Any other title is taken as a safe name, and a model is built from the name
                // alone with no server lookup.
                var safe = new CyberArkSafe(currentSafeName);
                safe.SafeName = currentSafeName;
                selectSafeButton.Title = safe.SafeName;

                return (new CyberArkSafeModel(Engine, safe), false, false);
            }
        }

        /// <summary>
        /// Load the list of PSM Servers and their components in the the PSM Menu Options
        /// </summary>
        private void LoadPSMConnectionComponents()
        {
            // When no PSM server is configured, the method returns and leaves PsmServerFound and
            // psmServer unchanged.
            if (string.IsNullOrEmpty(Connection.CyberArkDashboard.PSMServerConnectionID))
            {
                return;
            }

            // The server connection is looked up by ID in the data source engine. A missing
            // connection, or an empty component list, marks the PSM server as not found.
            var psmServerConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(Connection.CyberArkDashboard.PSMServerConnectionID);
            if (psmServerConnection == null)
            {
                PsmServerFound = false;
                return;
            }

            // check that there are component ID
            var psmComponents = psmServerConnection.CyberArkPSM.ComponentList;
            if (psmComponents.IsNullOrEmpty())
            {
                PsmServerFound = false;
                return;
            }

            // psmServer is set only when components exist. Both PSM connect actions read its
            // ComponentList.
            psmServer = psmServerConnection.CyberArkPSM;
        }

        /// <summary>
        /// Load the list of Safes
        /// </summary>
        private void LoadSafesMenu()
        {
            // Returns before touching the menu when not logged in.
            if (Token == null)
            {
                return;
            }

            // Rebuilding the menu also resets the search text and field.
            searchField.StringValue = string.Empty;
            searchString = string.Empty;

            // Old items are removed before the fetch, so when no safes come back the menu is left
            // empty.
            safeMenu.RemoveAllItems();

            UIManager.ShowWaitProgress(MsgResources.LoadingSafeList);
            try
            {
                if (!TokenIsEmpty)
                {
                    // Requests the first safes with exact search, passing 11 and 0; the total
                    // count output is discarded.
                    var safes = CyberArkManager.GetFirstDisplayedSafes(Engine, Context, 11, 0, out int _, exactSearch: true);
                    if (safes is not { Length: > 0 })
                    {
                        return; // no safes
                    }

                    // When more than 10 safes come back, only the first 5 are listed, and Browse
                    // is added because safes.Length then exceeds max. For 12 safes the menu is 5
                    // safes, Favorites, Show all, Browse. For 7 safes it is all 7, Favorites, Show
                    // all, with no Browse.
                    int max = safes.Length;
                    if (max > 10)
                    {
                        max = 5;
                    }

                    safeComboItems.Clear();

                    for (var i = 0; i < max; i++)
                    {
                        safeComboItems.Add(new SafeComboItem(SafeComboItemType.Safe, safes[i]));
                    }

                    safeComboItems.Add(new SafeComboItem(SafeComboItemType.Favorites, UIResources.lblFavorites));
                    safeComboItems.Add(new SafeComboItem(SafeComboItemType.ShowAll, UIResources.lblShowAll));

                    // if there's more than 10 safes, display the browse option
                    if (safes.Length > max)
                    {
                        safeComboItems.Add(new SafeComboItem(SafeComboItemType.Browse, browseLabel));
                    }

                    if (safeComboItems.IsNullOrEmpty())
                    {
                        return;
                    }

                    // Each entry becomes a plain menu item titled with its name. MenuSafeClicked
                    // then passes that title to SafeMenuChanged.
                    foreach (var item in safeComboItems)
                    {
                        var menuItem = new NSMenuItem();

                        menuItem.Title = item.Name;
                        menuItem.Activated += MenuSafeClicked;

                        safeMenu.AddItem(menuItem);
                    }

                    // A configured default safe is loaded only if it is among the listed entries,
                    // matched by name. Without a default safe, Favorites is chosen when favorites
                    // are set to load by default. Either path fetches accounts immediately.
                    if (!string.IsNullOrEmpty(Connection.CyberArkDashboard.DefaultSafe))
                    {
                        foreach (SafeComboItem item in safeComboItems)
                        {
                            if (item.Name == Connection.CyberArkDashboard.DefaultSafe)
                            {
                                SafeMenuChanged(item.Name);
                                break;
                            }
                        }
                    }
                    else if (Connection.CyberArkDashboard.LoadFavoritesByDefault)
                    {
                        SafeMenuChanged(UIResources.lblFavorites);
                    }
                }
            }
            finally
            {
                // The finally block also runs on the early no-safes return, so the progress
                // indicator is hidden and the controls are refreshed in every case.
                UIManager.HideWaitProgress();
                SetControlStates();
            }
        }

        /// <summary>
        /// Load a specific Safe
        /// </summary>
        /// <param name="safeToLoad">The safe to load to the list</param>
        private void LoadSpecificSafeMenu(SafeComboItem safeToLoad = null)
        {
            // Rebuilds the safe menu with a browsed safe placed first. Unlike LoadSafesMenu, it
            // takes max from the server's total, caps it by the number returned, and ends with
            // Show all, Browse and Favorites in that order.
            UIManager.ShowWaitProgress(MsgResources.LoadingSafeList);
            try
            {
                if (!TokenIsEmpty)
                {
                    var (safes, total) = CyberArkManager.GetSafes(Engine, Context, 11, 0, "");
                    // No safes, or no total, leaves the existing menu in place, because items are
                    // removed only further down.
                    if (safes is not { Length: > 0 } || total is null)
                    {
                        return; // no safes
                    }

                    // For example, a total of 30 lists 5. A total of 4 with 4 returned lists all 4
                    // and no Browse.
                    int max = total.Value;
                    if (total.Value > 10)
                    {
                        max = 5;
                    }
                    if (max > safes.Length)
                    {
                        max = safes.Length;
                    }

                    safeComboItems.Clear();

                    // The browsed safe is inserted ahead of the listed safes. If it is also one of
                    // the listed safes, it appears twice.
                    if (safeToLoad != null)
                    {
                        safeComboItems.Insert(0, safeToLoad);
                    }

                    for (int i = 0; i < max; i++)
                    {
                        safeComboItems.Add(new SafeComboItem(SafeComboItemType.Safe, safes[i]));
                    }

                    safeComboItems.Add(new SafeComboItem(SafeComboItemType.ShowAll, UIResources.lblShowAll));

                    if (safes.Length > max)
                    {
                        safeComboItems.Add(new SafeComboItem(SafeComboItemType.Browse, browseLabel));
                    }

                    safeComboItems.Add(new SafeComboItem(SafeComboItemType.Favorites, UIResources.lblFavorites));
                    if (safeComboItems.IsNullOrEmpty())
                    {
                        return;
                    }

                    // Old items are removed only once the new entry list is ready.
                    safeMenu.RemoveAllItems();

                    foreach (var item in safeComboItems)
                    {
                        var menuItem = new NSMenuItem();

                        menuItem.Title = item.Name;
                        menuItem.Activated += MenuSafeClicked;

                        safeMenu.AddItem(menuItem);
                    }
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
                SetControlStates();
            }
        }

        /// <summary>
        /// Manage the login in the CyberArk webservice
        /// </summary>
        private void Login()
        {
            UIManager.ShowWaitProgress(MsgResources.Login);

            try
            {
                // On success, Context holds the new session and TokenIsEmpty is cleared. On
                // failure, Context keeps its previous value. A user cancel returns silently, and
                // any other exception is only logged at debug level.
                Context = CyberArkDashboardManager.LoginPVWA(Engine, Connection);
                TokenIsEmpty = false;
            }
            catch (Exception exception)
            {
                if (exception is UserCancelConnectionException)
                {
                    return;
                }

                LogManager.LogDebug(exception.Message);
            }
            finally
            {
                // The finally block also runs after the cancel return, so the progress indicator
                // is hidden on every path.
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Connect to selected PVWA connection component
        /// </summary>
        /// <param name="sender"></param>
        private void MenuConnectClicked(object sender, EventArgs e)
        {
            // Items built in RefreshPVWAComponentList store the component ID in Name, and that ID
            // is the component connected with.
            if (sender is ToolStripMenuItem targetMenu)
            {
                ConnectPVWA(targetMenu.Name);
            }
        }

        /// <summary>
        /// Register the Safe login
        /// </summary>
        /// <param name="sender"></param>
        private void MenuSafeClicked(object sender, EventArgs e)
        {
            // Safe menu items carry no tag, so the title alone selects the safe or special entry.
            if (sender is NSMenuItem targetMenu)
            {
                SafeMenuChanged(targetMenu.Title);
            }
        }

        /// <summary>
        /// Get the Account list
        /// </summary>
        /// <param name="showAll"></param>
        /// <param name="safe"></param>
        private void RefreshAccounts(bool showAll = false, bool showFavorites = false, string safe = "")
        {
            // ShowWaitProgress is called once, but the finally block below calls HideWaitProgress
            // and SetControlStates on every pass of the loop, including a failing one.
            UIManager.ShowWaitProgress(MsgResources.LoadingAccountList);

            var askPassword = true;

            // The loop allows a single retry. The first CyberArkUnauthorizedException logs in
            // again and repeats the fetch; a second one returns with the list empty.
            while (true)
            {
                try
                {
                    // Cleared at the start of each pass, so the list holds only the results of the
                    // latest fetch.
                    loadedAccounts.Clear();

                    List<CyberArkAccountV10> accounts;
                    if (showFavorites)
                    {
                        // Legacy favorites are the stored (host, account ID) pairs whose host
                        // equals Connection.Host, and each account is fetched by ID one at a time.
                        // Otherwise the server's My Favorites filter is used. Neither favorites
                        // path applies the search string.
                        if (UseLegacyFavorites)
                        {
                            accounts = new List<CyberArkAccountV10>();
                            foreach (var accountID in OptionManager.OptionExtension.CyberArkDashboardFavorites.Where(x => Equals(x.Item1, Connection.Host)).Select(x => x.Item2))
                            {
                                var account = CyberArkManager.GetAccountExtended(Engine, Context, accountID, Connection.CyberArkDashboard.CyberArkDomainSearchMethod, Connection.CyberArkDashboard.CyberArkDomainField, Connection.CyberArkDashboard.CyberArkDomainCustomField, true, true);
                                accounts.Add(account);
                            }
                        }
                        else
                        {
                            var result = CyberArkManager.GetFilteredAccountsExtended(Engine, Context, AccountFilter.MyFavorites, 0);
                            accounts = result.Item1;
                        }
                    }
                    else
                    {
                        // Show all, or an empty safe name, sends string.Empty as the safe;
                        // otherwise the named safe is sent. The current search text goes along in
                        // both cases.
                        var result = CyberArkManager.GetAccountsExtended(Engine, Context, showAll || string.IsNullOrEmpty(safe) ? string.Empty : safe, 0, Connection.CyberArkDashboard.CyberArkDomainCustomField, true, search: searchString);
                        accounts = result.Item1;
                    }

                    // A null result shows an error and leaves the list empty.
                    if (accounts == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.AnErrorOccuredWhileFetchingTheAccounts);
                        return;
                    }

                    foreach (var account in accounts)
                    {
                        loadedAccounts.Add(new CyberArkAccountV10Model(Engine, account));
                    }

                    break;
                }
                catch (CyberArkUnauthorizedException)
                {
                    // Only the first unauthorized failure triggers a new login; askPassword is
                    // cleared so that a second failure ends the loop.
                    if (askPassword)
                    {
                        askPassword = false;
                        Login();
                    }
                    else
                    {
                        return;
                    }
                }
                finally
                {
                    UIManager.HideWaitProgress();
                    SetControlStates();
                }
            }
        }

        /// <summary>
        /// View.tableViewConnectWithMenu.SubMenu : Fill the PVWA components list
        /// </summary>
        private void RefreshPVWAComponentList()
        {
            // Cleared first, so with no selection or no components the menu ends up empty.
            tableViewConnectWithMenu.RemoveAllItems();

            var account = SelectedAccount?.CyberArkAccount;
            if (account?.ConnectionComponents == null)
            {
                return;
            }

            // Each (id, name) pair becomes an item named by its ID and titled by its name. The
            // default component gets the Default label in parentheses, for example "RDP
            // (Default)".
            foreach (var (id, name) in account.ConnectionComponents)
            {
                var currentMenuItem = new ToolStripMenuItem
                {
                    Name = id,
                    Title = id == account.DefaultConnectionComponent ? name + " (" + UIResources.lblDefault + ")" : name
                };
                currentMenuItem.Activated += MenuConnectClicked;
                tableViewConnectWithMenu.AddItem(currentMenuItem);
            }
        }

        /// <summary>
        /// Refresh the acAccount Controller with the new Safe information
        /// </summary>
        /// <param name="selectedMenu"></param>
        private void SafeMenuChanged(string selectedMenu)
        {
            var selectedSafeName = string.Empty;
            // Search is enabled for every choice except Favorites, which turns it off below.
            CanSearch = true;

            // Show all and Favorites fetch first, then set the button title and currentSafeName,
            // and return early.
            if (selectedMenu == UIResources.lblShowAll)
            {
                RefreshAccounts(true);
                selectSafeButton.Title = UIResources.lblShowAll;
                currentSafeName = UIResources.lblShowAll;
                return;
            }
            else if (selectedMenu == browseLabel)
            {
                // Browse opens the safe picker. Cancelling, or picking no safe, leaves the
                // previous choice and list unchanged. A picked safe rebuilds the menu with that
                // safe first, then falls through to load it like a named safe.
                var viewController = new SelectCyberArkSafeViewController(Engine, Context);
                if (DialogHelper.RunSheetForController(viewController) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                if (viewController.Safe == null)
                {
                    return;
                }

                var extraItem = new SafeComboItem(SafeComboItemType.Safe, viewController.Safe.CyberArkSafe);

                LoadSpecificSafeMenu(extraItem);
                selectedSafeName = extraItem.Name;
            }
            else if (selectedMenu == UIResources.lblFavorites)
            {
                RefreshAccounts(showFavorites: true);
                selectSafeButton.Title = UIResources.lblFavorites;
                currentSafeName = UIResources.lblFavorites;
                CanSearch = false;
                return;
            }
            else
            {
                selectedSafeName = selectedMenu;
            }

            // The title and currentSafeName are set before the fetch, so a later Refresh reloads
            // this safe.
            selectSafeButton.Title = selectedSafeName;
            currentSafeName = selectedSafeName;
            RefreshAccounts(safe: selectedSafeName);
        }

        /// <summary>
        /// Disposes each outlet that is set and clears its reference, so calling the method again
        /// does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acAccounts != null)
            {
                acAccounts.Dispose();
                acAccounts = null;
            }

            if (safeMenu != null)
            {
                safeMenu.Dispose();
                safeMenu = null;
            }

            if (searchField != null)
            {
                searchField.Dispose();
                searchField = null;
            }

            if (selectSafeButton != null)
            {
                selectSafeButton.Dispose();
                selectSafeButton = null;
            }

            if (tableViewConnectWithMenu != null)
            {
                tableViewConnectWithMenu.Dispose();
                tableViewConnectWithMenu = null;
            }

            if (tvAccounts != null)
            {
                tvAccounts.Dispose();
                tvAccounts = null;
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// acAccounts.AddToFavorites
        /// </summary>
        [Action("AddToFavorites:")]
        private void AddToFavorites(NSObject sender)
        {
            // Legacy mode stores the favorite locally under Connection.Host; otherwise it is saved
            // on the server. A selected account is required. SetControlStates then re-evaluates
            // IsFavoriteVisible.
            if (UseLegacyFavorites)
            {
                CyberArkDashboardManager.AddToFavorites(Connection.Host, SelectedAccount.CyberArkAccount);
            }
            else
            {
                CyberArkManager.AddFavoriteAccount(Engine, Context, SelectedAccount.CyberArkAccount);
            }

            SetControlStates();
        }

        /// <summary>
        /// acAccounts.CheckIn
        /// </summary>
        [Action("CheckIn:")]
        private void CheckIn(NSObject sender)
        {
            // On success, the account is re-read so its lock owner and available actions update in
            // place, and the table is redrawn. On failure, the error message from the call is
            // shown.
            var hasCheckedInAccount = CyberArkManager.CheckInAccount(Engine, Context, SelectedAccount.ID, out string errorMessage);

            if (hasCheckedInAccount)
            {
                UIManager.ShowMessage(MsgResources.AccountIsMarkedForCheckIn);
                var account = CyberArkManager.GetAccountExtended(Engine, Context, SelectedAccount.ID, Connection.CyberArkDashboard.CyberArkDomainSearchMethod, Connection.CyberArkDashboard.CyberArkDomainField, Connection.CyberArkDashboard.CyberArkDomainCustomField, false);

                SelectedAccount.LockedBy = account.LockedBy;
                SelectedAccount.CyberArkAccount.DisplayedActions = account.DisplayedActions;

                tvAccounts.ReloadData();
                SetControlStates();
            }
            else
            {
                UIManager.ShowErrorMessage(errorMessage);
            }
        }

        /// <summary>
        /// View.ConnectClicked
        /// </summary>
        /// <param name="sender"></param>
        [Action("ConnectClicked:")]
        private void ConnectClicked(NSObject sender)
        {
            // Connects with the account's default component; a selected account is required.
            ConnectPVWA(SelectedAccount.DefaultConnectionComponent);
        }

        /// <summary>
        /// View.ConnectHostClicked
        /// </summary>
        /// <param name="sender"></param>
        [Action("ConnectHostClicked:")]
        private void ConnectHostClicked(NSObject sender)
        {
            // The button and menu variants both connect to the host with the selected account.
            ConnectToHost();
        }

        /// <summary>
        /// View.ConnectHostMenuClicked
        /// </summary>
        /// <param name="sender"></param>
        [Action("ConnectHostMenuClicked:")]
        private void ConnectHostMenuClicked(NSObject sender)
        {
            ConnectToHost();
        }

        /// <summary>
        /// View.ConnectPSMClicked
        /// </summary>
        /// <param name="sender"></param>
        [Action("ConnectPSMClicked:")]
        private void ConnectPSMClicked(NSObject sender)
        {
            // Each PSM component name serves as both ID and label in the choice offered to the
            // user.
            var componentPSM = CyberArkDashboardManager.SelectComponent(Engine, psmServer.ComponentList.Select(c => (c, c)).ToArray());
            ConnectPSM(componentPSM);
        }

        /// <summary>
        /// View.ConnectPSMMenuClicked
        /// </summary>
        /// <param name="sender"></param>
        [Action("ConnectPSMMenuClicked:")]
        private void ConnectPSMMenuClicked(NSObject sender)
        {
            var componentPSM = CyberArkDashboardManager.SelectComponent(Engine, psmServer.ComponentList.Select(c => (c, c)).ToArray());
            ConnectPSM(componentPSM);
        }

        /// <summary>
        /// View.ConnectWithClicked
        /// </summary>
        [Action("ConnectWithClicked:")]
        private void ConnectWithClicked(NSObject sender)
        {
            // Unlike ConnectClicked, this passes null instead of the default component.
            ConnectPVWA(null);
        }

        /// <summary>
        /// View.LoginClicked
        /// </summary>
        /// <param name="sender"></param>
        [Action("LoginClicked:")]
        private void LoginClicked(NSObject sender)
        {
            // Logging in again rebuilds the safe menu, which also resets the search and may load
            // the default safe or favorites.
            Login();
            LoadSafesMenu();
        }

        /// <summary>
        /// View.LogoutClicked
        /// </summary>
        /// <param name="sender"></param>
        [Action("LogoutClicked:")]
        private void LogoutClicked(NSObject sender)
        {
            // Does nothing when not logged in.
            if (Token == null)
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.Login);

            try
            {
                // Logs off, then drops the accounts and the session. SetControlStates in the
                // finally block pushes the empty list to the table.
                CyberArkManager.Logoff(Context);
                loadedAccounts.Clear();
                Context = null;
                TokenIsEmpty = true;
                selectSafeButton.Title = UIResources.butSelectSafe;
            }
            finally
            {
                UIManager.HideWaitProgress();
                SetControlStates();
            }
        }

        /// <summary>
        /// View.OpenSIALauncher
        /// </summary>
        /// <param name="sender"></param>
        [Action("OpenSIALauncher:")]
        private void OpenSIALauncher(NSObject sender)
        {
            // Logs in only when the context is both invalid and null; an invalid non-null context
            // is passed on as it is. If login still produces no context, the launcher is not
            // shown.
            if (!CyberArkManager.IsContextValid(Context))
            {
                if (Context == null)
                {
                    Login();
                    if (Context == null)
                    {
                        return;
                    }
                }
            }

            // The selected account's address and username seed the launcher; without a selection,
            // empty strings are used.
            var vm = new CyberArkSiaLauncherViewModel(Engine, Context, ConnectionModel.Connection, SelectedAccount?.Address ?? string.Empty, SelectedAccount?.Username ?? string.Empty);
            // A connection is opened only when the dialog returns OK and produced a connection.
            // The log records the generated connection with a message naming its host.
            if (ViewLocator.ShowDialog(vm) == System.Windows.Forms.DialogResult.OK && vm.GeneratedConnection != null)
            {
                ConnectionManager.OpenConnection(Engine, vm.GeneratedConnection, new OpenConnectionParameter(OpenConnectionMode)
                {
                    LogConnectionOverride = vm.GeneratedConnection,
                    LogMessageOverride = $"Direct (SIA) connection to host : {vm.GeneratedConnection.Host}"
                });
            }
        }

        /// <summary>
        /// View.RefreshClicked
        /// </summary>
        /// <param name="sender"></param>
        [Action("RefreshClicked:")]
        private void RefreshClicked(NSObject sender)
        {
            // Reloads whatever the current menu choice stands for. A Browse choice prompts for a
            // safe again, and an empty choice does nothing.
            var safeResult = GetCurrentSafe(true);
            var safe = safeResult.Item1;
            var showAll = safeResult.Item2;
            var showFavorites = safeResult.Item3;
            if (safe == null && !showAll && !showFavorites)
            {
                return;
            }

            RefreshAccounts(showAll, showFavorites, safe?.SafeName);
        }

        /// <summary>
        /// acAccounts.RemoveFromFavorites
        /// </summary>
        [Action("RemoveFromFavorites:")]
        private void RemoveFromFavorites(NSObject sender)
        {
            // Legacy mode removes the local entry for Connection.Host; otherwise the favorite is
            // deleted on the server.
            if (UseLegacyFavorites)
            {
                CyberArkDashboardManager.RemoveFromFavorites(Connection.Host, SelectedAccount.CyberArkAccount);
            }
            else
            {
                CyberArkManager.DeleteFavoriteAccount(Engine, Context, SelectedAccount.CyberArkAccount);
            }

            // In the Favorites view, the account leaves the list at once. RefreshClicked then
            // reloads the current choice from its source anyway.
            if (currentSafeName == UIResources.lblFavorites)
            {
                loadedAccounts.Remove(SelectedAccount);
            }

            RefreshClicked(new NSObject());
            SetControlStates();
        }

        /// <summary>
        /// View.SelectSafeClicked
        /// </summary>
        /// <param name="sender"></param>
        [Action("SelectSafeClicked:")]
        private void SelectSafeClicked(NSObject sender)
        {
            // Opens the safe menu at (0, 24) relative to the sender button; when the sender is not
            // a button, null is passed as the view.
            safeMenu.PopUpMenu(null, new CGPoint(0, 24), sender as NSButton);
        }

        /// <summary>
        /// View.TableViewDoubleClick
        /// </summary>
        /// <param name="sender"></param>
        [Action("TableViewDoubleClick:")]
        private void TableViewDoubleClick(NSObject sender)
        {
            // Double-click connects with the default component, and only when an account is
            // selected and PVWA connect is allowed.
            if (SelectedAccount != null && ConnectionModel.CyberArkDashboard.AllowConnectPVWA)
            {
                ConnectPVWA(SelectedAccount.DefaultConnectionComponent);
            }
        }
        #endregion
    }
}
