/*
 * Edits the offline-mode options of a data source. The constructor adds two warning text views and
 * shows or hides several controls according to the data source's Security capabilities. It fills
 * the offline-mode combo and loads the current values. Save copies the widget values back and
 * refuses when no mode is selected. OnExpirationChanged limits the notification spin button to the
 * expiration value. OnOfflineModeChange hides or disables the controls that only matter when
 * offline mode is not Disabled.
 */
#nullable disable
namespace Client.Views.DataSourceSettings.ApplicationDataSourceSettings;

using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

public class OfflineDataSourceSettingsView : BgalvoTecSourceSettingsView
{
	/// <summary>
	/// These are the column indexes of storeOfflineMode. Column 0 holds the display name and column
	/// 1 holds the OfflineMode value that Save reads.
	/// </summary>
	private const int COMBO_BOX_NAME = 0;
	private const int COMBO_BOX_VALUE = 1;

	[Builder.Object]
	private readonly ScrolledWindow scrolledWindowWarning;
	[Builder.Object]
	private readonly Box boxExpiration;
	[Builder.Object]
	private readonly Box boxNotification;
	[Builder.Object]
	private readonly Box boxCredentialWarning;
	[Builder.Object]
	private readonly Box boxTwoFactorWarning;
	[Builder.Object]
	private readonly ComboBox cbOfflineMode;
	[Builder.Object]
	private readonly ListStore storeOfflineMode;
	[Builder.Object]
	private readonly SpinButton sbExpiration;
	[Builder.Object]
	private readonly SpinButton sbNotification;
	[Builder.Object]
	private readonly CheckButton chkPromptRefreshAllVaultsOnStartup;
	[Builder.Object]
	private readonly CheckButton chkPromptForCredentialsBeforeGoingOffline;
	[Builder.Object]
	private readonly CheckButton chkPromptForTwoFactorBeforeGoingOffline;
	[Builder.Object]
	private readonly CheckButton chkRefreshBeforeCopyFromEntry;
	[Builder.Object]
	private readonly CheckButton chkRefreshBeforeEditEntry;
	[Builder.Object]
	private readonly CheckButton chkRefreshBeforeExecuteEntry;
	[Builder.Object]
	private readonly CheckButton chkRefreshBeforeViewPassword;
	[Builder.Object]
	private readonly Frame frmDocuments;
	[Builder.Object]
	private readonly SpinButton sbMaximumDocSize;

	private readonly InfoTextView credentialWarning;
	private readonly InfoTextView twoFactorWarning;

	public OfflineDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
	{
	}

	private OfflineDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);

		// The credential warning text comes from the data source's security object. It may be
		// empty, which is handled below.
		this.credentialWarning = new InfoTextView
		{
			Text = dataSource.Security.OfflinePasswordValidationWarning
		};

		this.twoFactorWarning = new InfoTextView
		{
			Text = UIResources.lblPromptForTwoFactorWarning
		};

		this.boxCredentialWarning.Add(this.credentialWarning);
		this.boxTwoFactorWarning.Add(this.twoFactorWarning);

		var settings = dataSource.GetEditDataSourceSettings();

		// The chained assignment gives both the prompt checkbox and the warning scroller the same
		// visibility: shown only when offline password validation is supported.
		this.chkPromptForCredentialsBeforeGoingOffline.Visible = this.scrolledWindowWarning.Visible = dataSource.Security.IsOfflinePasswordValidationSupported;
		// The credential warning is hidden when its text is null or empty, even if the surrounding
		// area is shown.
		this.credentialWarning.Visible = !string.IsNullOrEmpty(this.credentialWarning.Text);

		this.chkPromptForTwoFactorBeforeGoingOffline.Visible = dataSource.Security.IsOfflineTwoFactorSupported;
		// The two-factor warning is shown exactly when server-side two-factor is not supported.
		// This is independent of whether the offline two-factor checkbox is visible.
		this.twoFactorWarning.Visible = !dataSource.Security.IsTwoFactorServerSideSupported;

		this.chkPromptRefreshAllVaultsOnStartup.Visible = dataSource.Security.IsPromptRefreshAllVaultsOnStartupSupported;

		// The predicate selects the row whose value equals the saved OfflineMode. The lambda
		// captures the settings object loaded just above.
		EnumHelper.PopulateLocalized(this.cbOfflineMode, value => value == settings.OfflineMode, new Daldevel.RemoteDesktopManager.OfflineMode[] { Daldevel.RemoteDesktopManager.OfflineMode.RestrictedOffline }, null);
		this.sbExpiration.Value = settings.OfflineModeExpiration;
		this.chkPromptRefreshAllVaultsOnStartup.Active = settings.PromptRefreshAllVaultsOnStartup;
		// The checkbox is checked only for PromptForOfflinePassword.Always. Any other stored value
		// shows unchecked and is saved back as Never.
		this.chkPromptForCredentialsBeforeGoingOffline.Active = settings.PromptForOfflinePassword == PromptForOfflinePassword.Always;
		this.chkPromptForTwoFactorBeforeGoingOffline.Active = settings.PromptForTwoFactorBeforeGoingOffline;
		this.sbNotification.Value = settings.OfflineModeExpirationNotification;
		this.sbMaximumDocSize.Value = settings.OfflineModeDocumentSyncMaximumFileSize;
		this.chkRefreshBeforeCopyFromEntry.Active = settings.RefreshBeforeCopyFromEntry;
		this.chkRefreshBeforeEditEntry.Active = settings.RefreshBeforeEditEntry;
		this.chkRefreshBeforeExecuteEntry.Active = settings.RefreshBeforeExecuteEntry;
		this.chkRefreshBeforeViewPassword.Active = settings.RefreshBeforeViewPassword;
	}

	#region base override

	public override bool Save(DataSourceSettings settings)
	{
		// With no active combo row, Save returns false before assigning anything, so the settings
		// object is left untouched.
		if (!this.cbOfflineMode.GetActiveIter(out TreeIter it))
		{
			return false;
		}

		// The mode is read from the value column of the active row, not from its displayed name.
		settings.OfflineMode = (OfflineMode)this.storeOfflineMode.GetValue(it, COMBO_BOX_VALUE);
		// ValueAsInt gives the spin buttons' integer values for the expiration, notification and
		// maximum document size.
		settings.OfflineModeExpiration = this.sbExpiration.ValueAsInt;
		settings.PromptRefreshAllVaultsOnStartup = this.chkPromptRefreshAllVaultsOnStartup.Active;
		settings.PromptForOfflinePassword = this.chkPromptForCredentialsBeforeGoingOffline.Active ? PromptForOfflinePassword.Always : PromptForOfflinePassword.Never;
		settings.PromptForTwoFactorBeforeGoingOffline = this.chkPromptForTwoFactorBeforeGoingOffline.Active;
		settings.OfflineModeExpirationNotification = this.sbNotification.ValueAsInt;
		settings.OfflineModeDocumentSyncMaximumFileSize = this.sbMaximumDocSize.ValueAsInt;
		settings.RefreshBeforeCopyFromEntry = this.chkRefreshBeforeCopyFromEntry.Active;
		settings.RefreshBeforeEditEntry = this.chkRefreshBeforeEditEntry.Active;
		settings.RefreshBeforeExecuteEntry = this.chkRefreshBeforeExecuteEntry.Active;
		settings.RefreshBeforeViewPassword = this.chkRefreshBeforeViewPassword.Active;

		return true;
	}

	#endregion

	#region event

	/// <summary>
	/// Sets the notification spin button's maximum to the current expiration. For example, an
	/// expiration of 30 makes 30 the highest notification value that can be picked.
	/// </summary>
	private void OnExpirationChanged(object sender, EventArgs args)
	{
		this.sbNotification.Adjustment.Upper = this.sbExpiration.ValueAsInt;
	}

	private void OnOfflineModeChange(object sender, EventArgs args)
	{
		// No active row means there is no mode to react to, so the current visibility is left as
		// it is.
		if (!this.cbOfflineMode.GetActiveIter(out TreeIter iter))
		{
			return;
		}

		var value = (Daldevel.RemoteDesktopManager.OfflineMode)this.storeOfflineMode.GetValue(iter, COMBO_BOX_VALUE);

		// Disabled hides the expiration box and the documents frame, but it only desensitizes the
		// notification box. The hidden controls keep their values, and Save still writes them.
		this.boxExpiration.Visible = value != Daldevel.RemoteDesktopManager.OfflineMode.Disabled;
		this.boxNotification.Sensitive = value != Daldevel.RemoteDesktopManager.OfflineMode.Disabled;
		this.frmDocuments.Visible = value != Daldevel.RemoteDesktopManager.OfflineMode.Disabled;
		this.sbMaximumDocSize.Sensitive = value != Daldevel.RemoteDesktopManager.OfflineMode.Disabled;
	}

	#endregion
}
