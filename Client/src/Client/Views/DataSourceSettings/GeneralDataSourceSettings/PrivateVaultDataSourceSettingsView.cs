/*
 * Shows a data source's private vault options as five check boxes and copies them back on save.
 * The public constructor creates a builder and hands it to the private one. That constructor binds
 * the widgets, translates them and fills the boxes from the data source's edit settings. Save
 * later writes the box states into the settings object it is given.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Resources;
using Gtk;
using Button = Gtk.Button;

namespace Client.Views.DataSourceSettings.GeneralDataSourceSettings
{
    public class PrivateVaultDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        #pragma warning disable CS0649

        [Builder.Object]
        private readonly CheckButton chkAllowPrivateVault;
        [Builder.Object]
        private readonly CheckButton chkAllowCredentialRepositoryInPrivateVault;
        [Builder.Object]
        private readonly CheckButton chkIncludePrivateVaultLogs;
        [Builder.Object]
        private readonly CheckButton chkAllowMacroScriptToolUsageFromPrivateVault;
        [Builder.Object]
        private readonly CheckButton chkDisableUserVaultExport;

        #pragma warning disable CS0169

        public PrivateVaultDataSourceSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        { }

        private PrivateVaultDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(PrivateVaultDataSourceSettingsView)))
        {
            // Autoconnect fills the Builder.Object fields, so it has to run before any check box
            // below is read or set.
            builder.Autoconnect(this);
            this.Translate();

            var settings = dataSource.GetEditDataSourceSettings();

            // The stored flag disables the vault while the box allows it, so the value is
            // inverted: DisablePrivateVault true shows the box cleared.
            this.chkAllowPrivateVault.Active = !settings.DisablePrivateVault;
            this.chkAllowCredentialRepositoryInPrivateVault.Active = settings.AllowCredentialRepositoryInPrivateVault;
            this.chkIncludePrivateVaultLogs.Active = settings.IncludePrivateVaultLogs;
            this.chkAllowMacroScriptToolUsageFromPrivateVault.Active = settings.AllowMacroScriptToolUsageFromPrivateVault;
            this.chkDisableUserVaultExport.Active = settings.DisableUserVaultExport;
        }

        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings settings)
        {
            // Inverted again to match the load step, so a checked box stores DisablePrivateVault
            // false.
            settings.DisablePrivateVault = !this.chkAllowPrivateVault.Active;

            settings.AllowCredentialRepositoryInPrivateVault = this.chkAllowCredentialRepositoryInPrivateVault.Active;
            settings.IncludePrivateVaultLogs = this.chkIncludePrivateVaultLogs.Active;
            settings.AllowMacroScriptToolUsageFromPrivateVault = this.chkAllowMacroScriptToolUsageFromPrivateVault.Active;
            settings.DisableUserVaultExport= this.chkDisableUserVaultExport.Active;

            // Nothing here can fail, so true is returned in every case.
            return true;
        }
    }
}
