/*
 * Builds a GTK settings page for application-wide data source options. It fills its widgets from
 * the data source's editable settings and copies them back into a DataSourceSettings object when
 * Save is called. The constructor must run Autoconnect first, because every readonly widget field
 * is empty until the builder binds it. LoadSettings then sets the values, and SetControlStates
 * derives enablement and visibility from them; OnToggle reruns that derivation so dependent
 * controls follow the user's clicks. Save repeats the idle-timeout, welcome-page and reconnect
 * rules, so those values are stored as 0, empty or False when their controlling checks are off.
 */
using System;
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    public class ApplicationsSystemSettingsView : BaseSystemSettingsView
    {
#pragma warning disable 649
        
        [Builder.Object]
        private readonly Gtk.Label lblMinutes;
        
        [Builder.Object]
        private readonly Gtk.Entry txtUseWebOrHtmlWelcomePage;
        
        [Builder.Object]
        private readonly Gtk.Button butNavigate;
        
        [Builder.Object]
        private readonly Gtk.SpinButton sbLockOnIdleTimeOut;
        
        [Builder.Object]
        private readonly Gtk.SpinButton sbLicenseExpiresDays;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkRDMWindows;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkRDMAndroid;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkRDMLinux;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkRDMMac;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkRDMiOS;

        [Builder.Object]
        private readonly Gtk.CheckButton chkAllowLocalSpecificSettings;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkDisableQuickConnect;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkAllowLocalTemplates;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkDisableRdmAgentAndJump;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkDisableSendMessageInDashboard;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkDisableDragAndDrop;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkDisableDefaultTemplatesEditing;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkDisableStackTrace;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkAllowLocalPasswordTemplate;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkDisableDataSourcePassword;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkDisableLocalPassword;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkUseWebOrHtmlWelcomePage;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkForceApplicationPasswordWindows;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkForceApplicationPasswordGoogle;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkOnMinimize;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkOnWindowsLock;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkOnGoOffline;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkOnIdle;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkOnStandby;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkGoOfflineIfAvailable;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkOnClose;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkAutomaticallyReconnectOnActivity;
        
        [Builder.Object]
        private readonly Gtk.CheckButton chkAllowPortableLicense;
        
        [Builder.Object]
        private readonly Gtk.Box boxLicenseExpires;
        
        [Builder.Object]
        private readonly Gtk.Frame frameLicense;
#pragma warning restore 649
        
        /// <summary>
        /// Creates a fresh builder through the helper and hands it to the private constructor,
        /// which does the actual wiring.
        /// </summary>
        public ApplicationsSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }
        
        /// <summary>
        /// The base view receives the root widget whose builder id equals this class name.
        /// </summary>
        private ApplicationsSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(ApplicationsSystemSettingsView)))
        {
            // Autoconnect binds the [Builder.Object] fields by widget id and connects the signal
            // handlers declared in the builder definition; every later step reads these fields, so
            // it has to come first.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Values are loaded before SetControlStates so that sensitivity and visibility reflect
            // the loaded check states rather than the builder defaults.
            this.LoadSettings(Engine.DataSource);
            this.SetControlStates();
        }

        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
			// The timeout is kept only while idle locking is checked. For example, with idle off
			// and the spin button at 15, the stored value is 0, and the next load shows 0.
			dataSourceSettings.AutoLockTimeOut = this.chkOnIdle.Active ? (int)this.sbLockOnIdleTimeOut.Value : 0;
			dataSourceSettings.AutoLockOnIdle = this.chkOnIdle.Active ? DefaultBoolean.True : DefaultBoolean.False;
			dataSourceSettings.AutoLockOnMinimize = this.chkOnMinimize.Active ? DefaultBoolean.True : DefaultBoolean.False;
			dataSourceSettings.AutoLockOnWindowsLock = this.chkOnWindowsLock.Active ? DefaultBoolean.True : DefaultBoolean.False;
			dataSourceSettings.AutoLockOnStandby = this.chkOnStandby.Active ? DefaultBoolean.True : DefaultBoolean.False;
			dataSourceSettings.AutoLockOnGoOffline = this.chkOnGoOffline.Active ? DefaultBoolean.True : DefaultBoolean.False;
			dataSourceSettings.AutoLockGoOfflineIfAvailable = this.chkGoOfflineIfAvailable.Active ? DefaultBoolean.True : DefaultBoolean.False;
			dataSourceSettings.AutoLockOnClose = this.chkOnClose.Active ? DefaultBoolean.True : DefaultBoolean.False;
			// Reconnect is stored as True only when its box is checked, at least one of idle,
			// minimize, standby or Windows lock is on, and go-offline-if-available is off. This is
			// the same condition that SetControlStates uses for its sensitivity. For example, a
			// checked reconnect box with only OnClose enabled saves False.
			dataSourceSettings.AutoLockAutomaticallyReconnectOnActivity = this.chkAutomaticallyReconnectOnActivity.Active && (this.chkOnIdle.Active || this.chkOnMinimize.Active || this.chkOnStandby.Active || this.chkOnWindowsLock.Active) && !this.chkGoOfflineIfAvailable.Active ? DefaultBoolean.True : DefaultBoolean.False;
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
			// A URL typed while the welcome-page check is off is discarded and saved as an empty
			// string.
			dataSourceSettings.DefaultHtmlWelcomePage = this.chkUseWebOrHtmlWelcomePage.Active ? this.txtUseWebOrHtmlWelcomePage.Text : string.Empty;
			dataSourceSettings.AllowLocalPasswordTemplates = this.chkAllowLocalPasswordTemplate.Active;
			dataSourceSettings.AllowPortableLicense = this.chkAllowPortableLicense.Active;
			// The duration is written whatever the state of the portable-license check, even
			// though its box is disabled while that check is off.
			dataSourceSettings.PortableLicenseDurationInDays = this.sbLicenseExpiresDays.ValueAsInt;
			// No validation is done here, so this page never blocks the save.
			return true;
        }

        /// <summary>
        /// Each stored setting is copied into its widget. DefaultBoolean settings show as checked
        /// only when they equal DefaultBoolean.True; every other value shows as unchecked.
        /// </summary>
        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            Daldevel.RemoteDesktopManager.Business.DataSourceSettings value = dataSource.GetEditDataSourceSettings();
			this.chkDisableLocalPassword.Active = value.DisableLocalPassword;
			this.chkDisableDataSourcePassword.Active = value.DisableDataSourcePassword;
			this.chkDisableQuickConnect.Active = value.DisableQuickConnect;
			this.chkDisableSendMessageInDashboard.Active = value.DisableSendMessageInDashboard;
			this.chkAllowLocalTemplates.Active = value.AllowLocalTemplates;
			this.chkDisableDragAndDrop.Active = value.DisableDragAndDrop;
			this.chkDisableDefaultTemplatesEditing.Active = value.DisableDefaultTemplatesEditing;
			this.chkAllowLocalSpecificSettings.Active = value.AllowLocalSpecificSettings;
			this.chkForceApplicationPasswordWindows.Active = value.ForceApplicationPasswordWindows;
			this.chkForceApplicationPasswordGoogle.Active = value.ForceApplicationGoogleAuthentification;
			this.chkOnMinimize.Active = value.AutoLockOnMinimize == DefaultBoolean.True;
			this.sbLockOnIdleTimeOut.Value = value.AutoLockTimeOut;
			this.chkOnIdle.Active = value.AutoLockOnIdle == DefaultBoolean.True;
			this.chkOnWindowsLock.Active = value.AutoLockOnWindowsLock == DefaultBoolean.True;
			this.chkOnStandby.Active = value.AutoLockOnStandby == DefaultBoolean.True;
			this.chkOnGoOffline.Active = value.AutoLockOnGoOffline == DefaultBoolean.True;
			this.chkGoOfflineIfAvailable.Active = value.AutoLockGoOfflineIfAvailable == DefaultBoolean.True;
			this.chkOnClose.Active = value.AutoLockOnClose == DefaultBoolean.True;
			this.chkAutomaticallyReconnectOnActivity.Active = value.AutoLockAutomaticallyReconnectOnActivity == DefaultBoolean.True;
			this.chkDisableStackTrace.Active = value.DisableStackTrace;
			this.txtUseWebOrHtmlWelcomePage.Text = value.DefaultHtmlWelcomePage;
			this.chkUseWebOrHtmlWelcomePage.Active = value.ForceDefaultHtmlWelcomePage;
			this.chkDisableRdmAgentAndJump.Active = value.DisableRdmAgentAndJump;
			this.chkRDMWindows.Active = value.AllowAccessWindowsRDM;
			this.chkRDMMac.Active = value.AllowAccessMacRDM;
			this.chkRDMAndroid.Active = value.AllowAccessAndroidRDM;
			this.chkRDMiOS.Active = value.AllowAccessIOSRDM;
			this.chkRDMLinux.Active = value.AllowAccessLinuxRDM;
			this.chkAllowLocalPasswordTemplate.Active = value.AllowLocalPasswordTemplates;
			// The license frame is hidden when the data source lacks portable-license support, but
			// its check and day count are still loaded here and saved by Save.
			this.frameLicense.Visible = dataSource.SupportPortableLicense;
			this.chkAllowPortableLicense.Active = value.AllowPortableLicense;
			this.sbLicenseExpiresDays.Value = value.PortableLicenseDurationInDays;
        }

        /// <summary>
        /// Sets only Sensitive and Visible from the current check states and data source
        /// capabilities; it never changes a setting value, so it is safe to call repeatedly.
        /// </summary>
        private void SetControlStates()
        {
			this.chkDisableRdmAgentAndJump.Sensitive = true;
			this.chkDisableQuickConnect.Sensitive = true;
			// The visibility of this check comes from ConnectionManager.DataSource's capability
			// flag rather than from the data source passed to LoadSettings.
			this.chkDisableDefaultTemplatesEditing.Visible = ConnectionManager.DataSource.SupportDisablingDefaultTemplateEditing;
			this.txtUseWebOrHtmlWelcomePage.Sensitive = this.chkUseWebOrHtmlWelcomePage.Active;
			this.butNavigate.Sensitive = this.chkUseWebOrHtmlWelcomePage.Active;
			this.lblMinutes.Visible = this.chkOnIdle.Active;
			this.sbLockOnIdleTimeOut.Visible = this.chkOnIdle.Active;
			this.sbLockOnIdleTimeOut.Sensitive = this.chkOnIdle.Active;
			// The Linux access check is disabled when ApplicationManager.IsRemoteDesktopManager is
			// true, yet its loaded value is still saved unchanged.
			this.chkRDMLinux.Sensitive = !ApplicationManager.IsRemoteDesktopManager;
			// This must stay in step with the reconnect condition in Save; otherwise the UI could
			// enable a choice that Save then discards.
			this.chkAutomaticallyReconnectOnActivity.Sensitive = (this.chkOnIdle.Active || this.chkOnMinimize.Active || this.chkOnStandby.Active || this.chkOnWindowsLock.Active) && !this.chkGoOfflineIfAvailable.Active;
			this.boxLicenseExpires.Sensitive = this.chkAllowPortableLicense.Active;
        }
		
		/// <summary>
		/// Each toggle re-evaluates every dependent control, not only the one tied to the sender.
		/// </summary>
		private void OnToggle(object sender, EventArgs args)
		{
			this.SetControlStates();
		}
		
		private void OnNavigate(object sender, EventArgs args)
		{
			// The entry text is opened exactly as typed. The button is sensitive only while the
			// welcome-page check is on.
			WebBrowserService.OpenBrowser(this.txtUseWebOrHtmlWelcomePage.Text);
		}
    }
}
