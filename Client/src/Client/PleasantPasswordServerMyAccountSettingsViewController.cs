/*
 * Edits one user's Pleasant Password Server URL, port, user name and password in a settings form.
 * Four exported properties raise key-value change notifications, so the Cocoa bindings created in
 * AddAccountSpecificRowsToBox keep the controls and the properties in step in both directions. The
 * load, save and clear overrides move values between these properties and a DataSourceUserSettings
 * object. The save location is read and written separately, through
 * DataSourceManager.UserSettings. When a credentials connection was supplied, LoadSettings and
 * SaveSettings decide separately for the host and the credentials whether the values belong to the
 * global user settings or to that connection.
 */
using System;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client
{
    public class PleasantPasswordServerMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        /// <summary>
        /// Null unless the engine constructor received a non-null connection. While it is null,
        /// LoadSettings and SaveSettings take the global user settings path for both the host and
        /// the credentials.
        /// </summary>
        private readonly ConnectionModel credentialsConnectionModel;

        private string password;
        private int port;
        private string url;
        private string username;

        /// <summary>
        /// Leaves credentialsConnectionModel null, so this instance always uses the global user
        /// settings paths.
        /// </summary>
        public PleasantPasswordServerMyAccountSettingsViewController(NativeHandle handle) : base(handle)
        {
        }

        public PleasantPasswordServerMyAccountSettingsViewController(ConnectionEngine engine,
            Connection credentialsConnection) : base(engine)
        {
            if (credentialsConnection != null)
                credentialsConnectionModel = new ConnectionModel(engine, credentialsConnection);
        }

        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.PleasantPasswordServer;
        
        /// <summary>
        /// The exported key "password" must match the key string passed to Bind. The
        /// WillChangeValue and DidChangeValue pair makes a bound control refresh when code assigns
        /// the property, as ClearFields and LoadSettings do.
        /// </summary>
        [Export("password")]
        private string Password
        {
            get => password;
            set
            {
                WillChangeValue("password");
                password = value;
                DidChangeValue("password");
            }
        }

        /// <summary>
        /// Both the port text field and the stepper are bound to this key, so a change made in
        /// either control reaches the other through these notifications.
        /// </summary>
        [Export("port")]
        private int Port
        {
            get => port;
            set
            {
                WillChangeValue("port");
                port = value;
                DidChangeValue("port");
            }
        }

        [Export("url")]
        private string Url
        {
            get => url;
            set
            {
                WillChangeValue("url");
                url = value;
                DidChangeValue("url");
            }
        }

        [Export("username")]
        private string Username
        {
            get => username;
            set
            {
                WillChangeValue("username");
                username = value;
                DidChangeValue("username");
            }
        }

        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            // ContinuouslyUpdatesValue pushes each keystroke into the bound property instead of
            // waiting for editing to end, so the URL button reads the text as currently typed.
            var bindingOptions = new BindingOptions { ContinuouslyUpdatesValue = true };
            
            var txtURL = new UITextFieldCell(200.0f);
            txtURL.NativeTextField.Bind("value", this, "url", bindingOptions);
            
            // The handler reads the bound properties, not the text field, when building the
            // address to open.
            var butURL = new UIButtonCell(Resources.URLTemplate, false);
            butURL.NativeButton.Activated += butURL_Activated;
            
            var txtPort = new UINumFieldCell(50.0f, 0, 30000);
            txtPort.NativeTextField.Bind("value", this, "port", bindingOptions);
            
            var stepPort = new UIStepperCell(50, 30000);
            // The stepper shares the "port" key with the text field but is bound without options,
            // so it uses the default binding behaviour.
            stepPort.NativeStepper.Bind("value", this, "port", null);
            
            box.CreateStandardRow(new UILabelCell(UIResources.lblServiceUrl, 150.0f), txtURL, butURL, txtPort,
                stepPort);

            var txtUsername = new UITextFieldCell(200.0f);
            txtUsername.NativeTextField.Bind("value", this, "username", bindingOptions);
            
            box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 150.0f), txtUsername);

            // The password is masked; the toggle button can reveal it and the options button is
            // hidden.
            var txtPassword = new UIPasswordViewCell(Engine, 200.0f);
            txtPassword.NativePasswordView.TextField.Bind("value", this, "password", bindingOptions);
            txtPassword.NativePasswordView.ShowToggleButton = true;
            txtPassword.NativePasswordView.ShowOptionButton = false;
            
            box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 150.0f), txtPassword);
        }

        /// <summary>
        /// Resets only the form properties. The port of 10001 matches what ClearSettings stores, so
        /// a cleared form and cleared settings agree.
        /// </summary>
        protected override void ClearFields()
        {
            Url = string.Empty;
            Port = 10001;
            Username = string.Empty;
            Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.PleasantPasswordServerWebUrl = string.Empty;
            userSettings.PleasantPasswordServerPort = 10001;
            userSettings.PleasantPasswordServerUserName = string.Empty;
            userSettings.PleasantPasswordServerPassword = string.Empty;
        }

        /// <summary>
        /// The host and the credentials are resolved independently: URL and port follow HostSource,
        /// while user name and password follow HostCredentialSource. For example, with HostSource
        /// set to GlobalSettings and HostCredentialSource set to any other value, the URL and port
        /// come from userSettings and the user name and password come from the connection.
        /// </summary>
        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            if (credentialsConnectionModel?.Credentials == null ||
                credentialsConnectionModel.Credentials.CredentialsConnection.HostSource ==
                CredentialHostResolvingSource.GlobalSettings)
            {
                Url = userSettings.PleasantPasswordServerWebUrl;
                // The stored port is converted with an explicit cast so it fits the int property.
                Port = (int) userSettings.PleasantPasswordServerPort;
            }
            else
            {
                Url = credentialsConnectionModel.Credentials.CredentialsConnection.PleasantPasswordServerWebUrl;
                Port = (int) credentialsConnectionModel.Credentials.CredentialsConnection
                    .PleasantPasswordServerPort;
            }

            if (credentialsConnectionModel?.Credentials == null || 
                credentialsConnectionModel.Credentials.CredentialsConnection.HostCredentialSource ==
                CredentialHostResolvingSource.GlobalSettings)
            {
                Username = userSettings.PleasantPasswordServerUserName;
                Password = userSettings.PleasantPasswordServerPassword;
            }
            else
            {
                Username = credentialsConnectionModel.Credentials.CredentialsConnection.PleasantPasswordServerUserName;
                Password = credentialsConnectionModel.Credentials.CredentialsConnection
                    .PleasantPasswordServerPassword;
            }
        }

        /// <summary>
        /// Reads the save location from DataSourceManager.UserSettings, not from the userSettings
        /// object passed to the other overrides.
        /// </summary>
        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.PleasantPasswordServerSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            // A group is written only when it resolves to the global settings. A group sourced
            // from the connection leaves userSettings unchanged, so edits made to it in the form
            // are not stored by this method.
            if (credentialsConnectionModel?.Credentials?.CredentialsConnection == null 
                || credentialsConnectionModel.Credentials.CredentialsConnection.HostSource ==
                CredentialHostResolvingSource.GlobalSettings)
            {
                userSettings.PleasantPasswordServerWebUrl = Url;
                userSettings.PleasantPasswordServerPort = Port;
            }

            if (credentialsConnectionModel?.Credentials?.CredentialsConnection == null || 
                credentialsConnectionModel.Credentials.CredentialsConnection.HostCredentialSource ==
                CredentialHostResolvingSource.GlobalSettings)
            {
                userSettings.PleasantPasswordServerUserName = Username;
                userSettings.PleasantPasswordServerPassword = Password;
            }
        }

        protected override void SaveSettingsGeneral()
        {
            // saveLocation is inherited state. It is written to the same property that
            // LoadSettingsGeneral reads.
            DataSourceManager.UserSettings.PleasantPasswordServerSaveLocation = saveLocation;
        }

        private void butURL_Activated(object sender, EventArgs e)
        {
            // A null or empty URL shows an error and returns before any connection or reader is
            // created.
            if (string.IsNullOrEmpty(Url))
            {
                UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired, false, false);
                return;
            }

            // A temporary connection carries the current form values and the Pleasant Password
            // Server API credential type, so the reader builds the address from what was typed
            // rather than from saved settings.
            var PPSConection = new Connection();
            PPSConection.Credentials.CredentialType = CredentialResolverConnectionType.PleasantPasswordServerApi;
            PPSConection.Credentials.PleasantPasswordServerWebUrl = Url;
            // Converted to decimal for the credentials property, the reverse of the int cast in
            // LoadSettings.
            PPSConection.Credentials.PleasantPasswordServerPort = (decimal) Port;
            PPSConection.Credentials.PleasantPasswordServerUserName = Username;
            PPSConection.Credentials.PleasantPasswordServerPassword = Password;

            // The using block disposes the reader after the browser call or after the early
            // return.
            using (var PPSReader = new PleasantPasswordServerReader(Engine, PPSConection))
            {
                // If the reader produced no URI or an empty one, no browser opens and no message
                // is shown.
                if (PPSReader.Uri == null || string.IsNullOrEmpty(PPSReader.Uri.ToString()))
                    return;

                WebBrowserService.OpenBrowser(PPSReader.Uri.ToString());
            }
        }
    }
}
