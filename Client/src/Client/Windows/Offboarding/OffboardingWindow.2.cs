/*
 * Confirms deleting a user in a modal dialog and can also move that user's vault into a shared
 * vault with a chosen name and owners. The constructor binds the builder widgets, shows the user's
 * details and sets which widgets are visible. Adding owners opens a role browser and replaces the
 * owner flow box with what was picked. Delete checks the vault name only when a transfer is
 * chosen, then responds Ok. After that, callers read TransferUserVault, VaultName and the owner
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources.KeePass;
using Daldevel.RemoteDesktopManager.Business.DataSources.NoSQL;
using Daldevel.RemoteDesktopManager.Business.DataSources.SQLServer;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Offboarding;

public class OffboardingWindow : BaseModalDialog
{
    /// <summary>
    /// Creates a new builder and passes it to the private constructor, which loads the
    /// OffboardingWindow object from it.
    /// </summary>
    public OffboardingWindow(UserEntity userEntity, bool isOffboardingSupported) : this(userEntity, isOffboardingSupported, Client.Helpers.BuilderHelper.CreateBuilder())
    {
    }

    [UI] private readonly CheckButton chkTransferUserToSharedVault = null;
    [UI] private readonly Box boxTransferUserVault = null;
    [UI] private readonly ComboBox cbSelectVaultOwner = null;
    [UI] private readonly Entry txtVaultName = null;
    [UI] private readonly FlowBox fbSelectedVaultOwners = null;
    [UI] private readonly Gtk.Image imgHeader = null;
    [UI] private readonly Gtk.Image imgUser = null;
    [UI] private readonly Label lblUsername = null;
    [UI] private readonly Label lblConfirmation = null;

    private readonly bool _isOffBoardingSupported;
    /// <summary>
    /// Taken from the current UI engine when the window is built. It is used for the owner browser
    /// and for the name check.
    /// </summary>
    private readonly BaseConnectionDataSource _dataSource = EngineCurrencyManager.CurrentUIEngine.DataSource;

    private readonly UserEntity _userEntity;

    private OffboardingWindow(UserEntity userEntity, bool isOffboardingSupported, Builder builder) : base(builder.GetRawOwnedObject("OffboardingWindow"))
    {
        // Must run before any [UI] field is used, because those fields stay null until Autoconnect
        // fills them.
        builder.Autoconnect(this);

        //Localization of the UI
        Client.Helpers.BuilderHelper.Translate(this);
        _isOffBoardingSupported = isOffboardingSupported;
        _userEntity = userEntity;
        imgUser.Pixbuf = (Pixbuf)_userEntity.LargeImage;
        lblUsername.Text = _userEntity.Display;
        lblConfirmation.Text = string.Format(UIResources.lblAreYouSureToDeleteX, ":");
        // The default name is the user's security name, a space, then the user-vault resource
        // text.
        txtVaultName.Text = $"{_userEntity.UserSecurity.Name} {UIResources.gbUserVault}";

        SetControlStates();
    }

    public bool TransferUserVault => chkTransferUserToSharedVault.Active;
    public string VaultName => txtVaultName.Text;

    /// <summary>
    /// The Cast throws if any flow box child is not a VaultOwnerFlowBoxListItem. IDs come out in
    /// the order of the children.
    /// </summary>
    public List<Guid> VaultOwnerUsersAndRolesIDs =>
        fbSelectedVaultOwners.Children.Cast<Views.Controls.VaultOwnerFlowBoxListItem>().Select(widget => widget.UserRoleItem.ID).ToList();

    public List<string> VaultOwnerUsersAndRoles =>
        fbSelectedVaultOwners.Children.Cast<Views.Controls.VaultOwnerFlowBoxListItem>().Select(widget => widget.UserRoleItem.Name.ToString()).ToList();

    /// <summary>
    /// The browser is given the user being deleted in one list and the current owner IDs in the
    /// other.
    /// </summary>
    private void OnAddVaultOwner(object sender, EventArgs args)
    {
        using SecurityRoleBrowserWindow window = new(_dataSource.Engine,
                [
                    _userEntity.ID
                ],
                VaultOwnerUsersAndRolesIDs
            );

        if (window.Run() != (int)ResponseType.Ok)
        {
            return;
        }

        // The box is cleared only after Ok, so Cancel keeps the earlier owners. The new selection
        // replaces the old list rather than adding to it.
        fbSelectedVaultOwners.ClearWidgets();

        foreach (var item in window.Selection)
        {
            fbSelectedVaultOwners.Add(new Client.Views.Controls.VaultOwnerFlowBoxListItem(item));
        }
    }

    private void OnDelete(object sender, EventArgs args)
    {
        // A blank or whitespace name is rejected before the repository lookup runs.
        if (TransferUserVault && String.IsNullOrWhiteSpace(VaultName))
        {
            UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
            return;
        }

        if (TransferUserVault)
        {
            // A newly generated Guid string is passed along with the name. If the name is found,
            // the dialog stays open.
            if (_dataSource.Context.RepositoryNameExists(VaultName, Guid.NewGuid().ToString()))
            {
                UIManager.ShowErrorMessage(MsgResources.TheRepositoryAlreadyExists);
                return;
            }
        }

        // This point is reached only when every check passes.
        Respond(ResponseType.Ok);
    }

    private void SetControlStates(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void SetControlStates()
    {
        chkTransferUserToSharedVault.Visible = _isOffBoardingSupported;
        // The options box shows only when offboarding is supported and the checkbox is ticked.
        boxTransferUserVault.Visible = _isOffBoardingSupported && chkTransferUserToSharedVault.Active;
    }
}
