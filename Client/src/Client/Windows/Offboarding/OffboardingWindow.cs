/*
 * Shows a confirmation dialog for deleting a user. When offboarding is supported, it also collects
 * options for moving that user's vault into a new shared vault. The constructor loads the UI
 * definition, fills in the user's picture, display name and a default vault name, then sets which
 * controls are visible. The owner list lives in the flow box itself: OnAddVaultOwner rewrites it
 * and the owner properties read it back. OnDelete validates the vault name and closes with Ok,
 * after which the caller reads TransferUserVault, VaultName and the owner lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.Offboarding
{
    public class OffboardingWindow : BaseModalDialog
    {
        [Gtk.Builder.ObjectAttribute] private readonly Gtk.Box boxTransferUserVault;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.CheckButton chkTransferUserToSharedVault;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.ComboBox cbSelectVaultOwner;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtVaultName;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.FlowBox fbSelectedVaultOwners;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.Image imgHeader;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.Image imgUser;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblUsername;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblConfirmation;

        private readonly bool isOffBoardingSupported;

        private readonly UserEntity userEntity;

        /// <summary>
        /// Read once, when the window is built, from whichever engine is current in the UI; both
        /// the owner browser and the name check use it.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource = EngineCurrencyManager.CurrentUIEngine.DataSource;

        public OffboardingWindow(UserEntity userEntity, bool isOffboardingSupported) : this(userEntity, isOffboardingSupported, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must run first because it fills the builder-bound fields and hooks the named
        /// signal handlers, and every line after it uses those fields.
        /// </summary>
        private OffboardingWindow(UserEntity userEntity, bool isOffboardingSupported, Gtk.Builder builder) : base(builder.GetRawOwnedObject("OffboardingWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.isOffBoardingSupported = isOffboardingSupported;
            this.userEntity = userEntity;

            imgUser.Pixbuf = (Gdk.Pixbuf)this.userEntity.LargeImage;
            lblUsername.Text = this.userEntity.Display;
            lblConfirmation.Text = String.Format(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAreYouSureToDeleteX, ":");

            // The default vault name is the user's security name, a space, then the localized
            // user-vault label.
            txtVaultName.Text = this.userEntity.UserSecurity.Name + " " + UIResources.gbUserVault;

            SetControlStates();
        }

        public bool TransferUserVault => this.chkTransferUserToSharedVault.Active;

        public string VaultName => txtVaultName.Text;

        /// <summary>
        /// Built from the flow box on every read, so it reflects the owners currently shown; it
        /// expects each child to be a VaultOwnerFlowBoxListItem, as OnAddVaultOwner adds.
        /// </summary>
        public List<Guid> VaultOwnerUsersAndRolesIDs => fbSelectedVaultOwners.Children
            .Cast<VaultOwnerFlowBoxListItem>()
            .Select(widget => widget.UserRoleItem.ID)
            .ToList();

        public List<string> VaultOwnerUsersAndRoles => fbSelectedVaultOwners.Children
            .Cast<VaultOwnerFlowBoxListItem>()
            .Select(widget => widget.UserRoleItem.Name.ToString())
            .ToList();
        
        private void OnAddVaultOwner(object sender, EventArgs args)
        {
            using (SecurityRoleBrowserWindow dialog = new SecurityRoleBrowserWindow(this.dataSource.Engine))
            {
                // Passes the current owner IDs as strings so the browser opens with them already
                // selected.
                dialog.LoadUserRolesToSelection(this.VaultOwnerUsersAndRolesIDs.Select(uid => uid.ToString()).ToArray());

                if (dialog.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return;
                }

                // On Ok the dialog's selection replaces the whole owner list rather than adding to
                // it, so owners cleared in the browser are dropped.
                fbSelectedVaultOwners.ClearWidgets();

                foreach (BaseGrantPermissionWindow.UserRoleItem item in dialog.Selection)
                {
                    fbSelectedVaultOwners.Add(new VaultOwnerFlowBoxListItem(item));
                }
            }
        }

        private void OnDelete(object sender, EventArgs args)
        {
            // A name is only required when a transfer is requested; an empty or whitespace-only
            // name shows an error and keeps the dialog open.
            if (this.TransferUserVault && string.IsNullOrWhiteSpace(this.VaultName))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return;
            }

            if (this.TransferUserVault)
            {
                // A name that a repository already uses also keeps the dialog open; the second
                // argument is a newly generated ID.
                if (dataSource.Context.RepositoryNameExists(this.VaultName, Guid.NewGuid().ToString()))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheRepositoryAlreadyExists);
                    return;
                }
            }

            Respond(Gtk.ResponseType.Ok);
        }

        /// <summary>
        /// Signal handler form, so that toggling the checkbox can re-run the same visibility rules.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void SetControlStates()
        {
            this.chkTransferUserToSharedVault.Visible = this.isOffBoardingSupported;
            // The vault options box shows only when offboarding is supported and the transfer
            // checkbox is ticked; for example, supported but unchecked hides the box while the
            // checkbox stays visible.
            this.boxTransferUserVault.Visible = this.isOffBoardingSupported && this.chkTransferUserToSharedVault.Active;
        }
    }
}
