/*
 * Edits the application-level data source options: the lock triggers, idle timeout, password and
 * template restrictions, the welcome page and per-platform access. The constructor copies the edit
 * copy of the data source's settings into these widgets, and Save writes the widget states back
 * into a DataSourceSettings. SetControlStates enables or shows the controls that depend on other
 * checkboxes. It runs once after loading and again from OnToggle. The tri-state DefaultBoolean
 * lock settings are shown as checked only when True, and Save writes back only True or False.
 */
#nullable disable
namespace Client.Views.DataSourceSettings.ApplicationDataSourceSettings;

using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

public class ApplicationsDataSourceSettingsView : BgalvoTecSourceSettingsView
{
	[Builder.Object]
	private readonly Label lblMinutes;
	[Builder.Object]
	private readonly Entry txtUseWebOrHtmlWelcomePage;
	[Builder.Object]
	private readonly Button butNavigate;
	[Builder.Object]
	private readonly SpinButton sbLockOnIdleTimeOut;
	[Builder.Object]
	private readonly CheckButton chkRDMWindows;
	[Builder.Object]
	private readonly CheckButton chkRDMAndroid;
	[Builder.Object]
	private readonly CheckButton chkRDMLinux;
	[Builder.Object]
	private readonly CheckButton chkRDMMac;
	[Builder.Object]
	private readonly CheckButton chkRDMiOS;
	[Builder.Object]
	private readonly CheckButton chkAllowLocalSpecificSettings;
	[Builder.Object]
	private readonly CheckButton chkDisableQuickConnect;
	[Builder.Object]
	private readonly CheckButton chkAllowLocalTemplates;
	[Builder.Object]
	private readonly CheckButton chkDisableRdmAgentAndJump;
	[Builder.Object]
	private readonly CheckButton chkDisableDragAndDrop;
	[Builder.Object]
	private readonly CheckButton chkDisableDefaultTemplatesEditing;
	[Builder.Object]
	private readonly CheckButton chkDisableStackTrace;
	[Builder.Object]
	private readonly CheckButton chkAllowLocalPasswordTemplate;
	[Builder.Object]
	private readonly CheckButton chkDisableDataSourcePassword;
	[Builder.Object]
	private readonly CheckButton chkDisableLocalPassword;
	[Builder.Object]
	private readonly CheckButton chkUseWebOrHtmlWelcomePage;
	[Builder.Object]
	private readonly CheckButton chkForceApplicationPasswordWindows;
	[Builder.Object]
	private readonly CheckButton chkForceApplicationPasswordGoogle;
	[Builder.Object]
	private readonly CheckButton chkOnMinimize;
	[Builder.Object]
	private readonly CheckButton chkOnWindowsLock;
	[Builder.Object]
	private readonly CheckButton chkOnGoOffline;
	[Builder.Object]
	private readonly CheckButton chkOnIdle;
	[Builder.Object]
	private readonly CheckButton chkOnStandby;
	[Builder.Object]
	private readonly CheckButton chkGoOfflineIfAvailable;
	[Builder.Object]
	private readonly CheckButton chkOnClose;
	[Builder.Object]
	private readonly CheckButton chkAutomaticallyReconnectOnActivity;

	public ApplicationsDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
	{
	}

	private ApplicationsDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
	{
		// Autoconnect fills the [Builder.Object] fields. It must run before Translate,
		// LoadSettings or SetControlStates touch any widget.
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);

		// Loading comes before SetControlStates because the dependent states are computed from the
		// checkboxes' loaded Active values.
		this.LoadSettings(dataSource);
		this.SetControlStates();
	}

	public override bool Save(DataSourceSettings dataSourceSettings)
	{
		// The spin value counts only while idle locking is checked. Idle checked with the spin at
		// 15 saves 15. Idle unchecked saves 0, whatever the spin shows.
		dataSourceSettings.AutoLockTimeOut = this.chkOnIdle.Active ? (int)this.sbLockOnIdleTimeOut.Value : 0;

		dataSourceSettings.AutoLockOnIdle = this.chkOnIdle.Active ? DefaultBoolean.True : DefaultBoolean.False;
		dataSourceSettings.AutoLockOnMinimize = this.chkOnMinimize.Active ? DefaultBoolean.True : DefaultBoolean.False;
		dataSourceSettings.AutoLockOnWindowsLock = this.chkOnWindowsLock.Active ? DefaultBoolean.True : DefaultBoolean.False;
		dataSourceSettings.AutoLockOnStandby = this.chkOnStandby.Active ? DefaultBoolean.True : DefaultBoolean.False;
		dataSourceSettings.AutoLockOnGoOffline = this.chkOnGoOffline.Active ? DefaultBoolean.True : DefaultBoolean.False;
		dataSourceSettings.AutoLockGoOfflineIfAvailable = this.chkGoOfflineIfAvailable.Active ? DefaultBoolean.True : DefaultBoolean.False;
		dataSourceSettings.AutoLockOnClose = this.chkOnClose.Active ? DefaultBoolean.True : DefaultBoolean.False;
		// This is the same condition SetControlStates uses to enable the reconnect checkbox, so a
		// box that is checked but disabled is saved as False. For example, reconnect checked with
		// only chkOnClose checked saves False, and so does any case where chkGoOfflineIfAvailable
		// is checked. Keep the two expressions in step.
		var reconnectEnable = this.chkAutomaticallyReconnectOnActivity.Active &&
		                      (this.chkOnIdle.Active || this.chkOnMinimize.Active || this.chkOnStandby.Active || this.chkOnWindowsLock.Active) && !this.chkGoOfflineIfAvailable.Active;
		dataSourceSettings.AutoLockAutomaticallyReconnectOnActivity = reconnectEnable ? DefaultBoolean.True : DefaultBoolean.False;

		dataSourceSettings.ForceApplicationPasswordWindows = this.chkForceApplicationPasswordWindows.Active;
		dataSourceSettings.ForceApplicationGoogleAuthentification = this.chkForceApplicationPasswordGoogle.Active;

		dataSourceSettings.DisableStackTrace = this.chkDisableStackTrace.Active;
		dataSourceSettings.DisableLocalPassword = this.chkDisableLocalPassword.Active;
		dataSourceSettings.DisableDataSourcePassword = this.chkDisableDataSourcePassword.Active;
		dataSourceSettings.DisableQuickConnect = this.chkDisableQuickConnect.Active;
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

		// The URL is kept only while the welcome page is forced. Unchecking the box and saving
		// stores an empty string, so the typed address is lost.
		dataSourceSettings.DefaultHtmlWelcomePage = this.chkUseWebOrHtmlWelcomePage.Active ? this.txtUseWebOrHtmlWelcomePage.Text : string.Empty;
		dataSourceSettings.AllowLocalPasswordTemplates = this.chkAllowLocalPasswordTemplate.Active;

		// Nothing is validated here, so this view never blocks the save.
		return true;
	}

	private void LoadSettings(BaseConnectionDataSource dataSource)
	{
		// Values are read from the settings returned by GetEditDataSourceSettings. Nothing is
		// written back until Save is called with a settings object.
		var dataSourceSettings = dataSource.GetEditDataSourceSettings();

		this.chkDisableLocalPassword.Active = dataSourceSettings.DisableLocalPassword;
		this.chkDisableDataSourcePassword.Active = dataSourceSettings.DisableDataSourcePassword;
		this.chkDisableQuickConnect.Active = dataSourceSettings.DisableQuickConnect;
		this.chkAllowLocalTemplates.Active = dataSourceSettings.AllowLocalTemplates;
		this.chkDisableDragAndDrop.Active = dataSourceSettings.DisableDragAndDrop;
		this.chkDisableDefaultTemplatesEditing.Active = dataSourceSettings.DisableDefaultTemplatesEditing;
		this.chkAllowLocalSpecificSettings.Active = dataSourceSettings.AllowLocalSpecificSettings;
		this.chkForceApplicationPasswordWindows.Active = dataSourceSettings.ForceApplicationPasswordWindows;
		this.chkForceApplicationPasswordGoogle.Active = dataSourceSettings.ForceApplicationGoogleAuthentification;

		// Each lock trigger is checked only when its stored DefaultBoolean equals True. Any other
		// value shows as unchecked and is saved as False.
		this.chkOnMinimize.Active = dataSourceSettings.AutoLockOnMinimize == DefaultBoolean.True;
		// The timeout is loaded even when idle locking is off. In that case the last save would
		// have stored 0.
		this.sbLockOnIdleTimeOut.Value = dataSourceSettings.AutoLockTimeOut;
		this.chkOnIdle.Active = dataSourceSettings.AutoLockOnIdle == DefaultBoolean.True;
		this.chkOnWindowsLock.Active = dataSourceSettings.AutoLockOnWindowsLock == DefaultBoolean.True;
		this.chkOnStandby.Active = dataSourceSettings.AutoLockOnStandby == DefaultBoolean.True;
		this.chkOnGoOffline.Active = dataSourceSettings.AutoLockOnGoOffline == DefaultBoolean.True;
		this.chkGoOfflineIfAvailable.Active = dataSourceSettings.AutoLockGoOfflineIfAvailable == DefaultBoolean.True;
		this.chkOnClose.Active = dataSourceSettings.AutoLockOnClose == DefaultBoolean.True;
		this.chkAutomaticallyReconnectOnActivity.Active = dataSourceSettings.AutoLockAutomaticallyReconnectOnActivity == DefaultBoolean.True;

		this.chkDisableStackTrace.Active = dataSourceSettings.DisableStackTrace;
		// The URL text is loaded regardless of the checkbox. SetControlStates then disables the
		// entry if the page is not forced.
		this.txtUseWebOrHtmlWelcomePage.Text = dataSourceSettings.DefaultHtmlWelcomePage;
		this.chkUseWebOrHtmlWelcomePage.Active = dataSourceSettings.ForceDefaultHtmlWelcomePage;
		this.chkDisableRdmAgentAndJump.Active = dataSourceSettings.DisableRdmAgentAndJump;

		this.chkRDMWindows.Active = dataSourceSettings.AllowAccessWindowsRDM;
		this.chkRDMMac.Active = dataSourceSettings.AllowAccessMacRDM;
		this.chkRDMAndroid.Active = dataSourceSettings.AllowAccessAndroidRDM;
		this.chkRDMiOS.Active = dataSourceSettings.AllowAccessIOSRDM;
		this.chkRDMLinux.Active = dataSourceSettings.AllowAccessLinuxRDM;

		this.chkAllowLocalPasswordTemplate.Active = dataSourceSettings.AllowLocalPasswordTemplates;
	}

	private void SetControlStates()
	{
		this.chkDisableRdmAgentAndJump.Sensitive = true;
		this.chkDisableQuickConnect.Sensitive = true;
		// Visibility follows the global ConnectionManager.DataSource, not the data source passed
		// to the constructor. A hidden checkbox is still loaded and saved with its value.
		this.chkDisableDefaultTemplatesEditing.Visible = ConnectionManager.DataSource.SupportDisablingDefaultTemplateEditing;

		// The URL entry and the navigate button are usable only while the welcome page is forced.
		this.txtUseWebOrHtmlWelcomePage.Sensitive = this.chkUseWebOrHtmlWelcomePage.Active;
		this.butNavigate.Sensitive = this.chkUseWebOrHtmlWelcomePage.Active;

		// The minutes label and the timeout spin button are shown and enabled only while idle
		// locking is checked.
		this.lblMinutes.Visible = this.chkOnIdle.Active;
		this.sbLockOnIdleTimeOut.Visible = this.chkOnIdle.Active;
		this.sbLockOnIdleTimeOut.Sensitive = this.chkOnIdle.Active;

		// The Linux access checkbox is disabled when ApplicationManager.IsRemoteDesktopManager is
		// true. It keeps its loaded value, and Save still writes it.
		this.chkRDMLinux.Sensitive = !Daldevel.RemoteDesktopManager.Managers.ApplicationManager.IsRemoteDesktopManager;
		// Reconnecting needs at least one of idle, minimize, standby or Windows-lock locking, and
		// going offline must be off. This mirrors the condition in Save.
		this.chkAutomaticallyReconnectOnActivity.Sensitive = (this.chkOnIdle.Active || this.chkOnMinimize.Active || this.chkOnStandby.Active || this.chkOnWindowsLock.Active) && !this.chkGoOfflineIfAvailable.Active;
	}

	/// <summary>
	/// This is a signal handler with no caller in this class. It recomputes every dependent control
	/// state on each toggle.
	/// </summary>
	private void OnToggle(object sender, EventArgs args)
	{
		this.SetControlStates();
	}

	private void OnNavigate(object sender, EventArgs args)
	{
		// Opens whatever is in the entry as typed, with no check on its content.
		WebBrowserService.OpenBrowser(this.txtUseWebOrHtmlWelcomePage.Text);
	}
}
