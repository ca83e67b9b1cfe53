/*
 * Shows the data source's private vault options as six check boxes and copies them between the
 * widgets and the data source settings. The public constructor creates a builder, and the private
 * one takes the root widget, binds the builder fields, loads each box from the edit settings, and
 * leaves `Save` to write the same six values back. The private vault option is shown as an "allow"
 * box but stored as a "disable" flag, so both directions invert it.
 */
using System;
using Gtk;
using Client.Views.SystemSettings.Base;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    /// <summary>
    /// Every field below is a builder-bound check box and holds no state of its own; the data lives
    /// only in the widgets between load and `Save`.
    /// </summary>
    public class PrivateVaultSystemSettingsView : BaseSystemSettingsView
    {
        [Builder.Object] private readonly CheckButton chkAllowPrivateVault;
        [Builder.Object] private readonly CheckButton chkAllowCredentialRepositoryInPrivateVault;
        [Builder.Object] private readonly CheckButton chkIncludePrivateVaultLogs;
        [Builder.Object] private readonly CheckButton chkAllowMacroScriptToolUsageFromPrivateVault;
        [Builder.Object] private readonly CheckButton chkAllowGlobalVaultInUserVault;
        [Builder.Object] private readonly CheckButton chkDisableUserVaultExport;

        public PrivateVaultSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine) { }

        /// <summary>
        /// `Autoconnect` must run before any field is read, because it is what fills the
        /// `[Builder.Object]` fields; reading the settings first would dereference null widgets.
        /// </summary>
        private PrivateVaultSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("PrivateVaultSystemSettingsView"))
        {
            builder.Autoconnect(this);
            this.Translate();

            // Values come from the edit copy of the data source settings, so nothing is changed
            // until the caller saves.
            var setting = this.Engine.DataSource.GetEditDataSourceSettings();

            // Inverted: a stored `DisablePrivateVault` of false shows the allow box as checked.
            this.chkAllowPrivateVault.Active = !setting.DisablePrivateVault;
            this.chkAllowCredentialRepositoryInPrivateVault.Active = setting.AllowCredentialRepositoryInPrivateVault;
            this.chkIncludePrivateVaultLogs.Active = setting.IncludePrivateVaultLogs;
            this.chkAllowMacroScriptToolUsageFromPrivateVault.Active = setting.AllowMacroScriptToolUsageFromPrivateVault;
            this.chkDisableUserVaultExport.Active = setting.DisableUserVaultExport;
            this.chkAllowGlobalVaultInUserVault.Active = setting.AllowGlobalVaultInUserVault;
        }

        public override bool Save(DataSourceSettings settings)
        {
            // Inverts back, so an unchanged checked box stores `DisablePrivateVault` as false
            // again.
            settings.DisablePrivateVault = !this.chkAllowPrivateVault.Active;
            settings.AllowCredentialRepositoryInPrivateVault = this.chkAllowCredentialRepositoryInPrivateVault.Active;
            settings.IncludePrivateVaultLogs = this.chkIncludePrivateVaultLogs.Active;
            settings.AllowMacroScriptToolUsageFromPrivateVault = this.chkAllowMacroScriptToolUsageFromPrivateVault.Active;
            settings.DisableUserVaultExport = this.chkDisableUserVaultExport.Active;
            settings.AllowGlobalVaultInUserVault = this.chkAllowGlobalVaultInUserVault.Active;

            // Always reports success, since no combination of these six boxes is rejected.
            return true;
        }
    }
}
