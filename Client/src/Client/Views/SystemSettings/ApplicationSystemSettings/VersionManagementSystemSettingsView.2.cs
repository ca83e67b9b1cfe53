/*
 * Configures version control and update behaviour for Windows, macOS and Linux clients of a data
 * source. Each platform has the same set of controls: minimal and maximal version checks, version
 * strings, optional messages, an installer path and a flag to disable automatic updates.
 * LoadSettings copies the settings into these widgets. SetControlStates enables each entry only
 * while its checkbox is active, and OnToggle reruns it whenever a checkbox changes. Save first
 * validates all six version strings and writes nothing unless every one passes. Two Linux-only
 * buttons fill a version entry with the running assembly's version.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class VersionManagementSystemSettingsView : BaseSystemSettingsView
    {
        #region Widgets

        /// <summary>
        /// These three labels head the Windows, macOS and Linux sections; their text is built in
        /// the constructor.
        /// </summary>
        [Builder.Object] private readonly Label lblWindows = null;
        [Builder.Object] private readonly Label lblMac = null;
        [Builder.Object] private readonly Label lblLinux = null;
        [Builder.Object] private readonly CheckButton chkCheckMinimalVersion = null;
        [Builder.Object] private readonly CheckButton chkCheckMaximalVersion = null;
        [Builder.Object] private readonly CheckButton chkMinimalMessage = null;
        [Builder.Object] private readonly CheckButton chkMaximalMessage = null;
        [Builder.Object] private readonly CheckButton chkDisableAutoUpdate = null;
        [Builder.Object] private readonly CheckButton chkCheckMinimalVersionMac = null;
        [Builder.Object] private readonly CheckButton chkCheckMaximalVersionMac = null;
        [Builder.Object] private readonly CheckButton chkMinimalMacMessage = null;
        [Builder.Object] private readonly CheckButton chkMaximalMacMessage = null;
        [Builder.Object] private readonly CheckButton chkDisableAutoUpdateMac = null;
        [Builder.Object] private readonly CheckButton chkCheckMinimalVersionLinux = null;
        [Builder.Object] private readonly CheckButton chkCheckMaximalVersionLinux = null;
        [Builder.Object] private readonly CheckButton chkMinimalLinuxMessage = null;
        [Builder.Object] private readonly CheckButton chkMaximalLinuxMessage = null;
        [Builder.Object] private readonly CheckButton chkDisableAutoUpdateLinux = null;
        [Builder.Object] private readonly Entry txtMinimalMessage = null;
        [Builder.Object] private readonly Entry txtMaximalMessage = null;
        [Builder.Object] private readonly Entry txtInstallerPath = null;
        [Builder.Object] private readonly Entry txtMinimalVersion = null;
        [Builder.Object] private readonly Entry txtMaximalVersion = null;
        [Builder.Object] private readonly Entry txtMinimalMacMessage = null;
        [Builder.Object] private readonly Entry txtMaximalMacMessage = null;
        [Builder.Object] private readonly Entry txtInstallerPathMac = null;
        [Builder.Object] private readonly Entry txtMinimalVersionMac = null;
        [Builder.Object] private readonly Entry txtMaximalVersionMac = null;
        [Builder.Object] private readonly Entry txtMinimalLinuxMessage = null;
        [Builder.Object] private readonly Entry txtMaximalLinuxMessage = null;
        [Builder.Object] private readonly Entry txtInstallerPathLinux = null;
        [Builder.Object] private readonly Entry txtMinimalVersionLinux = null;
        [Builder.Object] private readonly Entry txtMaximalVersionLinux = null;
        /// <summary>
        /// The two Linux buttons fill the minimal or maximal Linux version entry with the running
        /// assembly version.
        /// </summary>
        [Builder.Object] private readonly Button butMinimalCurrentLinux = null;
        [Builder.Object] private readonly Button butMaximalCurrentLinux = null;
        
        #endregion
        
        #region Constructors
        
        public VersionManagementSystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private VersionManagementSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("VersionManagementSystemSettingsView"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Each caption joins a platform name and the product name with " - " between them.
            this.lblWindows.Text = string.Concat(StaticResources.Windows, " - ", StaticResources.RemoteDesktopManager);
            this.lblMac.Text = string.Concat(StaticResources.MacOS, " - ", StaticResources.RemoteDesktopManager);
            this.lblLinux.Text = string.Concat(StaticResources.Linux, " - ", StaticResources.RemoteDesktopManager);

            this.LoadSettings(dataSource);
            // Runs after LoadSettings so entry sensitivity and button state reflect the loaded
            // checkbox values.
            this.SetControlStates();
        }
        
        #endregion
        
        #region Base Overrides
        
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            // A null settings object or any invalid version string returns false before anything
            // is written, so one bad entry on any platform blocks the whole save.
            if (dataSourceSettings == null || !this.ValidateControls())
            {
                return false;
            }

            // The check flags are saved as they are. The version strings below are saved even when
            // their check is off, because disabling an entry does not clear its text.
            dataSourceSettings.CheckMinimalVersion = this.chkCheckMinimalVersion.Active;
            dataSourceSettings.CheckMaximalVersion = this.chkCheckMaximalVersion.Active;
            // Message checkbox off stores an empty string even if text was typed. LoadSettings
            // turns an empty message back into an unchecked box, so the round trip stays
            // consistent.
            dataSourceSettings.MinimalVersionMessage = this.chkMinimalMessage.Active ? this.txtMinimalMessage.Text : string.Empty;
            dataSourceSettings.MaximalVersionMessage = this.chkMaximalMessage.Active ? this.txtMaximalMessage.Text : string.Empty;
            dataSourceSettings.DisableAutoUpdate = this.chkDisableAutoUpdate.Active;
            // The installer path is not gated by any checkbox and is stored verbatim.
            dataSourceSettings.RDMInstallerPath = this.txtInstallerPath.Text;
            dataSourceSettings.RDMMinimalVersion = this.txtMinimalVersion.Text;
            dataSourceSettings.RDMMaximalVersion = this.txtMaximalVersion.Text;

            dataSourceSettings.CheckMinimalVersionMac = this.chkCheckMinimalVersionMac.Active;
            dataSourceSettings.CheckMaximalVersionMac = this.chkCheckMaximalVersionMac.Active;
            // Same message gating as the Windows block, applied to the macOS pair.
            dataSourceSettings.MinimalMacVersionMessage = this.chkMinimalMacMessage.Active ? this.txtMinimalMacMessage.Text : string.Empty;
            dataSourceSettings.MaximalMacVersionMessage = this.chkMaximalMacMessage.Active ? this.txtMaximalMacMessage.Text : string.Empty;
            dataSourceSettings.DisableAutoUpdateMac = this.chkDisableAutoUpdateMac.Active;
            dataSourceSettings.RDMInstallerPathMac = this.txtInstallerPathMac.Text;
            dataSourceSettings.RDMMinimalVersionMac = this.txtMinimalVersionMac.Text;
            dataSourceSettings.RDMMaximalVersionMac = this.txtMaximalVersionMac.Text;

            dataSourceSettings.CheckMinimalVersionLinux = this.chkCheckMinimalVersionLinux.Active;
            dataSourceSettings.CheckMaximalVersionLinux = this.chkCheckMaximalVersionLinux.Active;
            // Same message gating again, applied to the Linux pair.
            dataSourceSettings.MinimalLinuxVersionMessage = this.chkMinimalLinuxMessage.Active ? this.txtMinimalLinuxMessage.Text : string.Empty;
            dataSourceSettings.MaximalLinuxVersionMessage = this.chkMaximalLinuxMessage.Active ? this.txtMaximalLinuxMessage.Text : string.Empty;
            dataSourceSettings.DisableAutoUpdateLinux = this.chkDisableAutoUpdateLinux.Active;
            dataSourceSettings.RDMInstallerPathLinux = this.txtInstallerPathLinux.Text;
            dataSourceSettings.RDMMinimalVersionLinux = this.txtMinimalVersionLinux.Text;
            dataSourceSettings.RDMMaximalVersionLinux = this.txtMaximalVersionLinux.Text;

            return true;
        }
        
        #endregion
        
        #region Privates Methods
        
        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();

            this.chkCheckMinimalVersion.Active = dataSourceSettings.CheckMinimalVersion;
            this.chkCheckMaximalVersion.Active = dataSourceSettings.CheckMaximalVersion;
            // No separate flag is stored for messages; a box is checked exactly when its message
            // is non-empty. For example, a stored empty message loads as unchecked.
            this.chkMinimalMessage.Active = !string.IsNullOrEmpty(dataSourceSettings.MinimalVersionMessage);
            this.chkMaximalMessage.Active = !string.IsNullOrEmpty(dataSourceSettings.MaximalVersionMessage);
            // The text is loaded either way; an unchecked box leaves it greyed out rather than
            // cleared.
            this.txtMinimalMessage.Text = dataSourceSettings.MinimalVersionMessage;
            this.txtMaximalMessage.Text = dataSourceSettings.MaximalVersionMessage;
            this.txtInstallerPath.Text = dataSourceSettings.RDMInstallerPath;
            this.txtMinimalVersion.Text = dataSourceSettings.RDMMinimalVersion;
            this.txtMaximalVersion.Text = dataSourceSettings.RDMMaximalVersion;
            this.chkDisableAutoUpdate.Active = dataSourceSettings.DisableAutoUpdate;
            
            this.chkCheckMinimalVersionMac.Active = dataSourceSettings.CheckMinimalVersionMac;
            this.chkCheckMaximalVersionMac.Active = dataSourceSettings.CheckMaximalVersionMac;
            this.chkMinimalMacMessage.Active = !string.IsNullOrEmpty(dataSourceSettings.MinimalMacVersionMessage);
            this.chkMaximalMacMessage.Active = !string.IsNullOrEmpty(dataSourceSettings.MaximalMacVersionMessage);
            this.txtMinimalMacMessage.Text = dataSourceSettings.MinimalMacVersionMessage;
            this.txtMaximalMacMessage.Text = dataSourceSettings.MaximalMacVersionMessage;
            this.txtInstallerPathMac.Text = dataSourceSettings.RDMInstallerPathMac;
            this.txtMinimalVersionMac.Text = dataSourceSettings.RDMMinimalVersionMac;
            this.txtMaximalVersionMac.Text = dataSourceSettings.RDMMaximalVersionMac;
            this.chkDisableAutoUpdateMac.Active = dataSourceSettings.DisableAutoUpdateMac;

            this.chkCheckMinimalVersionLinux.Active = dataSourceSettings.CheckMinimalVersionLinux;
            this.chkCheckMaximalVersionLinux.Active = dataSourceSettings.CheckMaximalVersionLinux;
            this.chkMinimalLinuxMessage.Active = !string.IsNullOrEmpty(dataSourceSettings.MinimalLinuxVersionMessage);
            this.chkMaximalLinuxMessage.Active = !string.IsNullOrEmpty(dataSourceSettings.MaximalLinuxVersionMessage);
            this.txtMinimalLinuxMessage.Text = dataSourceSettings.MinimalLinuxVersionMessage;
            this.txtMaximalLinuxMessage.Text = dataSourceSettings.MaximalLinuxVersionMessage;
            this.txtInstallerPathLinux.Text = dataSourceSettings.RDMInstallerPathLinux;
            this.txtMinimalVersionLinux.Text = dataSourceSettings.RDMMinimalVersionLinux;
            this.txtMaximalVersionLinux.Text = dataSourceSettings.RDMMaximalVersionLinux;
            this.chkDisableAutoUpdateLinux.Active = dataSourceSettings.DisableAutoUpdateLinux;
        }

        private void SetControlStates()
        {
            // The chained assignment shows or hides both Linux "current" buttons together, based
            // on ApplicationManager.IsRemoteDesktopManager.
            this.butMaximalCurrentLinux.Visible = this.butMinimalCurrentLinux.Visible = ApplicationManager.IsRemoteDesktopManager;

            // Each Linux button can fill its version only while the matching Linux version check
            // is enabled.
            this.butMinimalCurrentLinux.Sensitive =  this.chkCheckMinimalVersionLinux.Active;
            this.butMaximalCurrentLinux.Sensitive = this.chkCheckMaximalVersionLinux.Active;
            // Version and message entries follow their own checkbox. Installer paths and the
            // auto-update flags have no dependency and stay editable.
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
        /// Checks all six version entries, including greyed-out ones. It short-circuits at the
        /// first failure and shows one generic error message whichever entry failed.
        /// </summary>
        private bool ValidateControls()
        {
            
            if (!this.ValidateVersion(this.txtMinimalVersion.Text) || !this.ValidateVersion(this.txtMaximalVersion.Text) ||
                !this.ValidateVersion(this.txtMinimalVersionMac.Text) || !this.ValidateVersion(this.txtMaximalVersionMac.Text) ||
                !this.ValidateVersion(this.txtMinimalVersionLinux.Text) || !this.ValidateVersion(this.txtMaximalVersionLinux.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.PleaseEnterAValidVersion);
                return false;
            }

            return true;
        }

        private bool ValidateVersion(string versionString)
        {
            try
            {
                if (!string.IsNullOrEmpty(versionString))
                {
                    var value = new System.Version(versionString);
                    return value.Major >= 0;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        
        #endregion

        #region Events

        private void OnCurrent(object sender, EventArgs args)
        {
            // The sender is compared by reference to tell the two buttons apart; any other sender
            // changes nothing.
            if(sender == this.butMinimalCurrentLinux)
            {
                // The value comes from SystemService, imported statically from Kernel, and
                // overwrites whatever was typed.
                this.txtMinimalVersionLinux.Text = SystemService.AssemblyVersion;
            }
            if (sender == this.butMaximalCurrentLinux)
            {
                this.txtMaximalVersionLinux.Text = SystemService.AssemblyVersion;
            }
        }

        /// <summary>
        /// Any checkbox toggle recomputes the state of every dependent control, not just the one
        /// that changed.
        /// </summary>
        private void OnToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        #endregion
    }
}
