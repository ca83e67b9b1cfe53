/*
 * A GTK settings page that edits the application-wide part of a data source's settings through
 * check buttons, an idle-timeout spin button and a welcome-page entry. The constructor binds the
 * widgets from a builder, translates them, copies the stored values in with LoadSettings and then
 * runs SetControlStates, which reads those checkbox states to decide what is enabled or visible.
 * OnToggle re-runs SetControlStates whenever a checkbox changes, so dependent controls follow the
 * user's choices. Save writes every control back into a DataSourceSettings object, applying the
 * same dependencies again so that disabled options are stored as off.
 */
using System;
using Client.Criteria;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Application = Gtk.Application;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    /// <summary>
    /// Fields marked [UI] are filled in by builder.Autoconnect from builder objects of the same
    /// name, not by any assignment in this class.
    /// </summary>
    public class ApplicationsSystemSettingsView : BaseSystemSettingsView
    {
        [UI] private readonly Label lblMinutes;
        [UI] private readonly Entry txtUseWebOrHtmlWelcomePage;
        [UI] private readonly Button butNavigate;
        [UI] private readonly SpinButton sbLockOnIdleTimeOut;
        [UI] private readonly CheckButton chkRDMWindows;
        [UI] private readonly CheckButton chkRDMAndroid;
        [UI] private readonly CheckButton chkRDMLinux;
        [UI] private readonly CheckButton chkRDMMac;
        [UI] private readonly CheckButton chkRDMiOS;
        [UI] private readonly CheckButton chkAllowLocalSpecificSettings;
        [UI] private readonly CheckButton chkDisableQuickConnect;
        [UI] private readonly CheckButton chkAllowLocalTemplates;
        [UI] private readonly CheckButton chkDisableRdmAgentAndJump;
        [UI] private readonly CheckButton chkDisableSendMessageInDashboard;
        [UI] private readonly CheckButton chkDisableDragAndDrop;
        [UI] private readonly CheckButton chkDisableDefaultTemplatesEditing;
        [UI] private readonly CheckButton chkDisableStackTrace;
        [UI] private readonly CheckButton chkAllowLocalPasswordTemplate;
        [UI] private readonly CheckButton chkDisableDataSourcePassword;
        [UI] private readonly CheckButton chkDisableLocalPassword;
        [UI] private readonly CheckButton chkUseWebOrHtmlWelcomePage;
        [UI] private readonly CheckButton chkForceApplicationPasswordWindows;
        [UI] private readonly CheckButton chkForceApplicationPasswordGoogle;
        [UI] private readonly CheckButton chkOnMinimize;
        [UI] private readonly CheckButton chkOnWindowsLock;
        [UI] private readonly CheckButton chkOnGoOffline;
        [UI] private readonly CheckButton chkOnIdle;
        [UI] private readonly CheckButton chkOnStandby;
        [UI] private readonly CheckButton chkGoOfflineIfAvailable;
        [UI] private readonly CheckButton chkOnClose;
        [UI] private readonly CheckButton chkAutomaticallyReconnectOnActivity;

        /// <summary>
        /// Creates a fresh builder for each page instance and hands it to the private constructor.
        /// </summary>
        public ApplicationsSystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The base view gets the builder's top-level object named ApplicationsSystemSettingsView.
        /// Autoconnect must run before the other steps, because the [UI] fields are null until it
        /// has bound them.
        /// </summary>
        ApplicationsSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("ApplicationsSystemSettingsView"))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.LoadSettings(dataSource);
            // Must come after LoadSettings, since sensitivity and visibility are derived from the
            // loaded checkbox states.
            this.SetControlStates();
        }

        /// <summary>
        /// Copies the controls into the settings object. Auto-lock flags become DefaultBoolean.True
        /// or DefaultBoolean.False, and the other options are plain bools.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            // The timeout is stored only while the idle lock is on, otherwise 0. For example, a
            // spin value of 15 with idle lock off saves 0, and 15 with it on saves 15. The cast
            // truncates any fraction.
            dataSourceSettings.AutoLockTimeOut = this.chkOnIdle.Active ? (int)this.sbLockOnIdleTimeOut.Value : 0;
            dataSourceSettings.AutoLockOnIdle = this.chkOnIdle.Active ? DefaultBoolean.True : DefaultBoolean.False;
            dataSourceSettings.AutoLockOnMinimize = this.chkOnMinimize.Active ? DefaultBoolean.True : DefaultBoolean.False;
            dataSourceSettings.AutoLockOnWindowsLock = this.chkOnWindowsLock.Active ? DefaultBoolean.True : DefaultBoolean.False;
            dataSourceSettings.AutoLockOnStandby = this.chkOnStandby.Active ? DefaultBoolean.True : DefaultBoolean.False;
            dataSourceSettings.AutoLockOnGoOffline = this.chkOnGoOffline.Active ? DefaultBoolean.True : DefaultBoolean.False;
            dataSourceSettings.AutoLockGoOfflineIfAvailable = this.chkGoOfflineIfAvailable.Active ? DefaultBoolean.True : DefaultBoolean.False;
            dataSourceSettings.AutoLockOnClose = this.chkOnClose.Active ? DefaultBoolean.True : DefaultBoolean.False;
            
            // Saved as True only when the box is checked, at least one of idle, minimize, standby
            // or Windows lock is on, and go-offline-if-available is off. This is the same test
            // SetControlStates uses for Sensitive, so a box left checked while greyed out saves
            // False. For example, with only close-lock on it saves False.
            dataSourceSettings.AutoLockAutomaticallyReconnectOnActivity = this.chkAutomaticallyReconnectOnActivity.Active &&
                                                                          (this.chkOnIdle.Active ||
                                                                           this.chkOnMinimize.Active ||
                                                                           this.chkOnStandby.Active ||
                                                                           this.chkOnWindowsLock.Active) &&
                                                                          !this.chkGoOfflineIfAvailable.Active
                ? DefaultBoolean.True
                : DefaultBoolean.False;
            
            dataSourceSettings.ForceApplicationPasswordWindows = this.chkForceApplicationPasswordWindows.Active;
            dataSourceSettings.ForceApplicationGoogleAuthentification = this.chkForceApplicationPasswordGoogle.Active;
            dataSourceSettings.DisableStackTrace = this.chkDisableStackTrace.Active;
            dataSourceSettings.DisableLocalPassword = this.chkDisableLocalPassword.Active;
            dataSourceSettings.DisableDataSourcePassword = this.chkDisableDataSourcePassword.Active;
            dataSourceSettings.DisableQuickConnect = this.chkDisableQuickConnect.Active;
            dataSourceSettings.DisableSendMessageInDashboard = this.chkDisableSendMessageInDashboard.Active;
            dataSourceSettings.AllowLocalTemplates = this.chkAllowLocalTemplates.Active;
            dataSourceSettings.DisableDefaultTemplatesEditing = this.chkDisableDefaultTemplatesEditing.Active;
            dataSourceSettings.DisableDragAndDrop = this.chkDisableDragAndDrop.Active;
            dataSourceSettings.AllowLocalSpecificSettings = this.chkAllowLocalSpecificSettings.Active;
            dataSourceSettings.ForceDefaultHtmlWelcomePage = this.chkUseWebOrHtmlWelcomePage.Active;
            dataSourceSettings.DisableRdmAgentAndJump = this.chkDisableRdmAgentAndJump.Active;
            dataSourceSettings.AllowAccessWindowsRDM = this.chkRDMWindows.Active;
            dataSourceSettings.AllowAccessMacRDM = this.chkRDMMac.Active;
            dataSourceSettings.AllowAccessAndroidRDM = this.chkRDMAndroid.Active;
            dataSourceSettings.AllowAccessIOSRDM = this.chkRDMiOS.Active;
            dataSourceSettings.AllowAccessLinuxRDM = this.chkRDMLinux.Active;
            // The URL is kept only when the forced welcome page is enabled. Otherwise an empty
            // string is stored, and text still in the entry is discarded.
            dataSourceSettings.DefaultHtmlWelcomePage = this.chkUseWebOrHtmlWelcomePage.Active
                ? this.txtUseWebOrHtmlWelcomePage.Text
                : string.Empty;
            dataSourceSettings.AllowLocalPasswordTemplates = this.chkAllowLocalPasswordTemplate.Active;
            // No validation is done here; this page always reports success.
            return true;
        }

        /// <summary>
        /// Reads the editable copy of the data source settings. Each DefaultBoolean field checks
        /// its box only when it equals DefaultBoolean.True; any other value leaves the box
        /// unchecked.
        /// </summary>
        void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

            this.chkDisableLocalPassword.Active = settings.DisableLocalPassword;
            this.chkDisableDataSourcePassword.Active = settings.DisableDataSourcePassword;
            this.chkDisableQuickConnect.Active = settings.DisableQuickConnect;
            this.chkDisableSendMessageInDashboard.Active = settings.DisableSendMessageInDashboard;
            this.chkAllowLocalTemplates.Active = settings.AllowLocalTemplates;
            this.chkDisableDragAndDrop.Active = settings.DisableDragAndDrop;
            this.chkDisableDefaultTemplatesEditing.Active = settings.DisableDefaultTemplatesEditing;
            this.chkAllowLocalSpecificSettings.Active = settings.AllowLocalSpecificSettings;
            this.chkForceApplicationPasswordWindows.Active = settings.ForceApplicationPasswordWindows;
            this.chkForceApplicationPasswordGoogle.Active = settings.ForceApplicationGoogleAuthentification;
            this.chkOnMinimize.Active = settings.AutoLockOnMinimize == DefaultBoolean.True;
            // The timeout is loaded whether or not idle lock is on. When idle lock is off, Save
            // wrote 0, which the spin button shows within its adjustment range.
            this.sbLockOnIdleTimeOut.Value = settings.AutoLockTimeOut;
            this.chkOnIdle.Active = settings.AutoLockOnIdle == DefaultBoolean.True;
            this.chkOnWindowsLock.Active = settings.AutoLockOnWindowsLock == DefaultBoolean.True;
            this.chkOnStandby.Active = settings.AutoLockOnStandby == DefaultBoolean.True;
            this.chkOnGoOffline.Active = settings.AutoLockOnGoOffline == DefaultBoolean.True;
            this.chkGoOfflineIfAvailable.Active = settings.AutoLockGoOfflineIfAvailable == DefaultBoolean.True;
            this.chkOnClose.Active = settings.AutoLockOnClose == DefaultBoolean.True;
            this.chkAutomaticallyReconnectOnActivity.Active = settings.AutoLockAutomaticallyReconnectOnActivity == DefaultBoolean.True;
            this.chkDisableStackTrace.Active = settings.DisableStackTrace;
            // The entry text is loaded even when the forced welcome page is off. SetControlStates
            // then greys the entry out rather than clearing it.
            this.txtUseWebOrHtmlWelcomePage.Text = settings.DefaultHtmlWelcomePage;
            this.chkUseWebOrHtmlWelcomePage.Active = settings.ForceDefaultHtmlWelcomePage;
            this.chkDisableRdmAgentAndJump.Active = settings.DisableRdmAgentAndJump;
            this.chkRDMWindows.Active = settings.AllowAccessWindowsRDM;
            this.chkRDMMac.Active = settings.AllowAccessMacRDM;
            this.chkRDMAndroid.Active = settings.AllowAccessAndroidRDM;
            this.chkRDMiOS.Active = settings.AllowAccessIOSRDM;
            this.chkRDMLinux.Active = settings.AllowAccessLinuxRDM;
            this.chkAllowLocalPasswordTemplate.Active = settings.AllowLocalPasswordTemplates;
        }

        /// <summary>
        /// Recomputes enabling and visibility from the current checkbox states. It is called once
        /// at construction and again on every toggle.
        /// </summary>
        void SetControlStates()
        {
            this.chkDisableRdmAgentAndJump.Sensitive = true;
            this.chkDisableQuickConnect.Sensitive = true;

            // This option must not be accessible if the data source doesn't support it.
            this.chkDisableDefaultTemplatesEditing.Visible = ConnectionManager.DataSource.SupportDisablingDefaultTemplateEditing;

            // The URL entry and its navigate button are usable only while the forced welcome page
            // box is checked.
            this.txtUseWebOrHtmlWelcomePage.Sensitive = this.chkUseWebOrHtmlWelcomePage.Active;
            this.butNavigate.Sensitive = this.chkUseWebOrHtmlWelcomePage.Active;

            // The minutes label and the timeout spin button are hidden and disabled unless idle
            // lock is on, which matches Save storing 0 in that case.
            this.lblMinutes.Visible = chkOnIdle.Active;
            this.sbLockOnIdleTimeOut.Visible = chkOnIdle.Active;
            this.sbLockOnIdleTimeOut.Sensitive = chkOnIdle.Active;

            // The Linux access checkbox is disabled when ApplicationManager.IsRemoteDesktopManager
            // is true; its loaded value is still saved.
            chkRDMLinux.Sensitive = !ApplicationManager.IsRemoteDesktopManager;

            // Reconnect-on-activity is only meaningful after one of the four lock triggers listed
            // here, and not when going offline is chosen. Save repeats this exact condition, so
            // both places must change together.
            this.chkAutomaticallyReconnectOnActivity.Sensitive = (this.chkOnIdle.Active ||
                                                                  this.chkOnMinimize.Active ||
                                                                  this.chkOnStandby.Active ||
                                                                  this.chkOnWindowsLock.Active) &&
                                                                 !this.chkGoOfflineIfAvailable.Active;
        }

        /// <summary>
        /// Handler shared by the checkboxes, so every toggle brings the dependent controls up to
        /// date.
        /// </summary>
        void OnToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// Opens whatever is in the entry. The button is only sensitive while the welcome-page box
        /// is checked.
        /// </summary>
        void OnNavigate(object sender, EventArgs args)
        {
            WebBrowserService.OpenBrowser(this.txtUseWebOrHtmlWelcomePage.Text);
        }
    }
}
