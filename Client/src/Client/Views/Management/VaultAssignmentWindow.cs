/*
 * Modal dialog that hosts a users-and-groups page for one vault, with the vault name shown.
 * Clicking OK saves that page, which writes the vault's user and role assignments straight to the
 * data source, and then closes the dialog with an Ok response.
 */
using System;
using Gtk;
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using UI = Gtk.Builder.ObjectAttribute;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Client.Views.Management
{
    public class VaultAssignmentWindow : BaseModalDialog
    {
        [UI] private readonly Box mainBox = null;

        private readonly VaultUsersAndUserGroupsSettingsView settingsView;

        public VaultAssignmentWindow(RepositoryEntity repository, BaseConnectionDataSource dataSource)
            : this(repository, dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private VaultAssignmentWindow(RepositoryEntity repository, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("VaultAssignmentWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            settingsView = new VaultUsersAndUserGroupsSettingsView(repository, dataSource);
            this.mainBox.Add(settingsView);
        }

        /// <summary>
        /// The page's Save result is not checked; the dialog always responds Ok and hides after it.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            settingsView.Save();
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
