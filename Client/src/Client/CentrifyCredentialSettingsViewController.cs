/*
 * Provides the settings editor for a credential resolver entry that fetches accounts from a remote
 * tenant. LoadView checks the license first. When licensed, it builds fields bound by key paths to
 * the connection model's credentials. Otherwise it shows an error icon, the not-licensed message
 * and a help button. BrowseAccount authenticates with the tenant URL, using either the per-user
 * account settings or the entry's own username and password, lists the accounts and stores the
 * chosen account's ID and name. OnBeforeOKClick checks the license and the required fields again
 * before the dialog may close, and Release detaches the help button handler.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.UIGrid;
using Daldevel.Licensing.Enums;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
	[EditorForTypeDescriptor(typeof(CentrifyCredentialResolverConnectionTypeDescriptor))]
    public class CentrifyCredentialSettingsViewController : Daldevel.RemoteDesktopManager.BaseSettingsViewController
    {
        /// <summary>
        /// Browse button beside the read-only account field; it is assigned only when the licensed
        /// layout is built.
        /// </summary>
        UIButtonCell butDatabase;
        /// <summary>
        /// Set only on the unlicensed layout and null otherwise, which the null-conditional access
        /// in Release allows for.
        /// </summary>
        UIHelpButtonCell licenseInfoButtonCell;

        public CentrifyCredentialSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public CentrifyCredentialSettingsViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Takes its engine from the current UI engine rather than from a parameter, and passes an
        /// empty nib name and the main bundle to the base.
        /// </summary>
        public CentrifyCredentialSettingsViewController (IConnectionTypeDescriptor descriptor) : base(EngineCurrencyManager.CurrentUIEngine, descriptor, string.Empty, NSBundle.MainBundle)
		{

		}

        public override void LoadView()
        {
            UIGrid grid = new UIGrid(this.Class.Name);

            // The base view gets a fixed 600 by 600 frame; the grid created above is only embedded
            // after all rows are added.
            base.LoadView(new CoreGraphics.CGRect(0, 0, 600, 600));

            if (RegistrationManager.IsLicensed(this.Engine, Product.CentrifyCredentialResolver, false))
            {

                UIBox box = grid.CreateBox(false);
                BindingOptions opt = new BindingOptions { ContinuouslyUpdatesValue = true };
                // Negates the bound boolean, so a control bound with it is enabled only while its
                // flag is false.
                BindingOptions reverseOpt = new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

				UILabelCell lblService = new UILabelCell(UIResources.lblTenantURL, 160, true);
                UITextFieldCell txtService = new UITextFieldCell();
                // The binding is set on this controller through a key path, so it follows whatever
                // connectionModel and credentials objects the path currently leads to.
                txtService.NativeTextField.Bind("value", this, "self.connectionModel.credentials.centrifyTenantURL", opt);
				box.CreateStandardRow(lblService, txtService);

				UICheckBoxCell chkMyAccountSettings = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
				chkMyAccountSettings.NativeButton.Bind("value", this, "self.connectionModel.credentials.centrifyUseMyAccountSettings", null);
                // Policy only hides the checkbox and does not clear its bound value, so
                // BrowseAccount checks the same policy again before it uses the account settings.
                chkMyAccountSettings.NativeButton.Hidden = PolicyManager.Policy.DisableMyAccountSettings;

				box.CreateCheckboxRow(new UISpaceCell(160), chkMyAccountSettings);	

				UITextFieldCell txtUserName = new UITextFieldCell();
                txtUserName.NativeTextField.Bind("value", this, "self.connectionModel.credentials.centrifyUsername", opt);
                // Username and password are disabled while per-user account settings supply the
                // credentials.
                txtUserName.NativeTextField.Bind("enabled", this, "self.connectionModel.credentials.centrifyUseMyAccountSettings", reverseOpt);
                box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 160, true), txtUserName);

				UIPasswordViewCell txtPassword = new UIPasswordViewCell(this.Engine);
                txtPassword.NativePasswordView.ShowToggleButton = true;
                txtPassword.NativePasswordView.ShowOptionButton = false;
                txtPassword.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.credentials.centrifyPassword", opt);
                txtPassword.NativePasswordView.Bind("enabled", this, "self.connectionModel.credentials.centrifyUseMyAccountSettings", reverseOpt);

				box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 160, true), txtPassword);

                UILabelCell lblDatabase = new UILabelCell(UIResources.lblAccount, 160, true);
                UITextFieldCell txtDatabase = new UITextFieldCell();
                txtDatabase.RightPadding = 1;
                txtDatabase.NativeTextField.Bind("value", this, "self.connectionModel.credentials.centrifyAccountName", opt);
                // The account name is never typed. BrowseAccount fills it, and
                // AlwaysPromptWithListChanged clears it.
                txtDatabase.NativeTextField.Enabled = false;
                butDatabase = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
                butDatabase.Activated += BrowseAccount;
                // Browsing is disabled while always-prompt-with-list is on. In that state
                // OnBeforeOKClick does not require an account.
                butDatabase.NativeButton.Bind("enabled", this, "self.connectionModel.credentials.centrifyAlwaysPromptWithList", reverseOpt);
                box.CreateStandardRow(lblDatabase, txtDatabase, butDatabase);

                UICheckBoxCell chkAlwaysPromptWithList = new UICheckBoxCell(UIResources.lblAlwaysPromptWithList);
                chkAlwaysPromptWithList.NativeButton.Bind("value", this, "self.connectionModel.credentials.centrifyAlwaysPromptWithList", null);
                box.CreateCheckboxRow(new UISpaceCell(160), chkAlwaysPromptWithList);
            }
		    else
			{
                UIBox box = grid.CreateBox(true);

                UIImageCell icon = new UIImageCell(ImageResources.ErrorLarge, 32, 32);
                // The top paddings on the icon and the help button place them within the 110-point
                // row.
                icon.TopPadding = 39;

                UIMultiLineLabelCell lbl = new UIMultiLineLabelCell(RegistrationManager.GetNotLicensedWarningMessage(Product.CentrifyCredentialResolver), 110);

                this.licenseInfoButtonCell = new UIHelpButtonCell(UIResources.lblInformation);
                this.licenseInfoButtonCell.TopPadding = 42;
                this.licenseInfoButtonCell.NativeButton.Activated += this.ShowInvalidLicenseInfo;
                box.CreateRow(110, icon, lbl, this.licenseInfoButtonCell);
            }

            grid.EmbedUnder(View, null, null);
            View.PreferredSize = grid.GetMinimumSize(false, false);

            // Initial runs the handler once at once with the current value, so an entry that
            // already has always-prompt on has its stored account cleared when the editor opens.
            this.ObservingHandler.StartObserving(this, "self.connectionModel.credentials.centrifyAlwaysPromptWithList", NSKeyValueObservingOptions.Initial, this.AlwaysPromptWithListChanged);
		}

        /// <summary>
        /// Checks run in order and stop at the first failure: base checks, license, tenant URL,
        /// username unless account settings are used, then account unless always-prompt is on.
        /// Example: with account settings on and an empty username, the username check is skipped
        /// and validation moves on to the account.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (!RegistrationManager.IsLicensed(this.Engine, Product.CentrifyCredentialResolver, true))
                return false;

            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.CentrifyTenantURL))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsRequired);
                return false;
            }

            if (!this.ConnectionModel.Credentials.CentrifyUseMyAccountSettings && string.IsNullOrEmpty(this.ConnectionModel.Credentials.CentrifyUsername))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (!this.ConnectionModel.Credentials.CentrifyAlwaysPromptWithList && string.IsNullOrEmpty(this.ConnectionModel.Credentials.CentrifyAccountName))
            {
                UIManager.ShowValidationMessage(MsgResources.AccountIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The license help handler is detached only if the base release succeeds. On the licensed
        /// layout the field is null and nothing is detached.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            var nativeButton = this.licenseInfoButtonCell?.NativeButton;
            if (nativeButton != null)
                nativeButton.Activated -= this.ShowInvalidLicenseInfo;

            return true;
        }

        /// <summary>
        /// Name and ID are cleared together, so no stale ID stays behind. Turning the option off
        /// leaves both empty until the user browses again.
        /// </summary>
        void AlwaysPromptWithListChanged()
        {
            if (this.ConnectionModel.Credentials.CentrifyAlwaysPromptWithList)
            {
                this.ConnectionModel.Credentials.CentrifyAccountName = string.Empty;
                this.ConnectionModel.Credentials.CentrifyAccountID = string.Empty;
            }
        }

        /// <summary>
        /// Resolves the username and password first, then validates. The URL is checked before the
        /// username, so an empty URL is the error shown even when the username is also empty.
        /// </summary>
        void BrowseAccount(object sender, EventArgs e)
        {
            string username;
            string password;

            if (this.ConnectionModel.Credentials.CentrifyUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var userSettings = MyAccountSettingsManager.GetUserSettings(this.Engine, this.Engine.Context.UserSettings.CentrifySaveLocation);

                if (string.IsNullOrEmpty(userSettings.CentrifyUsername))
                {
                    // If no stored username exists the settings dialog is shown; cancelling ends
                    // browsing.
                    var cancel = !UIService.ShowMyAccountSettings(Engine, MyAccountSettingsType.CentrifyCredentialProvider);

                    if (cancel)
                        return;
                }

                username = userSettings.CentrifyUsername;
                password = userSettings.CentrifyPassword;
            }
            else
            {
                username = this.ConnectionModel.Credentials.CentrifyUsername;
                password = this.ConnectionModel.Credentials.CentrifyPassword;
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.CentrifyTenantURL))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsRequired);
            }
            else if (string.IsNullOrEmpty(username))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
            }
            else
            {
                try
                {
                    // A false result ends browsing with no message.
                    bool doBrowsing = CentrifyManager.StartAuthentication(this.ConnectionModel.Credentials.CentrifyTenantURL, username, password);
                    if (!doBrowsing)
                        return;

                    var result = CentrifyManager.GetAccounts();
                    // Item1 reports success, and Item2 holds the accounts passed to the selection
                    // dialog.
                    if (!result.Item1)
                        return;

                    var response = UIService.ShowSelectCentrifyPasswordEntry(result.Item2);

                    // Cancelling throws, so control passes to the catch below, which leaves the
                    // stored account unchanged.
                    if (response.Canceled)
                        throw new UserCancelConnectionException();

                    this.ConnectionModel.Credentials.CentrifyAccountID = response.CredentialID;
                    this.ConnectionModel.Credentials.CentrifyAccountName = response.CredentialName;
                }
                catch (Exception ex)
                {
                    // Any failure in authentication, listing or selection ends here. The failed
                    // connection is removed and the error is logged with no message shown to the
                    // user.
                    CentrifyManager.RemoveFailedCentrifyConnection();
                    LogManager.LogSilentErrorWithoutErrorHandling(ex);
                }
            }
        }

        /// <summary>
        /// Attached in LoadView on the unlicensed layout and removed in Release.
        /// </summary>
        void ShowInvalidLicenseInfo(object sender, EventArgs args)
        {
            RegistrationManager.LaunchHelpForIntegrations();
        }
    }
}
