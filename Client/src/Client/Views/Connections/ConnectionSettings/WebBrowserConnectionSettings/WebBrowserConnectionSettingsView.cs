/*
 * Edits the web browser settings of a connection in a GTK form. The constructor builds helper
 * widgets and four authentication sub-views, then LoadSettings fills the controls from the
 * connection and inserts those sub-views as pages of the nbAuthModeDetails notebook. Signal
 * handlers and OptionChanged all go through SetControlStates, which recomputes visibility and
 * sensitivity from the current selections and the display mode held in displayMode.
 * SaveInConnection refuses an empty URL, copies the controls into the target connection, lets each
 * notebook page that is a settings page save its own part, and ends by validating the URL after
 * variable formatting.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.SDK2Connector;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings;

[EditorForTypeDescriptor(typeof(WebBrowserConnectionTypeDescriptor))]
public class WebBrowserConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
{
	/// <summary>
	/// These properties read the combo boxes on every access, so they reflect the user's current
	/// choice rather than the values loaded from the connection.
	/// </summary>
	private WebBrowserAuthenticationMode CurrentAuthMode => WidgetUtils.GetSelectedValue<WebBrowserAuthenticationMode>(cbAuthMode);

	private BrowserExtensionLinkerCompareType CurrentCompareType => WidgetUtils.GetSelectedValue<BrowserExtensionLinkerCompareType>(cbCompareType);

	private WebBrowserExtensionMode CurrentWebBrowserExtensionMode => WidgetUtils.GetSelectedValue<WebBrowserExtensionMode>(cbWebBrowserExtensionMode);

	private WebPrivateSessionMode CurrentPrivateSessionMode => WidgetUtils.GetSelectedValue<WebPrivateSessionMode>(cbPrivateSession);

	private WebBrowserApplication WebBrowserApplication => WidgetUtils.GetSelectedValue<WebBrowserApplication>(cbBrowser);
	/// <summary>
	/// Recovery codes have no control here; they are copied from the connection at load and written
	/// back unchanged on save.
	/// </summary>
	private RecoveryCodeItem[] otpRecoveryCodes;
	private bool hasResolvedOTPCodes = false;
	/// <summary>
	/// True only for the two regex compare types; it decides both whether the regex field is shown
	/// and whether its text is saved or cleared.
	/// </summary>
	private bool IsUsingRegex => CurrentCompareType == BrowserExtensionLinkerCompareType.MatchRegEx || CurrentCompareType == BrowserExtensionLinkerCompareType.ContainRegEx;
	/// <summary>
	/// Starts from the connection's display mode and afterwards changes only through OptionChanged,
	/// so it follows the edited option rather than the stored connection.
	/// </summary>
	private ConnectionDisplayMode displayMode;

	public WebBrowserConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
		: base(engine, connection, connectionEditMode)
	{
		displayMode = connection.DisplayMode;
		// Grouping lets SetControlStates show or hide the Chrome profile controls and the browser
		// picker each as one unit.
		chromeSettings = new(chkUserDataPath, chkProfileFolderName, txtUserDataPath, txtProfileFolderName);
		externalSettings = new(cbBrowser, lblWebBrowser);
		// These groups are not kept in fields; each pairs a path entry with its check button as
		// the main toggle widget.
		new WidgetGroup(txtUserDataPath) { MainToggleWidget = chkUserDataPath };
		new WidgetGroup(txtProfileFolderName) { MainToggleWidget = chkProfileFolderName };

		// The password entry wraps the builder objects for the field and its visibility button,
		// and gets the base class's Connection as TouchConnection.
		txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibility")))
		{
			TouchConnection = Connection
		};

		txtPasswordStrength.PasswordEntry = txtPassword;
		// The four authentication sub-views must exist before LoadSettings runs, because it
		// inserts them into the notebook.
		authSettings = new(Engine, connection);
		authControl = new(Engine, connection);
		authCustom = new(Engine, connection);
		authScript = new(Engine, connection);
		LoadSettings(connection);
	}

	public override bool SaveInConnection(Connection connectionToSave)
	{
		// An empty URL stops the save with an error before any field of connectionToSave is
		// changed.
		if (string.IsNullOrEmpty(txtUrl.Text))
		{
			UIManager.ShowErrorMessage(MsgResources.TheWebBrowserUrlIsRequired);
			return false;
		}

		connectionToSave.WebBrowserUrl = txtUrl.Text;

		connectionToSave.Web.UserName = txtUsername.Text;
		connectionToSave.Web.Domain = txtDomain.Text;
		connectionToSave.Web.Password = txtPassword.Password;
		connectionToSave.Web.WebBrowserExtensionMode = CurrentWebBrowserExtensionMode;
		connectionToSave.WebBrowserApplication = WebBrowserApplication;
		// The legacy extension flag is always cleared on save; LoadSettings shows a connection
		// that had it set as Override, so saving keeps that meaning in WebBrowserExtensionMode.
		connectionToSave.Web.EnableWebBrowserExtension = false;

		connectionToSave.Web.BrowserExtensionLinkerCompareType = CurrentCompareType;
		connectionToSave.Web.RegularExpression = IsUsingRegex ? txtRegex.Text : string.Empty;
		connectionToSave.Web.ShowFavicon = chkShowFavicon.Active;
		connectionToSave.Web.ShowUrl = chkShowUrl.Active;
		connectionToSave.Web.ForceHttps = chkForceHttps.Active;
		connectionToSave.Web.ShowToolbar = chkShowToolbar.Active;
		connectionToSave.Web.PrivateSessionMode = CurrentPrivateSessionMode;
		// The legacy private-session flag is cleared here; LoadSettings already showed it as
		// Enabled, so the mode saved above carries it forward.
		connectionToSave.Web.PrivateSession = false;

		connectionToSave.Web.AutomaticRefresh = chkAutoRefresh.Active;
		// Disabled refresh options save as 0. For example, an unchecked delayed refresh with 30 in
		// its spin button stores DelayedRefreshTime 0, which LoadSettings later reads back as
		// unchecked.
		connectionToSave.Web.AutomaticRefreshTime = chkAutoRefresh.Active ? sbAutoRefreshTime.ValueAsInt : 0;
		connectionToSave.Web.DelayedRefreshTime = chkRefreshAfterDelay.Active ? sbRefreshOnceDelay.ValueAsInt : 0;
		connectionToSave.Web.AllowAnyAdditionalHosts = chkAllowAnyAdditionalHostsWithDaldevelGateway.Active;

		// Unchecked path options save as empty strings, and LoadSettings treats an empty string as
		// unchecked.
		connectionToSave.Web.UserDataPath = chkUserDataPath.Active ? txtUserDataPath.Text : string.Empty;
		connectionToSave.Web.ProfileFolderName = chkProfileFolderName.Active ? txtProfileFolderName.Text : string.Empty;

		connectionToSave.MetaInformation.OTPRecoveryCodes = otpRecoveryCodes;
		connectionToSave.Web.TabPageMode = WidgetUtils.GetSelectedValue<WebTabPageMode>(cbTabsVisible);

		connectionToSave.Web.AuthenticationMode = WidgetUtils.GetSelectedValue<WebBrowserAuthenticationMode>(cbAuthMode);

		// Each notebook page that is a settings page saves its own fields; the first one returning
		// false ends the save with false, while the fields already written above stay in
		// connectionToSave.
		foreach (var widget in (Gtk.Container)nbAuthModeDetails)
		{
			if (widget is IConnectionSettingPage connectionSettingPage)
			{
				if (!connectionSettingPage.SaveInConnection(connectionToSave))
				{
					return false;
				}
			}
		}

		// The stored WebBrowserUrl stays the raw text; only validation uses the extracted URL with
		// variables formatted against the target connection, and its result, which may come with a
		// message, is the save result.
		string url = WebBrowserManager.ExtractUrl(txtUrl.Text);

		return ValidationHelper.IsValidWebUrlWithMessage(VariableManager.FormatAddhoc(url, true, connectionToSave));
	}

	public void OptionChanged(string optionName, object option)
	{
		// Only a DisplayMode change carrying a ConnectionDisplayMode updates this view, after
		// which the control states are recomputed.
		if (optionName == "DisplayMode" && option is ConnectionDisplayMode dplMode)
		{
			displayMode = dplMode;
			SetControlStates();
		}

		// Every option change, DisplayMode included, is passed on to notebook pages that also
		// react to option changes.
		foreach (var widget in (Gtk.Container)nbAuthModeDetails)
		{
			if (widget is IOptionChangeAware wdgt)
			{
				wdgt.OptionChanged(optionName, option);
			}
		}
	}

	private void LoadSettings(Connection connection)
	{
		txtUrl.Text = connection.WebBrowserUrl;
		txtUsername.Text = connection.Web.UserName;
		txtDomain.Text = connection.Web.Domain;
		txtPassword.Password = connection.Web.Password;
		// Tab titles are looked up by key in the current UI culture.
		string sTpSettings = LocalizationManager.Source.GetTranslationWithNull("tpSettings", LocalizationManager.UICulture);
		string sTpHtmlControlID = LocalizationManager.Source.GetTranslationWithNull("tpHtmlControlID", LocalizationManager.UICulture);
		string sTpScript = LocalizationManager.Source.GetTranslationWithNull("tpScript", LocalizationManager.UICulture);
		string sTpCustom = LocalizationManager.Source.GetTranslationWithNull("tpCustom", LocalizationManager.UICulture);
		// Starting from an empty notebook, GTK appends authCustom because index 3 is past the end,
		// then inserting authScript at 2 moves it to 3, giving the order settings, control ID,
		// script, custom.
		nbAuthModeDetails.InsertPage(authSettings, new Gtk.Label(sTpSettings), 0);
		nbAuthModeDetails.InsertPage(authControl, new Gtk.Label(sTpHtmlControlID), 1);
		nbAuthModeDetails.InsertPage(authCustom, new Gtk.Label(sTpCustom), 3);
		nbAuthModeDetails.InsertPage(authScript, new Gtk.Label(sTpScript), 2);		

		// A connection with the legacy extension flag shows as Override whatever its stored mode;
		// SaveInConnection then clears the flag.
		if (connection.Web.EnableWebBrowserExtension) // Legacy 
		{
			cbWebBrowserExtensionMode.PopulateLocalized<WebBrowserExtensionMode>(value => value == WebBrowserExtensionMode.Override);
		}
		else
		{
			cbWebBrowserExtensionMode.PopulateLocalized<WebBrowserExtensionMode>(value => value == connection.Web.WebBrowserExtensionMode);
		}

		cbCompareType.PopulateLocalized<BrowserExtensionLinkerCompareType>(value => value == connection.Web.BrowserExtensionLinkerCompareType);
		txtRegex.Text = connection.Web.RegularExpression;

		// CredSsp and NTLM are passed as an array next to the selection predicate, the same call
		// shape used for the browser combo below.
		cbAuthMode.PopulateLocalized(
			value => value == connection.Web.AuthenticationMode,
			new[]
			{
				WebBrowserAuthenticationMode.CredSsp,
				WebBrowserAuthenticationMode.NTLM,
			});

		// The array holds InternetExplorer and ExternalBrowser minus the connection's current
		// application; for example a connection already using ExternalBrowser passes only
		// InternetExplorer.
		List<WebBrowserApplication> allowedApplications = new List<WebBrowserApplication> { WebBrowserApplication.InternetExplorer, WebBrowserApplication.ExternalBrowser };
		allowedApplications.Remove(connection.WebBrowserApplication);

		cbBrowser.PopulateLocalized(
			value => value == connection.WebBrowserApplication,
			allowedApplications.ToArray());

		chkShowFavicon.Active = Connection.Web.ShowFavicon;
		chkShowUrl.Active = Connection.Web.ShowUrl;
		chkForceHttps.Active = Connection.Web.ForceHttps;
		chkShowToolbar.Active = Connection.Web.ShowToolbar;

		// The legacy private-session flag wins over the stored mode and shows as Enabled.
		var privateMode = connection.Web.PrivateSession ? WebPrivateSessionMode.Enabled : connection.Web.PrivateSessionMode;
		// The insecure single instance (legacy) mode is offered only when it is already the current mode. The Default label appends
		// the global option, for example "Default (Private)".
		cbPrivateSession.PopulateLocalized(privateMode,
			privateMode == WebPrivateSessionMode.InsecureSingleInstance ? Array.Empty<WebPrivateSessionMode>() : new[] { WebPrivateSessionMode.InsecureSingleInstance },
			new Dictionary<WebPrivateSessionMode, string>(){
				{WebPrivateSessionMode.Default, $"{BusinessResources.WebPrivateSessionMode_Default} ({Daldevel.RemoteDesktopManager.Managers.LocalizationManager.GetEnumText(OptionManager.Options.WebPrivateSessionMode)})"}
			});

		// The refresh spin shows at least 1: a stored time of 0 displays as 1 while the check
		// follows AutomaticRefresh, and an unchecked option saves back as 0 anyway.
		int refreshRateValue = connection.Web.AutomaticRefreshTime;
		chkAutoRefresh.Active = connection.Web.AutomaticRefresh;
		chkUserDataPath.Active = !string.IsNullOrEmpty(connection.Web.UserDataPath);
		chkProfileFolderName.Active = !string.IsNullOrEmpty(connection.Web.ProfileFolderName);
		txtUserDataPath.Text = connection.Web.UserDataPath;
		txtProfileFolderName.Text = connection.Web.ProfileFolderName;
		sbAutoRefreshTime.Sensitive = connection.Web.AutomaticRefresh;
		sbAutoRefreshTime.Value = refreshRateValue > 0 ? refreshRateValue : 1;

		// Delayed refresh has no separate flag: any positive DelayedRefreshTime means enabled,
		// matching SaveInConnection, which stores 0 when unchecked.
		chkRefreshAfterDelay.Active = connection.Web.DelayedRefreshTime > 0;
		sbRefreshOnceDelay.Sensitive = connection.Web.DelayedRefreshTime > 0;
		sbRefreshOnceDelay.Value = connection.Web.DelayedRefreshTime;
		chkAllowAnyAdditionalHostsWithDaldevelGateway.Active = connection.Web.AllowAnyAdditionalHosts;
		cbTabsVisible.PopulateLocalized<WebTabPageMode>(value => value == connection.Web.TabPageMode);

		otpRecoveryCodes = connection.MetaInformation.OTPRecoveryCodes;
	}

	private void SetControlStates()
	{
		// Every dependent state is recomputed from fresh selections, so each handler only needs to
		// call this method.
		WebBrowserAuthenticationMode authMode = CurrentAuthMode;
		// The settings sub-view adapts to the mode itself; the control ID page is visible only for
		// HtmlControlId.
		authSettings.OnAuthenticationModeChanged(authMode);
		authControl.Visible = authMode == WebBrowserAuthenticationMode.HtmlControlId;
		sbAutoRefreshTime.Sensitive = chkAutoRefresh.Active;
		sbRefreshOnceDelay.Sensitive = chkRefreshAfterDelay.Active;
		lblRegex.Visible = txtRegex.Visible = IsUsingRegex;

		// External-browser widgets follow displayMode from OptionChanged, and the Chrome profile
		// widgets also need Chrome selected as the browser.
		externalSettings.Visible = displayMode == ConnectionDisplayMode.External;
		chromeSettings.Visible = externalSettings.Visible && WebBrowserApplication == WebBrowserApplication.Chrome;
		// The warning marks the insecure single instance (legacy) private-session mode.
		imgPrivateSessionWarning.Visible = cbPrivateSession.GetSelectedValue<WebPrivateSessionMode>() == WebPrivateSessionMode.InsecureSingleInstance;
	}

	/// <summary>
	/// This handler and the two after it have no logic of their own; they only recompute control
	/// states.
	/// </summary>
	private void OnAuthenticationModeChanged(object sender, EventArgs args)
	{
		SetControlStates();
	}

	private void OnAutomaticRefresh(object sender, EventArgs args)
	{
		SetControlStates();
	}

	private void OnCompareType(object sender, EventArgs args)
	{
		SetControlStates();
	}

	/// <summary>
	/// Fetches the favicon for the raw URL text and signals a ConnectionImage change only when the
	/// text is not empty and an icon comes back.
	/// </summary>
	private void OnFavIcon(object sender, EventArgs args)
	{
		if (Connection is not null && !string.IsNullOrEmpty(txtUrl.Text))
		{
			var icon = ImageManager.GetFavicon(txtUrl.Text);
			if (icon is not null)
			{
				OptionChangeManager.SignalChanges(this, "ConnectionImage", icon);
			}
		}
	}

	/// <summary>
	/// The equivalent URLs are replaced only when the dialog returns Ok, and go straight into
	/// Connection instead of waiting for SaveInConnection; the window is disposed after Run returns
	/// either way.
	/// </summary>
	private void OnEquivalentURLs(object sender, EventArgs args)
	{
		EquivalentUrlsWindow window = new(Connection.Web.EquivalentUrlItemsList.ToArray());
		if (window.Run() == (int)Gtk.ResponseType.Ok)
		{
			Connection.Web.EquivalentUrlItems = window.EquivalentUrlItems;
		}
		window.Dispose();
	}

	private void OnNavigate(object sender, EventArgs args)
	{
		// Opens the raw URL text, without the extraction and variable formatting used when saving.
		WebBrowserService.OpenBrowser(txtUrl.Text);
	}

	private void OnPasswordGenerator(object sender, EventArgs args)
	{
		// The generator follows the connection's password complexity; an empty or null result
		// keeps the current password.
		var passwordComplexity = PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId);
		string sPassword = UIManager.ShowPasswordGenerator(Engine, true, passwordComplexity);
		txtPassword.Password = !string.IsNullOrEmpty(sPassword) ? sPassword : txtPassword.Password;
	}

	private void OnRefreshOnce(object sender, EventArgs e)
	{
		SetControlStates();
	}

	private void OnSecurityQuestions(object sender, EventArgs args)
	{
		// The dialog works on Connection directly and its response is not checked.
		var window = new WebDataEntrySecurityQuestionsWindow(Connection);
		window.Run();
		window.Dispose();
	}

	private void OnUrlChanged(object sender, EventArgs args)
	{
		// Each URL edit is broadcast as WebsiteUrl and mirrored to the control ID page; the null
		// check covers calls made before the constructor has created authControl.
		OptionChangeManager.SignalChanges(sender, "WebsiteUrl", txtUrl.Text);
		if (authControl is not null)
		{
			authControl.Url = txtUrl.Text;
		}
	}

	private void OnBrowerApplicationChanged(object sender, EventArgs args)
	{
		SetControlStates();
	}

	private void OnWebPrivateSessionModeChanged(object sender, EventArgs e)
	{
		SetControlStates();
	}

#pragma warning disable 0649
	/// <summary>
	/// Fields with Gtk.Builder.Object are set by the GTK builder rather than in code, which is why
	/// warning 0649 is turned off around them.
	/// </summary>
	[Gtk.Builder.Object] private readonly Gtk.ComboBox cbAuthMode;
	[Gtk.Builder.Object] private readonly Gtk.ComboBox cbTabsVisible;
	[Gtk.Builder.Object] private readonly Gtk.ComboBox cbWebBrowserExtensionMode;
	[Gtk.Builder.Object] private readonly Gtk.ComboBox cbBrowser;
	[Gtk.Builder.Object] private readonly Gtk.CheckButton chkAutoRefresh;
	[Gtk.Builder.Object] private readonly Gtk.CheckButton chkForceHttps;
	[Gtk.Builder.Object] private readonly Gtk.CheckButton chkRefreshAfterDelay;
	[Gtk.Builder.Object] private readonly Gtk.ComboBox cbPrivateSession;
	[Gtk.Builder.Object] private readonly Gtk.SizeGroup sgPrivateSession;
	[Gtk.Builder.Object] private readonly Gtk.CheckButton chkShowFavicon;
	[Gtk.Builder.Object] private readonly Gtk.CheckButton chkShowToolbar;
	[Gtk.Builder.Object] private readonly Gtk.CheckButton chkShowUrl;
	[Gtk.Builder.Object] private readonly Gtk.CheckButton chkUserDataPath;
	[Gtk.Builder.Object] private readonly Gtk.CheckButton chkProfileFolderName;
	[Gtk.Builder.Object] private readonly Gtk.Notebook nbAuthModeDetails;
	[Gtk.Builder.Object] private readonly Gtk.SpinButton sbAutoRefreshTime;
	[Gtk.Builder.Object] private readonly Gtk.SpinButton sbRefreshOnceDelay;
	[Gtk.Builder.Object] private readonly Gtk.CheckButton chkAllowAnyAdditionalHostsWithDaldevelGateway;
	[Gtk.Builder.Object] private readonly Gtk.Entry txtDomain;
	[Gtk.Builder.Object] private readonly Gtk.Entry txtUsername;
	[Gtk.Builder.Object] private readonly Gtk.Entry txtUrl;
	[Gtk.Builder.Object] private readonly Gtk.Entry txtUserDataPath;
	[Gtk.Builder.Object] private readonly Gtk.Entry txtProfileFolderName;
	[Gtk.Builder.Object] private readonly Gtk.Label lblCompareType;
	[Gtk.Builder.Object] private readonly Gtk.ComboBox cbCompareType;
	[Gtk.Builder.Object] private readonly Gtk.Label lblRegex;
	[Gtk.Builder.Object] private readonly Gtk.Label lblWebBrowser;
	[Gtk.Builder.Object] private readonly Gtk.Entry txtRegex;
	[Gtk.Builder.Object] private readonly Gtk.Image imgPrivateSessionWarning;
	[Gtk.Builder.Object] private readonly PasswordStrength txtPasswordStrength;

	/// <summary>
	/// These fields are created in the constructor rather than taken from the builder.
	/// </summary>
	private readonly PasswordEntry txtPassword;
	private readonly WebBrowserAuthenticationControlIDView authControl;
	private readonly WebBrowserAuthenticationCustomView authCustom;
	private readonly WebBrowserAuthenticationScriptView authScript;
	private readonly WebBrowserAuthenticationSettingsView authSettings;
	private readonly WidgetGroup externalSettings;
	private readonly WidgetGroup chromeSettings;
#pragma warning restore 0649
}
