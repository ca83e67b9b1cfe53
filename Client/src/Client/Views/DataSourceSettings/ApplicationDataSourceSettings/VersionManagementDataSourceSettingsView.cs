/*
 * Loads a data source's version-limit settings into the widgets, greys out each entry whose
 * checkbox is off, and writes everything back on Save after the six version texts pass validation.
 * The constructor runs LoadSettings and then SetControlStates. OnToggle reruns SetControlStates on
 * each toggle, and OnCurrent fills a Linux version entry. Save and LoadSettings share one
 * convention: a version message is stored only while its checkbox is on, and on reload the
 * checkbox is inferred from whether the message is non-empty. Any change to one side must keep
 * that convention on the other.
 */
using System;
using Client.Helpers;
using Client.Windows.Options.ExcludedTypes;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources.SqlServer;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Window = Gtk.Window;

namespace Client.Views.DataSourceSettings.ApplicationDataSourceSettings
{
    /// <summary>
    /// Settings page for the client version limits on Windows, Mac and Linux. Each platform has
    /// min/max version checks, optional messages, an installer path and an auto-update switch.
    /// </summary>
    public class VersionManagementDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        #region Widgets
        [Builder.Object] private readonly Label lblWindows;
        [Builder.Object] private readonly Label lblMac;
        [Builder.Object] private readonly Label lblLinux;
        /// <summary>
        /// Windows controls have no platform suffix, while their Mac and Linux counterparts end in
        /// Mac or Linux. Save, LoadSettings and SetControlStates each handle the three platforms in
        /// parallel blocks, so a new field has to be added to all three methods for every platform.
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
        /// Only Linux has these current-version buttons. SetControlStates decides whether they are
        /// shown and whether they can be clicked.
        /// </summary>
        [Builder.Object] private readonly Button butMinimalCurrentLinux;
        [Builder.Object] private readonly Button butMaximalCurrentLinux;
        #endregion

        #region Constructor
        /// <summary>
        /// A fresh builder is created here and passed to the private constructor, so that one
        /// builder both supplies the MainWidget to the base class and autoconnects this instance's
        /// fields.
        /// </summary>
        public VersionManagementDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private VersionManagementDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();

            // The platform labels are composed here because Translate has no combined resource for
            // them.
            lblWindows.Text = UIResources.lblWindows + " - " + UIResources.lblRemoteDesktopManager;
            // Each label reads as the platform name, then " - ", then the application name, taken
            // from two separate resources.
            lblMac.Text = UIResources.lblRDMMac + " - " + UIResources.lblRemoteDesktopManager;
            lblLinux.Text = UIResources.lblRDMLinux + " - " + UIResources.lblRemoteDesktopManager;

            LoadSettings(dataSource);
            // This runs after LoadSettings so the entry sensitivities reflect the loaded
            // checkboxes.
            SetControlStates();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Nothing is written unless every check passes. A null dataSourceSettings short-circuits
        /// before ValidateControls runs, so that case returns false without showing any error
        /// message.
        /// </summary>
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            // A false return leaves dataSourceSettings untouched. Validation happens before any
            // assignment, so a bad version never writes part of a platform.
            if (dataSourceSettings == null || !this.ValidateControls())
            {
                return false;
            }

            dataSourceSettings.CheckMinimalVersion = this.chkCheckMinimalVersion.Active;
            dataSourceSettings.CheckMaximalVersion = this.chkCheckMaximalVersion.Active;
            // An unchecked message box saves an empty string even when text remains. LoadSettings
            // relies on this, treating an empty message as unchecked.
            dataSourceSettings.MinimalVersionMessage = this.chkMinimalMessage.Active ? this.txtMinimalMessage.Text : string.Empty;
            dataSourceSettings.MaximalVersionMessage = this.chkMaximalMessage.Active ? this.txtMaximalMessage.Text : string.Empty;
            dataSourceSettings.DisableAutoUpdate = this.chkDisableAutoUpdate.Active;
            // Version texts and installer paths are saved even when their check is off, so a
            // disabled limit keeps its value for later.
            dataSourceSettings.RDMInstallerPath = this.txtInstallerPath.Text;
            // The versions are stored as the raw text the user typed, not as a parsed
            // System.Version. For example "1.2.3" stays "1.2.3", and an empty string stays empty,
            // because validation accepts empty input.
            dataSourceSettings.RDMMinimalVersion = this.txtMinimalVersion.Text;
            dataSourceSettings.RDMMaximalVersion = this.txtMaximalVersion.Text;

            // The Mac block mirrors the Windows block field for field, including blanking the
            // messages of unchecked boxes.
            dataSourceSettings.CheckMinimalVersionMac = this.chkCheckMinimalVersionMac.Active;
            dataSourceSettings.CheckMaximalVersionMac = this.chkCheckMaximalVersionMac.Active;
            dataSourceSettings.MinimalMacVersionMessage = this.chkMinimalMacMessage.Active ? this.txtMinimalMacMessage.Text : string.Empty;
            dataSourceSettings.MaximalMacVersionMessage = this.chkMaximalMacMessage.Active ? this.txtMaximalMacMessage.Text : string.Empty;
            dataSourceSettings.DisableAutoUpdateMac = this.chkDisableAutoUpdateMac.Active;
            dataSourceSettings.RDMInstallerPathMac = this.txtInstallerPathMac.Text;
            dataSourceSettings.RDMMinimalVersionMac = this.txtMinimalVersionMac.Text;
            dataSourceSettings.RDMMaximalVersionMac = this.txtMaximalVersionMac.Text;

            // The Linux block follows the same pattern. Its version texts may come from OnCurrent
            // instead of from typing.
            dataSourceSettings.CheckMinimalVersionLinux = this.chkCheckMinimalVersionLinux.Active;
            dataSourceSettings.CheckMaximalVersionLinux = this.chkCheckMaximalVersionLinux.Active;
            dataSourceSettings.MinimalLinuxVersionMessage = this.chkMinimalLinuxMessage.Active ? this.txtMinimalLinuxMessage.Text : string.Empty;
            dataSourceSettings.MaximalLinuxVersionMessage = this.chkMaximalLinuxMessage.Active ? this.txtMaximalLinuxMessage.Text : string.Empty;
            dataSourceSettings.DisableAutoUpdateLinux = this.chkDisableAutoUpdateLinux.Active;
            dataSourceSettings.RDMInstallerPathLinux = this.txtInstallerPathLinux.Text;
            dataSourceSettings.RDMMinimalVersionLinux = this.txtMinimalVersionLinux.Text;
            dataSourceSettings.RDMMaximalVersionLinux = this.txtMaximalVersionLinux.Text;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            // This method only copies values into the widgets and sets no sensitivity, which is
            // why the constructor calls SetControlStates afterwards.
            var settings = dataSource.GetEditDataSourceSettings();

            this.chkCheckMinimalVersion.Active = settings.CheckMinimalVersion;
            this.chkCheckMaximalVersion.Active = settings.CheckMaximalVersion;
            // The message checkbox state is not stored separately. It is derived from whether the
            // message is non-empty, for example "" is unchecked and "Please update" is checked.
            this.chkMinimalMessage.Active = !string.IsNullOrEmpty(settings.MinimalVersionMessage);
            this.chkMaximalMessage.Active = !string.IsNullOrEmpty(settings.MaximalVersionMessage);
            // The text is loaded even when it is empty. Together with Save's blanking, this means
            // an unchecked message with leftover text such as "old" is saved as "" and comes back
            // unchecked and empty, so the text is lost.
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
        /// Every sensitivity is recomputed from the current checkbox states, so the method is
        /// idempotent and can run after any toggle regardless of which checkbox changed. The
        /// installer path and auto-update controls have no rule here and always stay editable.
        /// </summary>
        private void SetControlStates()
        {
            // The "current version" buttons appear only in Remote Desktop Manager itself, because
            // they copy this application's own assembly version. They exist only for Linux.
            butMaximalCurrentLinux.Visible = this.butMinimalCurrentLinux.Visible = ApplicationManager.IsRemoteDesktopManager;
            // The current-version buttons can only be used while their matching check is enabled.
            this.butMinimalCurrentLinux.Sensitive = chkCheckMinimalVersionLinux.Active;
            this.butMaximalCurrentLinux.Sensitive = chkCheckMaximalVersionLinux.Active;

            // Each version entry follows its Check... box and each message entry follows its
            // message box. Neither pair depends on the other, so a message can be edited while its
            // version check is off.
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
        /// The &amp;&amp; chain stops at the first failing field. The user sees a single generic
        /// error that does not say which field failed.
        /// </summary>
        private bool ValidateControls()
        {
            // All six fields are checked, including those whose check is disabled, so a bad value
            // in a greyed-out field still blocks saving.
            if (
                this.ValidateVersion(this.txtMinimalVersion.Text) &&
                this.ValidateVersion(this.txtMaximalVersion.Text) &&
                this.ValidateVersion(this.txtMinimalVersionMac.Text) &&
                this.ValidateVersion(this.txtMaximalVersionMac.Text) &&
                this.ValidateVersion(this.txtMinimalVersionLinux.Text) &&
                this.ValidateVersion(this.txtMaximalVersionLinux.Text))
            {
                return true;
            }

            // This is the only place the user is told why a save was refused.
            UIManager.ShowErrorMessage(MsgResources.PleaseEnterAValidVersion);
            
            return false;
        }

        private bool ValidateVersion(string versionString)
        {
            try
            {
                // Null and empty strings skip parsing and fall through to return true, so leaving
                // a version blank is always valid.
                if (!string.IsNullOrEmpty(versionString))
                {
                    var version = new System.Version(versionString);
                    // Parsed components are never negative, so any string that parses is accepted.
                    return version.Major >= 0;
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
        /// <summary>
        /// This one handler serves both Linux buttons and tells them apart by sender.
        /// </summary>
        private void OnCurrent(object sender, EventArgs args)
        {
            // The two checks are independent ifs. A sender that matches neither button changes
            // nothing, and each button writes only its own entry.
            if (sender == this.butMinimalCurrentLinux)
            {
                this.txtMinimalVersionLinux.Text = SystemService.AssemblyVersion;
            }

            if (sender == this.butMaximalCurrentLinux)
            {
                this.txtMaximalVersionLinux.Text = SystemService.AssemblyVersion;
            }
        }

        /// <summary>
        /// One handler recomputes every sensitivity instead of just the sender's, so it can be
        /// connected to any checkbox without code that knows which one it is.
        /// </summary>
        private void OnToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
        #endregion


    }
}
