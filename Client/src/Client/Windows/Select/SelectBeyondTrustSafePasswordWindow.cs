/*
 * Modal dialog that lets the user pick a BeyondTrust Password Safe managed account in two steps:
 * first a managed system, then one of the accounts that belong to it. The constructor logs the
 * reader in if needed, loads accounts and systems once into two in-memory lists, and fills the
 * system store. Choosing a system rebuilds the account store from the cached accounts, matched by
 * system name. Each list sits behind a filter driven by its own search entry, and the OK button is
 * enabled only while an account is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using Menu = Gtk.Menu;

namespace Client.Windows.Select
{
    public class SelectBeyondTrustSafePasswordWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indexes in storeSystem: the display name, then the managed system object that the
        /// filter and selection read back.
        /// </summary>
        private const int SYSTEM_MODEL_NAME = 0;
        private const int SYSTEM_MODEL_VALUE = 1;

        /// <summary>
        /// Column indexes in storeAccount: the account name, the platform, then the account object
        /// itself.
        /// </summary>
        private const int ACCOUNT_MODEL_NAME = 0;
        private const int ACCOUNT_MODEL_PLATFORM = 1;
        private const int ACCOUNT_MODEL_VALUE = 2;

        [Builder.Object] private readonly Button butOk;

        [Builder.Object] private readonly Entry txtSearchAccount;
        [Builder.Object] private readonly Entry txtSearchSystem;
        [Builder.Object] private readonly TreeView treeAccount;
        [Builder.Object] private readonly TreeView treeSystem;
        [Builder.Object] private readonly TreeModelFilter filterAccount;
        [Builder.Object] private readonly TreeModelFilter filterSystem;
        [Builder.Object] private readonly ListStore storeAccount;
        [Builder.Object] private readonly ListStore storeSystem;

        private readonly BeyondTrustPasswordSafeConsoleReader reader;
        /// <summary>
        /// Caches filled at construction and replaced wholesale on refresh; both stores are rebuilt
        /// from these rather than by querying the reader again.
        /// </summary>
        private readonly List<BeyondTrustPasswordSafeConsoleAccount> loadedPasswordSafeAccounts = [];
        private readonly List<BeyondTrustPasswordSafeConsoleManagedSystem> loadedPasswordSafeManagedSystems = [];

        public SelectBeyondTrustSafePasswordWindow(BeyondTrustPasswordSafeConsoleReader reader) : this(reader, BuilderHelper.CreateBuilder())
        {
        }

        private SelectBeyondTrustSafePasswordWindow(BeyondTrustPasswordSafeConsoleReader reader, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectBeyondTrustSafePasswordWindow)))
        {
            // Autoconnect binds the builder's widgets to the Builder.Object fields, so it must run
            // before any of them is touched below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.reader = reader;

            // Initialize search entries
            txtSearchAccount.PlaceholderText = Daldevel.RemoteDesktopManager.Properties.UIResources.lblSearch + "...";
            txtSearchSystem.PlaceholderText = Daldevel.RemoteDesktopManager.Properties.UIResources.lblSearch + "...";

            // Set up filter functions
            filterAccount.VisibleFunc = (model, iter) =>
            {
                var value = model.GetValue(iter, ACCOUNT_MODEL_VALUE) as BeyondTrustPasswordSafeConsoleAccount;
                if (value == null)
                {
                    return false;
                }
                return value.Account.Contains(txtSearchAccount.Text, StringComparison.OrdinalIgnoreCase);
            };

            // Same rule for systems; because case is ignored, the search 'web' keeps a system
            // named 'WebServer01'.
            filterSystem.VisibleFunc = (model, iter) =>
            {
                var value = model.GetValue(iter, SYSTEM_MODEL_VALUE) as BeyondTrustPasswordSafeConsoleManagedSystem;
                if (value == null)
                {
                    return false;
                }
                return value.SystemName.Contains(txtSearchSystem.Text, StringComparison.OrdinalIgnoreCase);
            };

            // Load initial data
            try
            {
                // Login is attempted only when needed, and the state is checked again afterwards;
                // if login still failed, the dialog answers Reject and the constructor stops
                // before filling any list.
                if (!this.reader.IsLoggedIn)
                {
                    this.reader.Login();
                }

                if (!this.reader.IsLoggedIn)
                {
                    Respond(ResponseType.Reject);
                    return;
                }

                // Load Managed Accounts
                loadedPasswordSafeAccounts.AddRange(this.reader.GetManagedAccounts());
                // This return leaves the constructor, so with no managed accounts the systems are
                // neither loaded nor listed.
                if (loadedPasswordSafeAccounts.IsNullOrEmpty()) {
                    return;
                }

                // Load Managed Systems
                loadedPasswordSafeManagedSystems.AddRange(this.reader.GetManagedSystems());
            }
            catch (Exception ex)
            {
                // A failed call is only logged; the system list is still built from whatever was
                // loaded before the failure.
                LogManager.LogSilentError(ex);
            }

            BuildSystemList();
        }

        // --- Properties ---
        public BeyondTrustPasswordSafeConsoleAccount SelectedSafeAccount
        {
            get
            {
                if (!treeAccount.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }
                return model.GetValue(iter, ACCOUNT_MODEL_VALUE) as BeyondTrustPasswordSafeConsoleAccount;
            }
        }

        private BeyondTrustPasswordSafeConsoleManagedSystem SelectedSystem
        {
            get
            {
                if (!treeSystem.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }
                return model.GetValue(iter, SYSTEM_MODEL_VALUE) as BeyondTrustPasswordSafeConsoleManagedSystem;
            }
        }

        // --- Methods ---
        private void BuildAccountList()
        {
            // The account store is always emptied first, so the account list stays blank while no
            // system is selected.
            storeAccount.Clear();
            
            if (SelectedSystem == null)
            {
                return;
            }

            // Accounts are matched to the selected system by equal SystemName.
            foreach (var account in loadedPasswordSafeAccounts.Where(s => s.SystemName == SelectedSystem.SystemName))
            {
                storeAccount.AppendValues(account.Account, account.Platform, account);
            }
            filterAccount.Refilter();
        }

        private void BuildSystemList()
        {
            storeSystem.Clear();

            foreach (var system in loadedPasswordSafeManagedSystems)
            {
                storeSystem.AppendValues(system.SystemName, system);
            }
            filterSystem.Refilter();
        }

        // --- Event Handlers ---
        private void OnRefreshSystem(object sender, EventArgs args)
        {
            try
            {
                // Both lists are fetched before either cache is cleared, so an exception from the
                // reader leaves the previous data in place.
                var accounts = reader.GetManagedAccounts();
                var systems = reader.GetManagedSystems();
                loadedPasswordSafeAccounts.Clear();
                loadedPasswordSafeAccounts.AddRange(accounts);
                loadedPasswordSafeManagedSystems.Clear();
                loadedPasswordSafeManagedSystems.AddRange(systems);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }

            // Systems are rebuilt first, and then the accounts for whichever system is selected
            // after that rebuild.
            BuildSystemList();
            BuildAccountList();
        }

        private void OnSearchAccountChange(object sender, EventArgs args)
        {
            filterAccount.Refilter();
        }

        private void OnSearchSystemChange(object sender, EventArgs args)
        {
            filterSystem.Refilter();
        }

        private void OnSelectedAccountChanged(object sender, EventArgs args)
        {
            // OK is enabled only while an account row is selected.
            butOk.Sensitive = SelectedSafeAccount != null;
        }

        private void OnSelectedSystemChanged(object sender, EventArgs args)
        {
            BuildAccountList();
        }

        private void OnSelectAccount(object sender, RowActivatedArgs args)
        {
            // Activating a row accepts the dialog only when an account is actually selected.
            if (SelectedSafeAccount != null)
            {
                Respond(ResponseType.Ok);
            }
        }
    }
}
