/*
 * Runs a dialog for picking a password-safe account. RefreshData logs in through the reader if
 * needed, loads the managed accounts into accountCache and derives systemCache from them.
 * BuildSystemList fills acSystem with the systems that match the system search text, then clears
 * the selection. The selection observer on acSystem then calls BuildAccountList, which shows only
 * the chosen system's accounts that match the account search text. The account selection observer
 * turns the dialog's OK button on or off, and callers read SelectedSafeAccount after the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using System.Windows.Forms;

namespace Client
{
    /// <summary>
    /// Two-level picker: choosing a system filters the accounts, and OK is enabled only while an
    /// account is selected.
    /// </summary>
    [Register ("SelectBeyondTrustSafePasswordViewController")]
    public class SelectBeyondTrustSafePasswordViewController : BaseViewController
    {
        #region Constructors

        // Constructor with native handle
        public SelectBeyondTrustSafePasswordViewController (NativeHandle handle)
            : base (handle)
        {
        }

        // Constructor with coder
        [Export ("initWithCoder:")]
        public SelectBeyondTrustSafePasswordViewController (NSCoder coder)
            : base (coder)
        {
        }

        // Typed constructor from Engine
        public SelectBeyondTrustSafePasswordViewController (ConnectionEngine engine, BeyondTrustPasswordSafeConsoleReader reader)
            : base (engine, "SelectBeyondTrustSafePasswordView", NSBundle.MainBundle)
        {
            // The reader is the only data source: RefreshData uses it both to log in and to fetch
            // accounts.
            this.reader = reader;
        }

        #endregion

        private readonly BeyondTrustPasswordSafeConsoleReader reader;

        /// <summary>
        /// Null or empty means no filter; BuildAccountList and BuildSystemList test these backing
        /// fields directly.
        /// </summary>
        private string accountSearchString;
        private string systemSearchString;

        /// <summary>
        /// Both lists are rebuilt by RefreshData; the system list is derived from the accounts, one
        /// item per distinct SystemName.
        /// </summary>
        private readonly List<BeyondTrustPasswordSafeConsoleAccount> accountCache = new();
        private readonly List<BeyondTrustPasswordSafeConsoleManagedSystem> systemCache = new();

        /// <summary>
        /// Returns the account wrapped by the first selected row, or null when nothing is selected
        /// or the row is not an account model. The OK button, the double-click handler and the
        /// caller all depend on this null check.
        /// </summary>
        public BeyondTrustPasswordSafeConsoleAccount SelectedSafeAccount
        {
            get
            {
                if (acAccount.SelectedObjects == null || acAccount.SelectedObjects.Length == 0)
                {
                    return null;
                }

                return (acAccount.SelectedObjects[0] as BeyondTrustPasswordAccountModel)?.Account;
            }
        }

        [Export("accountSearchString")]
        private string AccountSearchString
        {
            get => accountSearchString;
            set
            {
                // The will/did pair notifies key-value observers and bindings of
                // accountSearchString that the value has changed.
                WillChangeValue("accountSearchString");
                accountSearchString = value;
                DidChangeValue("accountSearchString");
                // Each keystroke in the search field rebuilds the filtered list immediately.
                BuildAccountList();
            }
        }

        /// <summary>
        /// Same pattern as SelectedSafeAccount but for the system table; BuildAccountList reads it
        /// to decide which accounts to show.
        /// </summary>
        private BeyondTrustPasswordSafeConsoleManagedSystem SelectedSystem
        {
            get
            {
                if (acSystem.SelectedObjects == null || acSystem.SelectedObjects.Length == 0)
                {
                    return null;
                }

                return (acSystem.SelectedObjects[0] as BeyondTrustPasswordManagedSystemModel)?.System;
            }
        }

        [Export("systemSearchString")]
        private string SystemSearchString
        {
            get => systemSearchString;
            set
            {
                WillChangeValue("systemSearchString");
                systemSearchString = value;
                DidChangeValue("systemSearchString");
                // Rebuilding the system list also clears the system selection, so a new system
                // filter empties the account table as well.
                BuildSystemList();
            }
        }

        /// <summary>
        /// A cast rather than an as, so a mismatched view type throws InvalidCastException instead
        /// of returning null.
        /// </summary>
        public new SelectBeyondTrustSafePasswordView View => (SelectBeyondTrustSafePasswordView)base.View;

        [Outlet]
        private NSArrayController acAccount { get; set; }

        [Outlet]
        private NSArrayController acSystem { get; set; }

        [Outlet]
        private HeaderView hvHeader { get; set; }

        [Outlet]
        private NSTableView tvAccount { get; set; }

        #region Private Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Title = UIResources.gbBeyondTrustPasswordSafeSelectAccount;
            hvHeader.Image = ImageResources.SessionBeyondTrustPasswordSafeLarge;

            // Initial makes the handlers run once at registration, so the OK button state is set
            // before any user action.
            ObservingHandler.StartObserving(acSystem, "selectionIndexes", NSKeyValueObservingOptions.Initial, SystemSelectionIndexesChanged);
            ObservingHandler.StartObserving(acAccount, "selectionIndexes", NSKeyValueObservingOptions.Initial, AccountSelectionIndexesChanged);

            // Double-clicking an account closes the dialog like OK; see tvAccount_DoubleClick.
            tvAccount.DoubleClick += tvAccount_DoubleClick;

            RefreshData();
        }

        private void AccountSelectionIndexesChanged()
        {
            // Runs at registration and on every selection change, including the resets done by the
            // Build methods.
            DialogHost.OKButton.Enabled = SelectedSafeAccount != null;
        }

        private void BuildAccountList()
        {
            // The content is cleared before the null-system check, so deselecting a system empties
            // the account list.
            acAccount.Content = new NSMutableArray();

            if (SelectedSystem == null)
            {
                return;
            }

            // Accounts are tied to a system by name only, and SelectedSystem is re-read for each
            // element. Example: accounts A and B on "web" and C on "db"; selecting "web" keeps A
            // and B.
            BeyondTrustPasswordSafeConsoleAccount[] accounts = accountCache.Where(s => s.SystemName == SelectedSystem.SystemName).ToArray();

            // Example: the search text "ADM" keeps accounts named "admin" and "sysadm" but drops
            // "root".
            if (!string.IsNullOrEmpty(accountSearchString))
            {
                // Matching is a case-insensitive substring test on the account name.
                accounts = accounts.Where(s => s.Account.ToLower().Contains(AccountSearchString.ToLower())).ToArray();
            }

            var list = new List<BeyondTrustPasswordAccountModel>();

            foreach (BeyondTrustPasswordSafeConsoleAccount account in accounts)
            {
                list.Add(new BeyondTrustPasswordAccountModel(account));
            }

            // The models are wrapped in an NSArray so the controller can hold them, then appended
            // to the content that was just emptied.
            var tagsToAdd = NSArray.FromNSObjects(list.ToArray());
            acAccount.AddObjects(tagsToAdd);

            // Selection is reset after every rebuild, which also disables OK through the selection
            // observer.
            acAccount.SelectionIndexes = new NSIndexSet();
        }

        private void BuildSystemList()
        {
            acSystem.Content = new NSMutableArray();

            // With no cached systems, for example after a fetch that returned nothing, the system
            // table stays empty and the method stops before changing the selection.
            if (systemCache == null || systemCache.Count == 0)
            {
                return;
            }

            BeyondTrustPasswordSafeConsoleManagedSystem[] systems = systemCache.ToArray();

            if (!string.IsNullOrEmpty(systemSearchString))
            {
                // Same case-insensitive substring test as the account filter, applied to the
                // system name.
                systems = systems.Where(s => s.SystemName.ToLower().Contains(SystemSearchString.ToLower())).ToArray();
            }

            var list = new List<BeyondTrustPasswordManagedSystemModel>();

            foreach (BeyondTrustPasswordSafeConsoleManagedSystem system in systems)
            {
                list.Add(new BeyondTrustPasswordManagedSystemModel(system));
            }

            var tagsToAdd = NSArray.FromNSObjects(list.ToArray());
            acSystem.AddObjects(tagsToAdd);

            // Clearing the system selection triggers BuildAccountList, which empties the account
            // table.
            acSystem.SelectionIndexes = new NSIndexSet();
        }

        /// <summary>
        /// Reloads everything from the server, discarding both the current lists and the
        /// selections.
        /// </summary>
        [Action("butRefreshSystem_Click:")]
        private void butRefreshSystem_Click(NSObject sender)
        {
            RefreshData();
        }

        private void RefreshData()
        {
            // One login attempt is made if needed; a second failure aborts the dialog instead of
            // retrying.
            if (!reader.IsLoggedIn)
            {
                // Login is expected to update IsLoggedIn, which is checked again right after.
                reader.Login();
            }
            
            if (!reader.IsLoggedIn)
            {
                UIManager.ShowMessage(MsgResources.LoginToBeyondTrustPasswordSafeServerFailedMakeSureThatYourLoginInformationsAreCorrect);
                // The dialog closes with Abort before the caches are touched, so the earlier data
                // is left as it was.
                DialogHost.Close(DialogResult.Abort);
                return;
            }

            // The caches are cleared before the fetch so a null result leaves both lists empty
            // instead of stale.
            accountCache.Clear();
            systemCache.Clear();

            BeyondTrustPasswordSafeConsoleAccount[] accounts = reader.GetManagedAccounts();

            // A null result skips filling the caches, so the dialog shows empty tables rather than
            // failing.
            if (accounts != null && !(accounts.Length < 0))
            {
                accountCache.AddRange(accounts.ToList());
                // DistinctBy keeps the first SystemID seen for each system name, and accounts are
                // later matched by name, not by ID.
                systemCache.AddRange(accountCache.Select(x => new BeyondTrustPasswordSafeConsoleManagedSystem
                {
                    SystemName = x.SystemName,
                    SystemID = x.SystemID
                }).DistinctBy(s => s.SystemName));
            }

            // Rebuilding the system list clears its selection, which in turn rebuilds the account
            // list through the observer.
            BuildSystemList();
        }

        /// <summary>
        /// Every system selection change, including the reset at the end of BuildSystemList,
        /// rebuilds the account table from the cache.
        /// </summary>
        private void SystemSelectionIndexesChanged()
        {
            BuildAccountList();
        }

        private void tvAccount_DoubleClick(object sender, EventArgs e)
        {
            // A double-click with no account selected, such as on empty space, leaves the dialog
            // open.
            if (SelectedSafeAccount != null)
            {
                DialogHost.Close(DialogResult.OK);
            }
        }

        /// <summary>
        /// Each outlet is disposed and set to null after a null check, so a second call skips
        /// outlets that are already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acAccount != null)
            {
                acAccount.Dispose();
                acAccount = null;
            }

            if (acSystem != null)
            {
                acSystem.Dispose();
                acSystem = null;
            }

            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (tvAccount != null)
            {
                tvAccount.Dispose();
                tvAccount = null;
            }
        }

        #endregion

        /// <summary>
        /// Wraps an account in an NSObject so an NSArrayController can hold it; the exported
        /// accountName is the key the account table binds to.
        /// </summary>
        private class BeyondTrustPasswordAccountModel : NSObject
        {
            public BeyondTrustPasswordAccountModel(BeyondTrustPasswordSafeConsoleAccount account)
            {
                Account = account;
            }

            public BeyondTrustPasswordSafeConsoleAccount Account { get; private set; }

            // Expose this for binding
            [Export("accountName")]
            private string AccountName => Account.Account;
        }

        /// <summary>
        /// Wraps a derived system entry for acSystem; the exported systemName is the key the system
        /// table binds to, and it is also the only link to accounts.
        /// </summary>
        private class BeyondTrustPasswordManagedSystemModel : NSObject
        {
            public BeyondTrustPasswordManagedSystemModel(BeyondTrustPasswordSafeConsoleManagedSystem system)
            {
                this.System = system;
            }

            public BeyondTrustPasswordSafeConsoleManagedSystem System { get; private set; }

            // Expose this for binding
            [Export("systemName")]
            private string SystemName => this.System.SystemName;
        }
    }
}
