/*
 * Edits a vault's general settings in a grid loaded from a builder definition. The constructor
 * binds the widgets, translates them and fills them from the repository entity. Save later copies
 * the control values back onto that same entity. Nothing is written to the entity until Save
 * succeeds, and a blank name stops Save before any field is touched.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Gtk;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.ExtensionClasses;

namespace Client.Views.Management
{
    public partial class VaultGeneralSettingsView : Grid, ISettingPage
    {
        [Builder.Object]
        private readonly CheckButton ckAllowOffline;
        [Builder.Object]
        private readonly ComboBox cbVaultAccessRequestRole, cbTemplate;
        [Builder.Object]
        private readonly Entry txtRepositoryID, txtName;
        [Builder.Object]
        private readonly ListStore storeTemplate;
        [Builder.Object]
        private readonly SizeGroup sgTemplate;
        [Builder.Object]
        private readonly SpinButton sbSortPriority;
        [Builder.Object]
        private readonly TextView txtDescription;
        [Builder.Object]
        private readonly ComboBox cbContentType;

        private readonly RepositoryEntity repository;
        
        public VaultGeneralSettingsView(RepositoryEntity repository) : this (repository, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The grid's native widget is the builder object named after this class. Autoconnect must
        /// run before Translate and LoadDataInControls, because the Builder.Object fields stay null
        /// until it binds them.
        /// </summary>
        private VaultGeneralSettingsView(RepositoryEntity repository, Builder builder) : base(builder.GetRawOwnedObject(nameof(VaultGeneralSettingsView)))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);

            this.repository = repository;

            LoadDataInControls();
        }

        /// <summary>
        /// The chosen template is exposed only through this property; Save does not copy it onto
        /// the repository.
        /// </summary>
        public Connection Template => cbTemplate.GetSelectedValue<Connection>();

        public bool Save()
        {
            // A name made only of whitespace counts as missing, so Save returns false and leaves
            // the entity unchanged.
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            repository.Name = txtName.Text;
            repository.RepositorySettings.SortPriority = sbSortPriority.ValueAsInt;
            repository.Description = txtDescription.Buffer.Text;
            repository.IsAllowedOffline = ckAllowOffline.Active;
            repository.RepositorySettings.VaultAllowAccessRequestRole = cbVaultAccessRequestRole.GetSelectedValue<VaultAllowAccessRequestRole>();
            repository.RepositorySettings.VaultContentType = cbContentType.GetSelectedValue<VaultContentType>();

            return true;
        }

        void OnTextInserted(object sender, InsertTextArgs args)
        {
            if (this.txtDescription.Buffer.Text.Length > 256)
                this.txtDescription.Buffer.Text = this.txtDescription.Buffer.Text.Remove(this.txtDescription.Buffer.CursorPosition - args.NewText.Length, args.NewText.Length);
        }

        /// <summary>
        /// Compares against the role stored on the repository settings, not the one currently
        /// selected in the combo box.
        /// </summary>
        bool IsCurrentAccessRequestRole(VaultAllowAccessRequestRole value)
        {
            return value == repository.RepositorySettings.VaultAllowAccessRequestRole;
        }
    }
}
