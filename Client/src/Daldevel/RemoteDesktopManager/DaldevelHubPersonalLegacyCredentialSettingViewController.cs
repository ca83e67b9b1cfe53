/*
 * Edits the personal hub credential settings of a connection, with every control bound to
 * ConnectionModel.Credentials. LoadView builds the grid, and that creates butEntry, the field
 * Release later detaches from. Pressing the entry button runs BrowseEntries, which works through
 * these steps: pick a username from account settings or from this editor, pick the server, sign
 * in, find the user's vault, then show a picker. The ID and name of the chosen entry are written
 * back into the credentials. OnBeforeOKClick checks the same flags the bindings use, so only the
 * fields that apply are required.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Ties this controller to the given credential descriptor type.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DaldevelHubPersonalLegacyCredentialResolverConnectionTypeDescriptor))]
    public class DaldevelHubPersonalLegacyCredentialSettingViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Kept as a field so Release can remove the handler added in BuildGrid and so
        /// ConnectToHubWithLucid can toggle it.
        /// </summary>
        private UIButtonCell butEntry;

        public DaldevelHubPersonalLegacyCredentialSettingViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

		// Used when loading from storyboard
		[Export("initWithCoder:")]
		public DaldevelHubPersonalLegacyCredentialSettingViewController(NSCoder coder) : base(coder)
		{
		}

        public DaldevelHubPersonalLegacyCredentialSettingViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor, USER_CONTROL_NAME, NSBundle.MainBundle)
        {
        }

		private const string USER_CONTROL_NAME = "DaldevelHubPersonalCredentialSettingView";

        /// <summary>
        /// The view is built in code, and BuildGrid must run after it because it embeds into
        /// this.View and sizes it.
        /// </summary>
        public override void LoadView()
        {
            View = new BaseView(Engine);
            BuildGrid();
        }

        /// <summary>
        /// The checks short-circuit, so only the first error is shown. For example, with
        /// UseMyAccountSettings on and the username empty, the first check passes. If
        /// AlwaysPromptWithList is then off and EntryName is empty, the method fails with
        /// EntryIsRequired.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            
            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.DaldevelHubPersonalUsername) && !this.ConnectionModel.Credentials.DaldevelHubPersonalUseMyAccountSettings)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired, this.ConnectionModel.Credentials.DaldevelHubPersonalUsername, false);
                return false;
            }

            else if (!this.ConnectionModel.Credentials.DaldevelHubPersonalAlwaysPromptWithList && string.IsNullOrEmpty(this.ConnectionModel.Credentials.DaldevelHubPersonalEntryName))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.EntryIsRequired, this.ConnectionModel.Credentials.DaldevelHubPersonalEntryName, false);
                return false;
            }

            return true;
        }

        public override bool Release()
        {
            if (base.Release())
            {
                return false;
            }

            // Detaches the handler attached in BuildGrid, so the button no longer calls into this
            // controller.
            this.butEntry.Activated -= this.EntryBut_Activated;

            return true;
        }

        private void BrowseEntries(bool isRetry = false)
        {
            string username;

            // Account settings supply the username only when the checkbox is set and policy does
            // not disable them. Otherwise the username typed in this editor is used.
            if (this.ConnectionModel.Credentials.DaldevelHubPersonalUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(this.Engine, this.Engine.Context.UserSettings.HubPersonalSaveLocation);

                // When no username is stored, the account settings dialog opens. A false result
                // abandons browsing.
                if (string.IsNullOrEmpty(userSettings.HubPersonalUsername))
                {
                    if (!Kernel.UIService.ShowMyAccountSettings(this.Engine, MyAccountSettingsType.DaldevelHubPersonal))
                    {
                        return;
                    }
                }

                username = userSettings.HubPersonalUsername;
            }
            else
            {
                username = this.ConnectionModel.Credentials.DaldevelHubPersonalUsername;
            }

            // An empty username from either path stops here, before any network call.
            if (string.IsNullOrEmpty(username))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return;
            }

            try
            {
                // An empty server field falls back to HubConnectionDataSource.HubPersonalServer.
                // The server row is visible only on development computers, so the default is what
                // normally applies.
                var server = string.IsNullOrEmpty(this.ConnectionModel.Credentials.DaldevelHubPersonalServer) ? HubConnectionDataSource.HubPersonalServer : this.ConnectionModel.Credentials.DaldevelHubPersonalServer;
                var auth = new HubCredentialWebAuthentication(server, username);

                // The HTTP client is built on a handler created from auth, and HubClient targets
                // auth.Host.
                var httpClient = new System.Net.Http.HttpClient(new HubClientCredentialDelegate(auth));
                var client = new HubClient(auth.Host, httpClient);

                bool needLogin = true;

                try
                {
                    var serverConfig = client.GetServerConfiguration();
                    auth.Login(serverConfig, true);
                }
                catch (ApiException ex)
                {
                    LogManager.LogDebug(ex, false, true);

                    // A 403 whose response parses case-insensitively as
                    // ForbidResultReason.NotSetup clears needLogin. For example, a 403 with
                    // "notsetup" continues even without a login, while a 500 keeps needLogin true
                    // and stops unless auth.IsLogged.
                    needLogin = !(ex.StatusCode == 403 && Enum.TryParse<ForbidResultReason>(ex.Response, true, out var reason) && reason == ForbidResultReason.NotSetup);
                }

                if (needLogin && !auth.IsLogged)
                {
                    return;
                }

                // Item5 of the auth information tuple is used as the user id for the vault lookup.
                var authInfo = DaldevelHubCredentialManager.GetHubAuthInformation(server, username);
                var userId = authInfo.Item5;

                var userVault = DaldevelHubCredentialManager.GetVault(server, username, userId);

                // No vault for this user means there is nothing to pick from, so an error is shown
                // and browsing ends.
                if (userVault == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings);
                    return;
                }

                this.ShowSelectEntryDialog(server, username, userVault);
            }
            catch (Exception ex)
            {
                // Any other failure is logged and shown to the user, except a cancelled login.
                LogManager.LogDebug(ex, false, true);

                if (!(ex is UserCancelConnectionException))
                {
                    UIManager.ShowErrorMessage(ex.Message);
                }
            }
        }

        private void BuildGrid()
        {
            var uigrid = new UIGrid.UIGrid("Class");

            UIBox box = uigrid.CreateBox(false);

            BindingOptions continuousUpdate = new BindingOptions { ContinuouslyUpdatesValue = true };
            // Inverts a boolean binding, so a control is enabled exactly when the bound flag is
            // false.
            BindingOptions negateBinding = new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

            // use my accounts settings
            UICheckBoxCell btUseMyAccountSettings = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
            btUseMyAccountSettings.NativeButton.Bind("value", this, "connectionModel.credentials.daldevelHubPersonalUseMyAccountSettings");
            box.CreateCheckboxRow(new UISpaceCell(200), btUseMyAccountSettings);

            // username
            UILabelCell lblUsername = new UILabelCell(UIResources.lblUserName, 200, true);
            UITextFieldCell txUsername = new UITextFieldCell(250);
            txUsername.NativeTextField.Bind("value", this, "connectionModel.credentials.daldevelHubPersonalUsername", continuousUpdate);
            // The username can be edited only while account settings are not in use.
            txUsername.NativeTextField.Bind("enabled", this, "connectionModel.credentials.daldevelHubPersonalUseMyAccountSettings", negateBinding);
            box.CreateStandardRow(lblUsername, txUsername);

            // entry
            UILabelCell lblEntry = new UILabelCell(UIResources.lblEntry, 200, true);
            UITextFieldCell txEntry = new UITextFieldCell(250);
            // The entry field is bound without continuous updates and disabled, so it changes only
            // through ShowSelectEntryDialog.
            txEntry.NativeTextField.Bind("value", this, "connectionModel.credentials.daldevelHubPersonalEntryName" );
            txEntry.RightPadding = 1;
            txEntry.NativeTextField.Enabled = false;

            // entry button
            this.butEntry = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            // Browsing is enabled only while always-prompt is off, the same case in which
            // OnBeforeOKClick requires an entry name.
            this.butEntry.NativeButton.Bind("enabled", this, "connectionModel.credentials.daldevelHubPersonalAlwaysPromptWithList", negateBinding);
            this.butEntry.Activated +=this.EntryBut_Activated;

            box.CreateStandardRow(lblEntry, txEntry, butEntry);

            // always prompt with list
            UICheckBoxCell btAlwaysPromptWithList = new UICheckBoxCell(UIResources.lblAlwaysPromptWithList);
            btAlwaysPromptWithList.NativeButton.Bind("value", this, "connectionModel.credentials.daldevelHubPersonalAlwaysPromptWithList");
            box.CreateCheckboxRow(new UISpaceCell(200), btAlwaysPromptWithList);

            // Server
            UILabelCell lblServer = new UILabelCell(UIResources.lblServer, 200, true);
            UITextFieldCell txServer = new UITextFieldCell(250);
            txServer.NativeTextField.Bind("value", this, "connectionModel.credentials.daldevelHubPersonalServer", continuousUpdate);

            UIRow rowServer = box.CreateStandardRow(lblServer, txServer);
            // When hidden, the stored server value is kept, and an empty value means the default
            // server in BrowseEntries.
            rowServer.Visible = SystemManager.IsDevelopmentComputer;

            // Embed grid
            uigrid.EmbedUnder(this.View);
            this.View.PreferredSize = uigrid.GetMinimumSize(false);
        }

        /// <summary>
        /// Returns true when GetHubPersonalClient already yields a client or a fresh login
        /// succeeds. It returns false after a failed login or any exception, and the button is
        /// disabled meanwhile and re-enabled in finally.
        /// </summary>
        private bool ConnectToHubWithLucid(string server, string username)
        {
            try
            {
                this.butEntry.Enabled = false;
                var client = DaldevelHubPersonalLegacyCredentialManager.GetHubPersonalClient(server, username);

                if (client == null)
                {
                    var auth = new HubPersonalLegacyCredentialWebAuthentication(username, server);
                    auth.Login();

                    if (!auth.IsLogged)
                    {
                        return false;
                    }

                    return true;
                }

                return true;
            }
            catch (Exception ex)
            {
                // A cancelled login returns false without a message.
                if (!(ex is UserCancelConnectionException))
                {
                    UIManager.ShowErrorMessage(ex.Message);
                }
            }
            finally
            {
                this.butEntry.Enabled = true;
            }

            return false;
        }

        private void EntryBut_Activated(object sender, EventArgs e)
        {
            this.BrowseEntries();
        }

        /// <summary>
        /// Runs the picker as a sheet. Only an OK result with a non-null selection writes the ID,
        /// as a string, and the name, and the name binding then updates the entry field.
        /// </summary>
        private void ShowSelectEntryDialog(string server, string username, Vault userVault)
        {
            SelectDaldevelHubEntryViewController dialog = new SelectDaldevelHubEntryViewController(server, username, userVault);

            var result = DialogHelper.RunSheetForController(dialog);

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                var hubEntry = dialog.SelectedHubEntry;

                if (hubEntry == null)
                {
                    return;
                }

                this.ConnectionModel.Credentials.DaldevelHubPersonalEntryID = hubEntry.ID.ToString();
                this.ConnectionModel.Credentials.DaldevelHubPersonalEntryName = hubEntry.Name;
            }
        }
    }
}
