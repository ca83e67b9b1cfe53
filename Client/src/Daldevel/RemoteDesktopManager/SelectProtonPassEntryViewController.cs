/*
 * Lets the user pick one account entry from a Proton Pass vault, using credentials passed in at
 * construction. RefreshData fetches the vaults through ProtonPassManager, filters them by the
 * vault filter and fills the vault array controller. A key-value observer on that controller's
 * selection then rebuilds the account list for the chosen vault through RefreshDataSourceAccounts.
 * Both filter properties are bound by key and debounced by one-shot timers, so typing triggers a
 * refresh only after a short pause. OK is accepted only while an account is selected, and the
 * caller reads it from CurrentAccount.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using PasswordManagerAccess.ProtonPass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Daldevel.RemoteDesktopManager;

[Register(nameof(SelectProtonPassEntryViewController))]
public partial class SelectProtonPassEntryViewController : BaseViewController
{
    public SelectProtonPassEntryViewController(ObjCRuntime.NativeHandle handle) : base(handle) { }

    [Export("initWithCoder:")]
    public SelectProtonPassEntryViewController(NSCoder coder) : base(coder) { }

    #region Members variables

    /// <summary>
    /// Text that account names, emails or usernames must contain, case-insensitively; null or empty
    /// shows every account of the selected vault.
    /// </summary>
    private string accountFilter;
    /// <summary>
    /// One-shot 250 ms timer created in AwakeFromNib; setting AccountFilter restarts it, so rapid
    /// edits produce a single account refresh.
    /// </summary>
    private System.Timers.Timer accountFilterTimer;
    private readonly SortableBindingList<Account> currentManagedAccounts = new SortableBindingList<Account>();
    private readonly SortableBindingList<Vault> currentManagedVaults = new SortableBindingList<Vault>();
    /// <summary>
    /// Credentials handed unchanged to ProtonPassManager.GetVaults on every refresh, including
    /// refreshes triggered by the vault filter.
    /// </summary>
    private readonly string extraPassword;
    private readonly string password;
    private bool newLoad = true;
    /// <summary>
    /// Text that vault names or descriptions must contain; a change refetches the vaults instead of
    /// filtering an already loaded list.
    /// </summary>
    private string vaultFilter;
    private System.Timers.Timer vaultFilterTimer;
    private readonly string username;

    #endregion

    #region Constructors

    public SelectProtonPassEntryViewController(ConnectionEngine engine, string username, string password, string extraPassword) : base(engine, nameof(SelectProtonPassEntryView), NSBundle.MainBundle)
    {
        this.username = username;
        this.password = password;
        this.extraPassword = extraPassword;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Unwraps the Account from the first selected row of the accounts controller; null when
    /// nothing is selected.
    /// </summary>
    public Account CurrentAccount => acAccounts.SelectedObjects.Length < 1 ? null : (acAccounts.SelectedObjects[0] as ProtonPassAccountModel).ProtonAccount;
    public Vault CurrentVault => acVaults.SelectedObjects.Length < 1 ? null : (acVaults.SelectedObjects[0] as ProtonPassVaultModel).ProtonVault;
    /// <summary>
    /// Exported so a nib control can bind to the key, with Will/DidChangeValue notifying that
    /// binding. Stop followed by Start restarts the 250 ms countdown, so three letters typed 100 ms
    /// apart give one refresh 250 ms after the last.
    /// </summary>
    [Export("accountFilter")]
    private string AccountFilter
    {
        get => accountFilter;
        set
        {
            WillChangeValue("accountFilter");
            accountFilter = value;
            DidChangeValue("accountFilter");
            accountFilterTimer.Stop();
            accountFilterTimer.Start();
        }
    }
    public new SelectProtonPassEntryView View => (SelectProtonPassEntryView)base.View;
    /// <summary>
    /// Same debounce as AccountFilter, but its timer reloads the vaults from ProtonPassManager
    /// instead of only refiltering accounts.
    /// </summary>
    [Export("vaultFilter")]
    private string VaultFilter
    {
        get => vaultFilter;
        set
        {
            WillChangeValue("vaultFilter");
            vaultFilter = value;
            DidChangeValue("vaultFilter");
            vaultFilterTimer.Stop();
            vaultFilterTimer.Start();
        }
    }

    #endregion

    #region Overrides

    public override void AwakeFromNib()
    {
        base.AwakeFromNib();

        // Common view initializations

        hvHeader.Title = UIResources.lblSelectProtonPassEntry;
        hvHeader.Image = ImageResources.GetSvgLargeImage("ProtonPass");

        // The timers must exist before either filter setter runs, because the setters call Stop
        // and Start on them.
        vaultFilterTimer = new System.Timers.Timer(250) { AutoReset = false };
        vaultFilterTimer.Elapsed += VaultFilterTimerElapsed;

        accountFilterTimer = new System.Timers.Timer(250) { AutoReset = false };
        accountFilterTimer.Elapsed += AccountFilterTimerElapsed;

        Refresh(this);

        // Makes the account list follow the vault selection; the Initial option asks key-value
        // observing for one notification right at registration as well.
        ObservingHandler.StartObserving(acVaults, "selectionIndexes", NSKeyValueObservingOptions.Initial, RefreshDataSourceAccounts);
    }

    /// <summary>
    /// Lets the base checks run first, then refuses to close with an error message while no account
    /// row is selected.
    /// </summary>
    public override bool OnBeforeOKClick()
    {
        if (!base.OnBeforeOKClick())
        {
            return false;
        }

        if (CurrentAccount is null)
        {
            UIManager.ShowErrorMessage(MsgResources.AtLeastOneEntryMustBeSelected);
            return false;
        }

        return true;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Elapsed is raised on a thread-pool thread, so the account refresh, which touches array
    /// controllers, is passed to ThreadManager.Invoke rather than run here.
    /// </summary>
    private void AccountFilterTimerElapsed(object sender, ElapsedEventArgs args)
    {
        accountFilterTimer.Stop();
        ThreadManager.Invoke(() => RefreshDataSourceAccounts());
    }

    /// <summary>
    /// Shows a wait indicator and awaits the vault list. It keeps vaults whose name or description
    /// contains the filter, ignoring case, so the filter "work" keeps a vault named "Work Servers".
    /// It then replaces the vault rows, selects the first and rebuilds the accounts. Any exception
    /// shows a generic error and closes the dialog, and the finally block hides the indicator on
    /// both paths.
    /// </summary>
    public async void RefreshData()
    {
        try
        {
            UIManager.ShowWaitProgress(MsgResources.LoadingAccountList);

            var vaults = await ProtonPassManager.GetVaults(username, password, extraPassword);

            // When no vaults come back, the existing rows and selection are left as they were.
            if (!ArrayUtils.IsNullOrEmpty(vaults))
            {
                var filteredVaults = new List<Vault>();

                if (!string.IsNullOrEmpty(vaultFilter))
                {
                    foreach (var vault in vaults)
                    {
                        if (vault.Info.Name.Contains(vaultFilter, StringComparison.OrdinalIgnoreCase) || vault.Info.Description.Contains(vaultFilter, StringComparison.OrdinalIgnoreCase))
                        {
                            filteredVaults.Add(vault);
                        }
                    }
                }
                else
                {
                    filteredVaults.AddRange(vaults);
                }

                acVaults.Clear();
                acVaults.AddRange(filteredVaults.Select(x => new ProtonPassVaultModel(x)).ToArray());

                // Selecting index 0 makes the first vault current before the accounts are rebuilt
                // from it.
                acVaults.SelectionIndex = 0;

                RefreshDataSourceAccounts();
            }
        }
        catch (Exception)
        {
            UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured);
            DialogHost.Close();
        }
        finally
        {
            UIManager.HideWaitProgress();
        }
    }

    /// <summary>
    /// With no vault selected it clears the account list and returns early.
    /// </summary>
    private void RefreshDataSourceAccounts()
    {
        var vault = CurrentVault;

        if (vault == null)
        {
            acAccounts.Clear();
            return;
        }

        var filter = new List<Account>();

        // Matches on name, email or username, ignoring case, so the filter "admin" keeps an
        // account whose username is "Admin01" even when its name and email differ.
        if (!string.IsNullOrEmpty(accountFilter))
        {
            foreach (var account in vault.Accounts)
            {
                if (account.Name.Contains(accountFilter, StringComparison.OrdinalIgnoreCase) || account.Email.Contains(accountFilter, StringComparison.OrdinalIgnoreCase) ||
                    account.Username.Contains(accountFilter, StringComparison.OrdinalIgnoreCase))
                {
                    filter.Add(account);
                }
            }
        }
        else
        {
            filter.AddRange(vault.Accounts);
        }

        // Rows are replaced wholesale and the first is selected, so the previous account choice is
        // not kept across vault or filter changes.
        acAccounts.Clear();
        acAccounts.AddRange(filter.Select(x => new ProtonPassAccountModel(x)).ToArray());
        acAccounts.SelectionIndex = 0;
    }

    /// <summary>
    /// Runs once the vault filter has been idle for 250 ms and restarts the full asynchronous load
    /// through the Refresh action.
    /// </summary>
    private void VaultFilterTimerElapsed(object sender, ElapsedEventArgs args)
    {
        vaultFilterTimer.Stop();
        ThreadManager.Invoke(() => Refresh(this));
    }

    #endregion

    #region Actions

    /// <summary>
    /// Also reachable as a nib action; it ignores the sender and delegates to RefreshData.
    /// </summary>
    [Action("Refresh:")]
    private void Refresh(NSObject sender)
    {
        RefreshData();
    }

    /// <summary>
    /// Acts as a press of the dialog's OK button; with no DialogHost nothing happens.
    /// </summary>
    [Action("SelectAccountDoubleClick:")]
    private void SelectAccountDoubleClick(NSObject sender)
    {
        DialogHost?.OKButton.PerformClick(this);
    }

    #endregion

    /// <summary>
    /// Wraps an Account as an NSObject so the array controller's bindings can read the exported
    /// email, name and username keys.
    /// </summary>
    private class ProtonPassAccountModel : NSObject
    {
        #region Constructors

        public ProtonPassAccountModel(Account protonAccount)
        {
            ProtonAccount = protonAccount;
        }

        #endregion

        #region Properties

        [Export("email")]
        public string Email => ProtonAccount.Email;
        [Export("name")]
        public string Name => ProtonAccount.Name;
        public Account ProtonAccount { get; set; }
        [Export("username")]
        public string Username => ProtonAccount.Username;

        #endregion

    }

    /// <summary>
    /// Wraps a Vault for binding; vaultName and description are read from the vault's Info.
    /// </summary>
    private class ProtonPassVaultModel : NSObject
    {
        #region Constructors

        public ProtonPassVaultModel(Vault protonVault)
        {
            ProtonVault = protonVault;
        }

        #endregion

        #region Properties

        [Export("description")]
        public string Description => ProtonVault.Info.Description;
        public Vault ProtonVault { get; set; }
        [Export("vaultName")]
        public string VaultName => ProtonVault.Info.Name;

        #endregion
    }
}

partial class SelectProtonPassEntryViewController
{
    [Outlet]
    private NSArrayController acAccounts { get; set; }

    [Outlet]
    private NSArrayController acVaults { get; set; }

    [Outlet]
    private HeaderView hvHeader { get; set; }

    /// <summary>
    /// Disposes each outlet and clears it; the null checks make a second call do nothing.
    /// </summary>
    private void ReleaseDesignerOutlets()
    {
        if (acAccounts != null)
        {
            acAccounts.Dispose();
            acAccounts = null;
        }

        if (acVaults != null)
        {
            acVaults.Dispose();
            acVaults = null;
        }

        if (hvHeader != null)
        {
            hvHeader.Dispose();
            hvHeader = null;
        }
    }
}
