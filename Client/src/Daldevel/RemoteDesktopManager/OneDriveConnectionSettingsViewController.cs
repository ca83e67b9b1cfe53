/*
 * Builds the OneDrive connection settings form in code and tracks whether the connection's
 * OneDrive account has been validated. LoadView creates an empty view, and InitLayout then lays
 * out the account and configuration rows with a UIGrid and binds the controls to the controller's
 * exported key-value properties. The login button toggles validation: it either clears a stored
 * refresh token or obtains a new one. InitUIData then refreshes the status text, button title and
 * enabled flag from whether ConnectionModel.SkyDrive.RefreshToken is empty.
 */
using System;

using AppKit;
using Foundation;

using Client;
using Client.Controls;
using Client.Scaffolds;

using Core;

using Daldevel.Mac.VSExtension;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof( OneDriveExplorerConnectionTypeDescriptor))]
	public class OneDriveConnectionSettingsViewController : BaseSettingsViewController
	{
	    private UIButtonCell _butLogin;
	    private string _accountStatus;
	    private bool _accountValidated;
	    private string _butValidatedTitle;
	    private bool loginEnabled;
	    private bool _myAccountSettingEnabled;
	    /// <summary>
	    /// Starts true, so bindings read the business type as hidden until the property is set.
	    /// </summary>
	    private bool _businessTypeHidden = true;

	    #region Constructors

	    public OneDriveConnectionSettingsViewController (IntPtr handle): base (handle)
		{
		}

		[Export("initWithCoder:")]
		public OneDriveConnectionSettingsViewController (NSCoder coder) : base(coder)
		{
		}

		public OneDriveConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "OneDriveConnectionSettingsViewController", NSBundle.MainBundle)
		{

		}

		#endregion

        #region Exported

        /// <summary>
        /// Each exported property calls WillChangeValue and DidChangeValue around the write, so
        /// controls bound to its key in InitLayout update. The key string must match the Export
        /// name.
        /// </summary>
        [Export("accountStatus")]
	    private string AccountStatus
	    {
	        get { return _accountStatus; }
	        set
	        {
	            WillChangeValue("accountStatus");
	            _accountStatus = value;
                DidChangeValue("accountStatus");
            }
	    }

	    [Export("accountValidated")]
	    private bool AccountValidated
	    {
	        get => _accountValidated;
	        set
	        {
	            WillChangeValue("accountValidated");
	            _accountValidated = value;
                DidChangeValue("accountValidated");
            }
	    }

	    [Export("butValidatedTitle")]
	    private string ButValidatedTitle
	    {
	        get { return _butValidatedTitle; }
	        set
	        {
	            WillChangeValue("butValidatedTitle");
	            _butValidatedTitle = value;
                DidChangeValue("butValidatedTitle");
            }
	    }

	    [Export("businessTypeHidden")]
	    private bool BusinessTypeHidden
	    {
	        get => _businessTypeHidden;
	        set
	        {
	            WillChangeValue("businessTypeHidden");
	            _businessTypeHidden = value;
                DidChangeValue("businessTypeHidden");
            }
	    }

        [Export("loginEnabled")]
        private bool LoginEnabled
        {
            get => loginEnabled;
            set
            {
                WillChangeValue("loginEnabled");
                loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }

        [Export("myAccountSettingEnabled")]
	    private bool MyAccountSettingEnabled
	    {
	        get => _myAccountSettingEnabled;
	        set
	        {
	            WillChangeValue("myAccountSettingEnabled");
	            _myAccountSettingEnabled = value;
                DidChangeValue("myAccountSettingEnabled");
            }
	    }

        #endregion


	    /// <summary>
	    /// The view is built in code rather than loaded from a nib. View must be assigned before
	    /// InitLayout runs, because InitLayout embeds the grid under it.
	    /// </summary>
	    public override void LoadView()
		{
			View = new BaseView();

            InitLayout();
        }

        
        private void InitLayout()
        {
            // Shared options that invert a boolean binding, so a control bound with them is
            // enabled when the source flag is false.
            var negatebindingOptions = new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };
            var uiGrid = new UIGrid.UIGrid("OneDriveConnectionSettingsUIView");

            // ---- Account Section

            UIBox accountBox = uiGrid.CreateBox(null);
            {
                var useMyAccountSettingCell = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
                useMyAccountSettingCell.NativeButton.Bind("value", this, "myAccountSettingEnabled", null);
                useMyAccountSettingCell.NativeButton.Bind("enabled", this, "myAccountSettingEnabled", null);
               
                accountBox.CreateCheckboxRow(
                    new UICell[]
                    {
                        new UISpaceCell(200),
                        useMyAccountSettingCell
                    }
                );

                UILabelCell myAccountLabelCell = new UILabelCell(UIResources.lblMicrosoftAccount, 200, true);
                var myAccountPasswordCell = new UITextFieldCell(250);
                myAccountPasswordCell.NativeTextField.Bind("value", this, "myAccountSettingEnabled", null);
                myAccountPasswordCell.NativeTextField.Bind("enabled", this, "myAccountSettingEnabled", negatebindingOptions);
               

                accountBox.CreateStandardRow(
                    new UICell[]
                    {
                        myAccountLabelCell,
                        myAccountPasswordCell
                    }
                );


                UILabelCell _accountStatutTitle = new UILabelCell(UIResources.lblAccountStatus, 200, true);
                _accountStatutTitle.NativeLabel.Bind("enabled", this, "myAccountSettingEnabled", null);

                UILabelCell _accountStatus = new UILabelCell(string.Empty, 200, true);
                _accountStatus.NativeLabel.TextColor = NSColor.SystemBlueColor;
                // The status label shows whatever InitUIData last wrote to AccountStatus.
                _accountStatus.NativeLabel.Bind("value", this, "accountStatus", null);
                _accountStatus.NativeLabel.Bind("enabled", this, "myAccountSettingEnabled", null);

                accountBox.CreateStandardRow(
                    new UICell[]
                    {
                        _accountStatutTitle,
                        _accountStatus
                    }
                );

                // Starts with an empty title; the binding to butValidatedTitle supplies the text
                // once InitUIData runs.
                _butLogin = new UIButtonCell("", 200, false);
                // Clicks go to butLogin_Click, which toggles the stored validation.
                _butLogin.Activated += (sender, e) => {
                    butLogin_Click();
                };
                _butLogin.NativeButton.Bind("title", this, "butValidatedTitle", null);
                // Negated binding: the button is enabled exactly when MyAccountSettingEnabled is
                // false.
                _butLogin.NativeButton.Bind("enabled", this, "myAccountSettingEnabled", negatebindingOptions);
               
                accountBox.CreateStandardRow(
                    new UICell[]
                    {
                        new UISpaceCell(200), 
                        _butLogin,
                    }
                );
            }
            // ---- OneDrive Configuration Section

            UILabelCell defaultDirectoryLabel = new UILabelCell(UIResources.lblDefaultDirectory, 200, true);
            var defaultDirectoryCell = new UITextFieldCell(250);
            defaultDirectoryCell.NativeTextField.Bind("value", this, "myAccountSettingEnabled", null);
            // These rows are added to the account box, so they appear in the same grid section as
            // the account rows.
            var defaultDirectoryRow = accountBox.CreateStandardRow(
                new UICell[]
                {
                    defaultDirectoryLabel,
                    defaultDirectoryCell
                }
            );

            var showInTreeViewCell = new UICheckBoxCell(UIResources.lblShowFilesInTreeView);
            showInTreeViewCell.NativeButton.Bind("value", this, "myAccountSettingEnabled", null);

            accountBox.CreateCheckboxRow(
                new UICell[]
                {
                    new UISpaceCell(200),
                    showInTreeViewCell
                }
            );


            // Data is loaded only after the grid is embedded, so the first InitUIData values reach
            // controls that are already bound.
            var scrollView = uiGrid.EmbedUnder(View);
            InitUIData();
        }

        /// <summary>
        /// Toggles validation. If a refresh token is present, it is cleared to an empty string. If
        /// none is present, ValidateOneDriveAccount runs and its access token's refresh token is
        /// stored, or null if either the result or its access token is null. InitUIData then
        /// updates the UI in both cases.
        /// </summary>
        private void butLogin_Click()
        {
            var masterCredentialInfos = ConnectionModel.SkyDrive;
            masterCredentialInfos.RefreshToken = !string.IsNullOrEmpty(ConnectionModel.SkyDrive.RefreshToken) ? string.Empty : OneDriveHelper.ValidateOneDriveAccount()?.AccessToken?.RefreshToken;
            InitUIData();
        }

	    private void InitUIData()
	    {
            // Here valid means that no refresh token is stored. For example, an empty token gives
            // the not-validated status, the validate title and MyAccountSettingEnabled true. A
            // stored token gives the validated message, formatted with an empty argument, and the
            // clear-validation title.
            bool valid = string.IsNullOrEmpty(ConnectionModel.SkyDrive.RefreshToken);
            AccountStatus = valid ? MsgResources.TheAccountNotValidatedYet : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, string.Empty);
            ButValidatedTitle = valid ?  UIResources.butValidate : UIResources.butClearValidation;

	        MyAccountSettingEnabled = valid;
        }
	}
}
