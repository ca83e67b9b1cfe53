/*
 * Editor page for web browser connections. The constructor wraps the password widgets, creates
 * four authentication sub-views and calls LoadSettings, which copies connection values into the
 * widgets and inserts the sub-views into the nbAuthModeDetails notebook. Most signal handlers just
 * call SetControlStates, which works out visibility and sensitivity from the current combo and
 * check selections and from the displayMode field, which OptionChanged updates. SaveInConnection
 * writes widget values back to the target connection, lets each notebook page that implements
 * IConnectionSettingPage save or refuse, and then validates the expanded URL. OptionChanged is
 * forwarded to every notebook page that implements IOptionChangeAware.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Interfaces;
using Client.Services;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;


namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings
{
    [EditorForTypeDescriptor(typeof (WebBrowserConnectionTypeDescriptor))]
    public class WebBrowserConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// These fields are filled from the UI definition when the builder autoconnects this
        /// instance, with each object id matching its field name.
        /// </summary>
        [Builder.Object] private readonly ComboBox cbAuthMode;
        [Builder.Object] private readonly ComboBox cbTabsVisible; 
        [Builder.Object] private readonly ComboBox cbWebBrowserExtensionMode;
        [Builder.Object] private readonly ComboBox cbBrowser;
        [Builder.Object] private readonly CheckButton chkAutoRefresh;
        [Builder.Object] private readonly CheckButton chkForceHttps;
        [Builder.Object] private readonly CheckButton chkRefreshAfterDelay;
        [Builder.Object] private readonly ComboBox cbPrivateSession;
        [Builder.Object] private readonly SizeGroup sgPrivateSession;
        [Builder.Object] private readonly CheckButton chkShowFavicon;
        [Builder.Object] private readonly CheckButton chkShowToolbar;
        [Builder.Object] private readonly CheckButton chkShowUrl;
        [Builder.Object] private readonly CheckButton chkUserDataPath;
        [Builder.Object] private readonly CheckButton chkProfileFolderName;
        [Builder.Object] private readonly Notebook nbAuthModeDetails;
        [Builder.Object] private readonly SpinButton sbAutoRefreshTime;
        [Builder.Object] private readonly SpinButton sbRefreshOnceDelay;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtUrl;
        [Builder.Object] private readonly Entry txtUserDataPath;
        [Builder.Object] private readonly Entry txtProfileFolderName;
        [Builder.Object] private readonly Label lblCompareType;
        [Builder.Object] private readonly ComboBox cbCompareType;
        [Builder.Object] private readonly Label lblRegex;
        [Builder.Object] private readonly Label lblWebBrowser;
        [Builder.Object] private readonly Entry txtRegex;
        [Builder.Object] private readonly Image imgPrivateSessionWarning;
        
        /// <summary>
        /// These widgets are built in code around raw builder objects rather than bound by
        /// attribute.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        private readonly WebBrowserAuthenticationControlIDView authControl;
        private readonly WebBrowserAuthenticationCustomView authCustom;
        private readonly WebBrowserAuthenticationScriptView authScript;
        private readonly WebBrowserAuthenticationSettingsView authSettings;
        /// <summary>
        /// SetControlStates shows or hides each of these two groups as a whole.
        /// </summary>
        private readonly WidgetGroup externalSettings;
        private readonly WidgetGroup chromeSettings;
        /// <summary>
        /// Read from the connection in LoadSettings and written back unchanged in SaveInConnection,
        /// because nothing in this view edits it.
        /// </summary>
        private RecoveryCodeItem[] otpRecoveryCodes;
        private bool hasResolvedOTPCodes;
        /// <summary>
        /// Starts as the connection's display mode and is replaced when OptionChanged receives a
        /// "DisplayMode" value, so the external browser widgets follow the mode chosen on another
        /// page.
        /// </summary>
        private ConnectionDisplayMode displayMode;

        /// <summary>
        /// These properties read the combo selection again on every access, so nothing is cached
        /// between handlers.
        /// </summary>
        private WebBrowserAuthenticationMode CurrentAuthMode => WidgetUtils.GetSelectedValue<WebBrowserAuthenticationMode>(cbAuthMode, -1);
        private BrowserExtensionLinkerCompareType CurrentCompareType => WidgetUtils.GetSelectedValue<BrowserExtensionLinkerCompareType>(cbCompareType, -1);
        private WebBrowserExtensionMode CurrentWebBrowserExtensionMode => WidgetUtils.GetSelectedValue<WebBrowserExtensionMode>(cbWebBrowserExtensionMode, -1);
        private WebPrivateSessionMode CurrentPrivateSessionMode {
            get {
                return WidgetUtils.GetSelectedValue<WebPrivateSessionMode>(cbPrivateSession, -1);
            }
        }
        private WebBrowserApplication WebBrowserApplication => WidgetUtils.GetSelectedValue<WebBrowserApplication>(cbBrowser, -1);
        /// <summary>
        /// True for both regular-expression compare types, and it decides both whether the regex
        /// widgets are visible and whether the regex text is saved.
        /// </summary>
        private bool IsUsingRegex => CurrentCompareType == BrowserExtensionLinkerCompareType.RegularExpression || CurrentCompareType == BrowserExtensionLinkerCompareType.RegularExpressionAscii;

        public WebBrowserConnectionSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            displayMode = connection.DisplayMode;
            // Connection is already set by the base constructor at this point, so TouchConnection
            // below receives a non-null value when one was passed in.
            chromeSettings = new WidgetGroup(chkUserDataPath, chkProfileFolderName, txtUserDataPath, txtProfileFolderName);
            externalSettings = new WidgetGroup(cbBrowser, lblWebBrowser);
            
            // These two groups are not stored, and each one links a path entry to its check box as
            // the MainToggleWidget.
            new WidgetGroup(txtUserDataPath) { MainToggleWidget = chkUserDataPath };
            new WidgetGroup(txtProfileFolderName) { MainToggleWidget = chkProfileFolderName };
            
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butVisibility"))) { TouchConnection = Connection};
            // The strength entry is created only to attach it to txtPassword, and no reference to
            // it is kept.
            new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);

            // These sub-views must exist before LoadSettings runs, because LoadSettings inserts
            // them into the notebook.
            authSettings = new WebBrowserAuthenticationSettingsView(connection);
            authControl = new WebBrowserAuthenticationControlIDView(connection);
            authCustom = new WebBrowserAuthenticationCustomView(connection);
            authScript = new WebBrowserAuthenticationScriptView(connection);

            LoadSettings(connection);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            
            // The URL is checked before any assignment, so an empty URL leaves connectionToSave
            // untouched.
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
            // The flag is always cleared here, because LoadSettings shows a set flag as the
            // UrlAndId extension mode and that choice is saved through WebBrowserExtensionMode
            // instead.
            connectionToSave.Web.EnableWebBrowserExtension = false;
            connectionToSave.Web.BrowserExtensionLinkerCompareType = CurrentCompareType;
            connectionToSave.Web.RegularExpression = IsUsingRegex ? txtRegex.Text : string.Empty;
            connectionToSave.Web.ShowFavicon = chkShowFavicon.Active;
            connectionToSave.Web.ShowUrl = chkShowUrl.Active;
            connectionToSave.Web.ForceHttps = chkForceHttps.Active;
            connectionToSave.Web.ShowToolbar = chkShowToolbar.Active;
            connectionToSave.Web.PrivateSessionMode = CurrentPrivateSessionMode;
            // The same applies to the private session flag: LoadSettings shows it as the Enabled
            // mode, so after saving, only PrivateSessionMode carries it.
            connectionToSave.Web.PrivateSession = false;
            connectionToSave.Web.AutomaticRefresh = chkAutoRefresh.Active;
            // An unchecked box saves 0, so with auto refresh off and the spin at 30, the saved
            // time is 0; on load, a delay of 0 leaves the delayed refresh box unchecked.
            connectionToSave.Web.AutomaticRefreshTime = chkAutoRefresh.Active ? sbAutoRefreshTime.ValueAsInt : 0;
            connectionToSave.Web.DelayedRefreshTime = chkRefreshAfterDelay.Active ? sbRefreshOnceDelay.ValueAsInt : 0;
            // An unchecked path saves an empty string, which matches LoadSettings, where the box
            // is active only for a non-empty value.
            connectionToSave.Web.UserDataPath = chkUserDataPath.Active ? txtUserDataPath.Text : string.Empty;
            connectionToSave.Web.ProfileFolderName = chkProfileFolderName.Active ? txtProfileFolderName.Text : string.Empty;
            connectionToSave.MetaInformation.OTPRecoveryCodes = otpRecoveryCodes;
            connectionToSave.Web.TabPageMode = WidgetUtils.GetSelectedValue<WebTabPageMode>(cbTabsVisible, -1);
            connectionToSave.Web.AuthenticationMode = WidgetUtils.GetSelectedValue<WebBrowserAuthenticationMode>(cbAuthMode, -1);

            // Sub-pages save after the main fields, so if one of them fails, the values already
            // assigned above stay in connectionToSave.
            foreach (var o in nbAuthModeDetails)
            {
                if (o is IConnectionSettingPage idv && !idv.SaveInConnection(connectionToSave))
                {
                    return false;
                }
            }

            // The save result comes from this check: the URL is extracted from the text, its
            // variables are expanded against connectionToSave, and then it is validated, with a
            // message shown on failure.
            return ValidationHelper.IsValidWebUrlWithMessage(VariableManager.FormatAddhoc(WebBrowserManager.ExtractUrl(txtUrl.Text), true, connectionToSave), false);
        }

        public void OptionChanged(string optionName, object option)
        {
            if(optionName == "DisplayMode" && option is ConnectionDisplayMode mode)
            {
                displayMode = mode;
                SetControlStates();
            }

            // Every option, including DisplayMode, is passed on to the notebook pages.
            foreach (var o in nbAuthModeDetails)
            {
                if (o is IOptionChangeAware idv)
                {
                    idv.OptionChanged(optionName, option);
                }
            }
        }

        private void LoadSettings(Connection connection)
        {
            txtUrl.Text = connection.WebBrowserUrl;
            txtUsername.Text = connection.Web.UserName;
            txtDomain.Text = connection.Web.Domain;
            txtPassword.Password = connection.Web.Password;

            var tabSettings = LocalizationManager.Source.GetTranslationWithNull("tpSettings", LocalizationManager.UICulture);
            var tabIds = LocalizationManager.Source.GetTranslationWithNull("tpHtmlControlID", LocalizationManager.UICulture);
            var tabCustom = LocalizationManager.Source.GetTranslationWithNull("tpCustom", LocalizationManager.UICulture);
            var tabScripts = LocalizationManager.Source.GetTranslationWithNull("tpScript", LocalizationManager.UICulture);
            // Custom is inserted at position 3 and Script then at 2, so Script always ends up in
            // front of Custom.
            nbAuthModeDetails.InsertPage(authSettings, new Label(tabSettings), 0);
            nbAuthModeDetails.InsertPage(authControl, new Label(tabIds), 1);
            nbAuthModeDetails.InsertPage(authCustom, new Label(tabCustom), 3);
            nbAuthModeDetails.InsertPage(authScript, new Label(tabScripts), 2);

            // When the connection's extension flag is set, UrlAndId is selected whatever mode is
            // stored.
            if (connection.Web.EnableWebBrowserExtension)
            {
                WidgetUtils.PopulateLocalized(cbWebBrowserExtensionMode, value => value == WebBrowserExtensionMode.UrlAndId);
            }
            else
            {
                WidgetUtils.PopulateLocalized(cbWebBrowserExtensionMode, value => value == connection.Web.WebBrowserExtensionMode);
            }

            WidgetUtils.PopulateLocalized(cbCompareType, value => value == connection.Web.BrowserExtensionLinkerCompareType);
            
            txtRegex.Text = connection.Web.RegularExpression;

            WidgetUtils.PopulateLocalized(cbAuthMode, value => value == connection.Web.AuthenticationMode, new []{ WebBrowserAuthenticationMode.None, WebBrowserAuthenticationMode.CredentialMapping });
            
            // The connection's current browser is removed from this list before it is passed; for
            // example, a connection on WebView2 passes only InternetExplorer.
            var browserValues = new List<WebBrowserApplication>
                { WebBrowserApplication.InternetExplorer, WebBrowserApplication.WebView2 };
            browserValues.Remove(connection.WebBrowserApplication);
            WidgetUtils.PopulateLocalized(cbBrowser, value => value == connection.WebBrowserApplication, browserValues.ToArray());

            chkShowFavicon.Active = Connection.Web.ShowFavicon;
            chkShowUrl.Active = Connection.Web.ShowUrl;
            chkForceHttps.Active = Connection.Web.ForceHttps;
            chkShowToolbar.Active = Connection.Web.ShowToolbar;

            // A set PrivateSession flag overrides the stored mode with Enabled, and the Default
            // entry's label adds the global option's value in parentheses.
            var mode = connection.Web.PrivateSession ? WebPrivateSessionMode.Enabled : connection.Web.PrivateSessionMode;
            // PrivateMode is passed in the list only when it is not the mode being shown.
            WidgetUtils.PopulateLocalized(cbPrivateSession, mode, mode == WebPrivateSessionMode.PrivateMode ? [] : [WebPrivateSessionMode.PrivateMode], new Dictionary<WebPrivateSessionMode, string>() { { WebPrivateSessionMode.Default, $"{BusinessResources.WebPrivateSessionMode_Default} ({LocalizationManager.GetEnumText(OptionManager.Options.WebPrivateSessionMode)})" } });
            
            var mandatedRefreshTime = connection.Web.AutomaticRefreshTime;
            chkAutoRefresh.Active = connection.Web.AutomaticRefresh;
            chkUserDataPath.Active = !string.IsNullOrEmpty(connection.Web.UserDataPath);
            chkProfileFolderName.Active = !string.IsNullOrEmpty(connection.Web.ProfileFolderName);
            txtUserDataPath.Text = connection.Web.UserDataPath;
            txtProfileFolderName.Text = connection.Web.ProfileFolderName;
            sbAutoRefreshTime.Sensitive = connection.Web.AutomaticRefresh;
            // A stored time of 0 or less shows 1, so checking the box starts from 1 rather than 0.
            sbAutoRefreshTime.Value = mandatedRefreshTime > 0 ? mandatedRefreshTime : 1;
            // The delayed refresh box and spin sensitivity both come from the stored delay being
            // greater than 0.
            chkRefreshAfterDelay.Active = connection.Web.DelayedRefreshTime > 0;
            sbRefreshOnceDelay.Sensitive = connection.Web.DelayedRefreshTime > 0;
            sbRefreshOnceDelay.Value = connection.Web.DelayedRefreshTime;

            WidgetUtils.PopulateLocalized(cbTabsVisible, value => value == connection.Web.TabPageMode);

            otpRecoveryCodes = connection.MetaInformation.OTPRecoveryCodes;
        }

        /// <summary>
        /// This is called by nearly every handler and works from the live selections, so the order
        /// of user actions does not matter.
        /// </summary>
        private void SetControlStates()
        {
            var authMode = CurrentAuthMode;
            // The sub-view is told the auth mode first, and the ControlID page is shown only for
            // the Default mode.
            authSettings.OnAuthenticationModeChanged(authMode);
            
            authControl.Visible = authMode == WebBrowserAuthenticationMode.Default;
            sbAutoRefreshTime.Sensitive = chkAutoRefresh.Active;
            sbRefreshOnceDelay.Sensitive = chkRefreshAfterDelay.Active;

            lblRegex.Visible = txtRegex.Visible = IsUsingRegex;

            externalSettings.Visible = displayMode == ConnectionDisplayMode.External;
            // The Chrome path options appear only when the external browser widgets are shown and
            // Chrome is selected.
            chromeSettings.Visible = externalSettings.Visible && WebBrowserApplication == WebBrowserApplication.Chrome;

            // The warning appears only when the PrivateMode entry is selected.
            imgPrivateSessionWarning.Visible = WidgetUtils.GetSelectedValue<WebPrivateSessionMode>(cbPrivateSession, -1) == WebPrivateSessionMode.PrivateMode;
        }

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

        private void OnFavIcon(object sender, EventArgs args)
        {
            // Nothing happens for an empty URL, and the ConnectionImage change is signalled only
            // when a favicon is returned.
            if (Connection == null || string.IsNullOrEmpty(txtUrl.Text))
            {
                return;
            }


            var image = ImageManager.GetFavicon(txtUrl.Text, null);

            if (image != null)
            {
                OptionChangeManager.SignalChanges(this, "ConnectionImage", image);
            }
        }

        private void OnEquivalentURLs(object sender, EventArgs args)
        {
            // The window receives an array copy of the list, and the result is written straight to
            // Connection only on OK, not through SaveInConnection.
            var window = new EquivalentUrlsWindow(Connection.Web.EquivalentUrlItemsList.ToArray());
            if (window.Run() == (int)ResponseType.Ok)
            {
                Connection.Web.EquivalentUrlItems = window.EquivalentUrlItems;
            }

            // The window is disposed after both OK and cancel.
            window.Dispose();
        }

        private void OnNavigate(object sender, EventArgs args)
        {
            WebBrowserService.OpenBrowser(txtUrl.Text);
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            var returnPassword = UIManager.ShowPasswordGenerator(true);

            // An empty or null result from the generator keeps the current password.
            txtPassword.Password = !string.IsNullOrEmpty(returnPassword) ? returnPassword : txtPassword.Password;
        }

        private void OnRefreshOnce(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnSecurityQuestions(object sender, EventArgs args)
        {
            // The window is modal, and it is disposed after it closes whatever the response.
            var window = new WebDataEntrySecurityQuestionsWindow(Connection, false);
            window.Run();
            window.Dispose();
        }

        private void OnUrlChanged(object sender, EventArgs args)
        {
            // The URL change is signalled first, and authControl stays null until the constructor
            // assigns it, so changes made before that point only signal.
            OptionChangeManager.SignalChanges(sender, "WebsiteUrl", txtUrl.Text);

            if (authControl == null)
            {
                return;
            }

            authControl.Url = txtUrl.Text;
        }

        private void OnBrowerApplicationChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnWebPrivateSessionModeChanged(object sender, EventArgs e)
        {
            SetControlStates();
        }
    }
}
