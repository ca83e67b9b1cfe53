/*
 * Version management settings page with one block of controls for each of Windows, macOS and
 * Linux: minimum and maximum version checks, optional messages, an installer path and an
 * auto-update switch. LoadSettings copies the stored settings into the controls, and
 * SetControlStates enables each text field from its checkbox. The toggle handler reruns
 * SetControlStates whenever a box changes. Save first validates all six version strings, then
 * writes every control back. Windows fields map to the unsuffixed settings properties, while macOS
 * and Linux fields map to the properties ending in Mac and Linux; only the Linux block has buttons
 * that fill in the running assembly version.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Kernel = Daldevel.RemoteDesktopManager.Kernel;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    public class VersionManagementSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Section headings, set in code by joining a platform name and a product name from
        /// resources.
        /// </summary>
        [Builder.Object] private readonly Label lblWindows;
        [Builder.Object] private readonly Label lblMac;
        [Builder.Object] private readonly Label lblLinux;
        /// <summary>
        /// For each platform, these boxes switch the minimum and maximum version checks, the custom
        /// messages and the disabling of auto-update.
        /// </summary>
        [Builder.Object] private readonly CheckButton chkCheckMinimalVersion;
        [Builder.Object] private readonly CheckButton chkCheckMaximalVersion;
        [Builder.Object] private readonly CheckButton chkMinimalMessage;
        [Builder.Object] private readonly CheckButton chkMaximalMessage;
        [Builder.Object] private readonly CheckButton chkDisableAutoUpdate;
        [Builder.Object] private readonly CheckButton chkCheckMinimalVersionMac;
        [Builder.Object] private readonly CheckButton chkCheckMaximalVersionMac;
        [Builder.Object] private readonly CheckButton chkMinimalMacMessage;
        [Builder.Object] private readonly CheckButton chkMaximalMacMessage;
        [Builder.Object] private readonly CheckButton chkDisableAutoUpdateMac;
        [Builder.Object] private readonly CheckButton chkCheckMinimalVersionLinux;
        [Builder.Object] private readonly CheckButton chkCheckMaximalVersionLinux;
        [Builder.Object] private readonly CheckButton chkMinimalLinuxMessage;
        [Builder.Object] private readonly CheckButton chkMaximalLinuxMessage;
        [Builder.Object] private readonly CheckButton chkDisableAutoUpdateLinux;
        /// <summary>
        /// Entries for each platform's messages, installer path and version bounds; the version
        /// entries are validated as System.Version strings on save.
        /// </summary>
        [Builder.Object] private readonly Entry txtMinimalMessage;
        [Builder.Object] private readonly Entry txtMaximalMessage;
        [Builder.Object] private readonly Entry txtInstallerPath;
        [Builder.Object] private readonly Entry txtMinimalVersion;
        [Builder.Object] private readonly Entry txtMaximalVersion;
        [Builder.Object] private readonly Entry txtMinimalMacMessage;
        [Builder.Object] private readonly Entry txtMaximalMacMessage;
        [Builder.Object] private readonly Entry txtInstallerPathMac;
        [Builder.Object] private readonly Entry txtMinimalVersionMac;
        [Builder.Object] private readonly Entry txtMaximalVersionMac;
        [Builder.Object] private readonly Entry txtMinimalLinuxMessage;
        [Builder.Object] private readonly Entry txtMaximalLinuxMessage;
        [Builder.Object] private readonly Entry txtInstallerPathLinux;
        [Builder.Object] private readonly Entry txtMinimalVersionLinux;
        [Builder.Object] private readonly Entry txtMaximalVersionLinux;
        /// <summary>
        /// Linux-only buttons that copy the running assembly version into the Linux version bounds.
        /// </summary>
        [Builder.Object] private readonly Button butMinimalCurrentLinux;
        [Builder.Object] private readonly Button butMaximalCurrentLinux;

        /// <summary>
        /// Public entry point. The private overload receives the new builder so that the root
        /// widget and the fields come from the same builder.
        /// </summary>
        public VersionManagementSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private VersionManagementSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(VersionManagementSystemSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.lblWindows.Text = StaticResources.Windows + " - " + StaticResources.RemoteDesktopManager;
            this.lblMac.Text = StaticResources.MacOS + " - " + StaticResources.RemoteDesktopManager;
            this.lblLinux.Text = StaticResources.Linux + " - " + StaticResources.RemoteDesktopManager;

            // Controls are filled before SetControlStates so that sensitivity reflects the loaded
            // checkbox states.
            this.LoadSettings(this.Engine.DataSource);
            this.SetControlStates();
        }

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            // A null settings object or any invalid version string stops the save with false, and
            // nothing is written.
            if (dataSourceSettings == null || !this.ValidateControls()) return false;
            dataSourceSettings.CheckMinimalVersion = this.chkCheckMinimalVersion.Active;
            dataSourceSettings.CheckMaximalVersion = this.chkCheckMaximalVersion.Active;
            // A message is kept only while its checkbox is on; an unchecked box stores an empty
            // string even if text remains in the field.
            dataSourceSettings.MinimalVersionMessage = this.chkMinimalMessage.Active ? this.txtMinimalMessage.Text : string.Empty;
            dataSourceSettings.MaximalVersionMessage = this.chkMaximalMessage.Active ? this.txtMaximalMessage.Text : string.Empty;
            dataSourceSettings.DisableAutoUpdate = this.chkDisableAutoUpdate.Active;
            // The installer path and version strings are written whether or not their check boxes
            // are on, so a disabled field still saves its text.
            dataSourceSettings.RDMInstallerPath = this.txtInstallerPath.Text;
            dataSourceSettings.RDMMinimalVersion = this.txtMinimalVersion.Text;
            dataSourceSettings.RDMMaximalVersion = this.txtMaximalVersion.Text;

            // The macOS and Linux blocks follow the same rules as the Windows block above.
            dataSourceSettings.CheckMinimalVersionMac = this.chkCheckMinimalVersionMac.Active;
            dataSourceSettings.CheckMaximalVersionMac = this.chkCheckMaximalVersionMac.Active;
            dataSourceSettings.MinimalMacVersionMessage = this.chkMinimalMacMessage.Active ? this.txtMinimalMacMessage.Text : string.Empty;
            dataSourceSettings.MaximalMacVersionMessage = this.chkMaximalMacMessage.Active ? this.txtMaximalMacMessage.Text : string.Empty;
            dataSourceSettings.DisableAutoUpdateMac = this.chkDisableAutoUpdateMac.Active;
            dataSourceSettings.RDMInstallerPathMac = this.txtInstallerPathMac.Text;
            dataSourceSettings.RDMMinimalVersionMac = this.txtMinimalVersionMac.Text;
            dataSourceSettings.RDMMaximalVersionMac = this.txtMaximalVersionMac.Text;

            dataSourceSettings.CheckMinimalVersionLinux = this.chkCheckMinimalVersionLinux.Active;
            dataSourceSettings.CheckMaximalVersionLinux = this.chkCheckMaximalVersionLinux.Active;
            dataSourceSettings.MinimalLinuxVersionMessage = this.chkMinimalLinuxMessage.Active ? this.txtMinimalLinuxMessage.Text : string.Empty;
            dataSourceSettings.MaximalLinuxVersionMessage = this.chkMaximalLinuxMessage.Active ? this.txtMaximalLinuxMessage.Text : string.Empty;
            dataSourceSettings.DisableAutoUpdateLinux = this.chkDisableAutoUpdateLinux.Active;
            dataSourceSettings.RDMInstallerPathLinux = this.txtInstallerPathLinux.Text;
            dataSourceSettings.RDMMinimalVersionLinux = this.txtMinimalVersionLinux.Text;
            dataSourceSettings.RDMMaximalVersionLinux = this.txtMaximalVersionLinux.Text;

            // Returns true only after every field has been written.
            return true;
        }

        private void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();
            // Version check flags and auto-update switches are copied straight from the settings.
            this.chkCheckMinimalVersion.Active = settings.CheckMinimalVersion;
            this.chkCheckMaximalVersion.Active = settings.CheckMaximalVersion;
            // Message checkboxes are not stored; each is derived from its message, so a saved
            // message "Please update" turns its box on, while an empty or null message leaves it
            // off.
            this.chkMinimalMessage.Active = !string.IsNullOrEmpty(settings.MinimalVersionMessage);
            this.chkMaximalMessage.Active = !string.IsNullOrEmpty(settings.MaximalVersionMessage);
            this.txtMinimalMessage.Text = settings.MinimalVersionMessage;
            this.txtMaximalMessage.Text = settings.MaximalVersionMessage;
            this.txtInstallerPath.Text = settings.RDMInstallerPath;
            this.txtMinimalVersion.Text = settings.RDMMinimalVersion;
            this.txtMaximalVersion.Text = settings.RDMMaximalVersion;
            this.chkDisableAutoUpdate.Active = settings.DisableAutoUpdate;

            this.chkCheckMinimalVersionMac.Active = settings.CheckMinimalVersionMac;
            this.chkCheckMaximalVersionMac.Active = settings.CheckMaximalVersionMac;
            this.chkMinimalMacMessage.Active = !string.IsNullOrEmpty(settings.MinimalMacVersionMessage);
            this.chkMaximalMacMessage.Active = !string.IsNullOrEmpty(settings.MaximalMacVersionMessage);
            this.txtMinimalMacMessage.Text = settings.MinimalMacVersionMessage;
            this.txtMaximalMacMessage.Text = settings.MaximalMacVersionMessage;
            this.txtInstallerPathMac.Text = settings.RDMInstallerPathMac;
            this.txtMinimalVersionMac.Text = settings.RDMMinimalVersionMac;
            this.txtMaximalVersionMac.Text = settings.RDMMaximalVersionMac;
            this.chkDisableAutoUpdateMac.Active = settings.DisableAutoUpdateMac;

            this.chkCheckMinimalVersionLinux.Active = settings.CheckMinimalVersionLinux;
            this.chkCheckMaximalVersionLinux.Active = settings.CheckMaximalVersionLinux;
            this.chkMinimalLinuxMessage.Active = !string.IsNullOrEmpty(settings.MinimalLinuxVersionMessage);
            this.chkMaximalLinuxMessage.Active = !string.IsNullOrEmpty(settings.MaximalLinuxVersionMessage);
            this.txtMinimalLinuxMessage.Text = settings.MinimalLinuxVersionMessage;
            this.txtMaximalLinuxMessage.Text = settings.MaximalLinuxVersionMessage;
            this.txtInstallerPathLinux.Text = settings.RDMInstallerPathLinux;
            this.txtMinimalVersionLinux.Text = settings.RDMMinimalVersionLinux;
            this.txtMaximalVersionLinux.Text = settings.RDMMaximalVersionLinux;
            this.chkDisableAutoUpdateLinux.Active = settings.DisableAutoUpdateLinux;
        }

        /// <summary>
        /// Only the version and message entries and the two Linux current-version buttons are
        /// updated here; the installer paths and auto-update boxes are not touched.
        /// </summary>
        private void SetControlStates()
        {
            // The current-version buttons appear only when
            // ApplicationManager.IsRemoteDesktopManager is true, and each is enabled only while
            // its Linux version check is on.
            this.butMaximalCurrentLinux.Visible = this.butMinimalCurrentLinux.Visible = ApplicationManager.IsRemoteDesktopManager;
            this.butMinimalCurrentLinux.Sensitive = this.chkCheckMinimalVersionLinux.Active;
            this.butMaximalCurrentLinux.Sensitive = this.chkCheckMaximalVersionLinux.Active;

            // Each entry is editable only while the checkbox that governs it is active.
            this.txtMinimalVersion.Sensitive = this.chkCheckMinimalVersion.Active;
            this.txtMaximalVersion.Sensitive = this.chkCheckMaximalVersion.Active;
            this.txtMinimalMessage.Sensitive = this.chkMinimalMessage.Active;
            this.txtMaximalMessage.Sensitive = this.chkMaximalMessage.Active;
            this.txtMaximalMacMessage.Sensitive = this.chkMaximalMacMessage.Active;
            this.txtMinimalMacMessage.Sensitive = this.chkMinimalMacMessage.Active;
            this.txtMinimalVersionMac.Sensitive = this.chkCheckMinimalVersionMac.Active;
            this.txtMaximalVersionMac.Sensitive = this.chkCheckMaximalVersionMac.Active;
            this.txtMaximalLinuxMessage.Sensitive = this.chkMaximalLinuxMessage.Active;
            this.txtMinimalLinuxMessage.Sensitive = this.chkMinimalLinuxMessage.Active;
            this.txtMinimalVersionLinux.Sensitive = this.chkCheckMinimalVersionLinux.Active;
            this.txtMaximalVersionLinux.Sensitive = this.chkCheckMaximalVersionLinux.Active;
        }

        /// <summary>
        /// All six version strings must pass. The first failure short-circuits the rest, and one
        /// generic error message is shown without saying which field failed.
        /// </summary>
        private bool ValidateControls()
        {
            if (this.ValidateVersion(this.txtMinimalVersion.Text)
                && this.ValidateVersion(this.txtMaximalVersion.Text)
                && this.ValidateVersion(this.txtMinimalVersionMac.Text)
                && this.ValidateVersion(this.txtMaximalVersionMac.Text)
                && this.ValidateVersion(this.txtMinimalVersionLinux.Text)
                && this.ValidateVersion(this.txtMaximalVersionLinux.Text))
            {
                return true;
            }
            UIManager.ShowErrorMessage(MsgResources.PleaseEnterAValidVersion);
            return false;
        }

        /// <summary>
        /// An empty or null string is accepted because a blank version field is allowed. Otherwise
        /// System.Version parsing decides: "1.2.3" passes, while "1" or "1.x" throws and returns
        /// false.
        /// </summary>
        private bool ValidateVersion(string versionString)
        {
            try
            {
                if (!string.IsNullOrEmpty(versionString))
                {
                    var version = new Version(versionString);
                    // A parsed Version never has a negative Major, so any string the constructor
                    // accepts returns true here.
                    return version.Major >= 0;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shared click handler for both Linux current-version buttons; the sender decides which
        /// entry receives the running assembly version.
        /// </summary>
        private void OnCurrent(object sender, EventArgs args)
        {
            if (sender == this.butMinimalCurrentLinux)
            {
                // The text is whatever AssemblyVersion returns, and ValidateVersion checks it on
                // save like typed input.
                this.txtMinimalVersionLinux.Text = Kernel.SystemService.AssemblyVersion;
            }
            if (sender == this.butMaximalCurrentLinux)
            {
                this.txtMaximalVersionLinux.Text = Kernel.SystemService.AssemblyVersion;
            }
        }

        /// <summary>
        /// Any checkbox change reruns SetControlStates so that the matching entries follow their
        /// boxes.
        /// </summary>
        private void OnToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
