/*
 * Edits the Google Drive settings of a connection by building account and advanced controls in
 * code and embedding them into tab views loaded from the nib, with each control bound by key path
 * to the connection model. AwakeFromNib removes the proxy tab, builds the controls, sets the
 * initial login flag and account status, and starts observing the credential source mode and the
 * Google Drive refresh token. ObserveValue keeps the status text and the validate and clear rows
 * in step whenever the validate or clear buttons change the token. Release undoes those observers
 * and button handlers, so it assumes AwakeFromNib has already run. OnBeforeOKClick refuses to
 * accept the settings when logging to file is on without a log path.
 */
using System;
using AppKit;
using CoreGraphics;
using daldevel.remotedesktopmanager.haxe;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using System.Collections.Generic;
using Client;
using Client.Scaffolds;
using Daldevel.CredentialManagement.BaseAPIModels;

namespace Daldevel.RemoteDesktopManager
{
    [Register("GoogleDriveConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(GoogleDriveConnectionTypeDescriptor))]
    public class GoogleDriveConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Width of the empty spacer cell that pushes checkbox and button rows past the 200-wide
        /// label column so they line up with the fields.
        /// </summary>
        private const int LifeSpace = 200;
        /// <summary>
        /// Width of the email and local path text fields.
        /// </summary>
        private const int LifeTextFIeldWidth = 400;

        /// <summary>
        /// Raises WillChangeValue and DidChangeValue around each set so the label bound to
        /// "accountStatus" shows the new text.
        /// </summary>
        [Export("accountStatus")]
        string AccountStatus
        {
            get { return accountStatus; }
            set
            {
                WillChangeValue("accountStatus");
                accountStatus = value;
                DidChangeValue("accountStatus");
            }
        }
        /// <summary>
        /// Row holding the clear-validation button; it is visible only while a refresh token
        /// exists.
        /// </summary>
        private UIRow accountEmailRow;
        /// <summary>
        /// Row holding the validate button; it is visible only while the refresh token is empty, so
        /// the two rows never show together.
        /// </summary>
        private UIRow authenticateBtnRow;
        private string accountStatus;

        /// <summary>
        /// True only when the credential source mode value is 0. When it is false,
        /// ValidateGoogleDriveAccount resolves credentials before validating.
        /// </summary>
        [Export("loginEnabled")]
        bool loginEnabled
        {
            get { return loginEnabledV; }
            set
            {
                WillChangeValue("loginEnabled");
                loginEnabledV = value;
                DidChangeValue("loginEnabled");
            }
        }

        private bool loginEnabledV;
        /// <summary>
        /// Buttons are kept in fields so Release can detach the Activated handlers added while
        /// building the controls.
        /// </summary>
        private UIButtonCell clearValidationBtn;
        private UIButtonCell validateBtn;
        private UIButtonCell browseLocalPathBtn;

        public GoogleDriveConnectionSettingsViewController(IntPtr handle)
            : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public GoogleDriveConnectionSettingsViewController(NSCoder coder)
            : base(coder)
		{
		}

		/// <summary>
		/// Loads the "GoogleDriveConnectionSettingsView" nib from the main bundle for the given
		/// descriptor.
		/// </summary>
		public GoogleDriveConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, "GoogleDriveConnectionSettingsView", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Casts the base view, so any other view type throws InvalidCastException.
		/// </summary>
		public new GoogleDriveConnectionSettingsView View
		{
			get
			{
				return (GoogleDriveConnectionSettingsView)base.View;
            }
        }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The proxy tab is dropped before Initialize, which only fills the general and
			// advanced tabs.
			tabsVGoogleDrive.Remove(tabProxy);
			Initialize();

			// A null mode counts as disabled, the same as any value other than 0.
			loginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;
			// The New option puts the new value in the change dictionary that ObserveValue reads.
			ConnectionModel.AddObserver(this, new NSString("CredentialSourceModeValue"), NSKeyValueObservingOptions.New, IntPtr.Zero);

            // An empty or null token shows the not-validated message; otherwise the validated
            // message is formatted with the user name, e.g. token "abc" with user "a@b" shows the
            // validated text for "a@b".
            AccountStatus = string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken)
                ? MsgResources.TheAccountNotValidatedYet
                : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, ConnectionModel.GoogleDrive.UserName);
            accountEmailRow.Visible = !string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken); 
            authenticateBtnRow.Visible = string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken);

            // This is registered after the initial status is set, so only later token changes from
            // the validate or clear buttons go through ObserveValue.
            ConnectionModel.GoogleDrive.AddObserver(this, new NSString("RefreshToken"), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

		/// <summary>
		/// Dispatches on the observed object and key path. Each handled case returns, and anything
		/// else falls through to the base class.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			if (observed == ConnectionModel && keyPath == "CredentialSourceModeValue")
			{
				// The `as` cast gives null for any value that is not an EnumValueModel, and that
				// disables login.
				var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
				loginEnabled = newValue != null && newValue.Value == 0;
				return;
			}

            // Repeats the AwakeFromNib status and row logic, so the two places must change
            // together.
            if (observed == ConnectionModel.GoogleDrive && keyPath == "RefreshToken")
            {
                AccountStatus = string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken)
                ? MsgResources.TheAccountNotValidatedYet
                : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, ConnectionModel.GoogleDrive.UserName);
                accountEmailRow.Visible = !string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken);
                authenticateBtnRow.Visible = string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken);
                return;
            }
            base.ObserveValue(keyPath, observed, change, context);
        }

        /// <summary>
        /// The base checks run first, and their failure blocks the extra log path check.
        /// </summary>
        public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// The log path is required only when LogToFile is set; an empty path shows an error
			// and returns false.
			if(ConnectionModel.GoogleDrive.LogToFile)
            {
                if (string.IsNullOrEmpty(ConnectionModel.GoogleDrive.LogPath))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheLogFilePathIsRequired, false);

                    return false;
                }
            }

            return true;
		}

        /// <summary>
        /// Cleanup happens only after the base release succeeds. The observers are removed with the
        /// same key paths used in AwakeFromNib, and the handlers are detached so the buttons no
        /// longer call into this controller.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            ConnectionModel.RemoveObserver(this, new NSString("CredentialSourceModeValue"), IntPtr.Zero);
            ConnectionModel.GoogleDrive.RemoveObserver(this, new NSString("RefreshToken"), IntPtr.Zero);
            clearValidationBtn.Activated -= ClearValidationBtnOnActivated;
            validateBtn.Activated -= ValidateBtnOnActivated;
            browseLocalPathBtn.Activated -= BrowseLocalPathBtnOnActivated;
            return true;
        }

        /// <summary>
        /// The account controls must be built here because AwakeFromNib sets the visibility of
        /// accountEmailRow and authenticateBtnRow right after this call.
        /// </summary>
        void Initialize()
		{
            AddAccountUI();
            AddAdvancedUI();
        }

        private void AddAdvancedUI()
        {
            var addAdvancedGrid = new UIGrid.UIGrid("GeneralLayoutsView");
            var boxAdvanced = addAdvancedGrid.CreateBox(null);
            // The negating transformer inverts the bound value before it reaches the control
            // property.
            var opt = new NSObjectExtensions.BindingOptions
            {
                ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
            };
            // The checkbox, label, text field and browse button all follow
            // connectionModel.googleDrive.localPath. The label value and the Enabled states of the
            // field and button go through the negated option.
            var check = new UICheckBoxCell(UIResources.lblShowLocalFiles)
                .Bind("Value", this, "connectionModel.googleDrive.localPath");
            var showLocalFilesCheckRow = boxAdvanced.CreateCheckboxRow(check);
            var localPathLabel = new UILabelCell(UIResources.lblLocalPath, 200)
                .Bind("Value", this, "connectionModel.googleDrive.localPath", opt);
            var localPathTextField = new UITextFieldCell(LifeTextFIeldWidth)
                .Bind("Value", this, "connectionModel.googleDrive.localPath")
                .Bind("Enabled", this, "connectionModel.googleDrive.localPath", opt);
            localPathTextField.RightPadding = 1;
            browseLocalPathBtn = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true)
            .Bind("Enabled", this, "connectionModel.googleDrive.localPath", opt);
            // The browse button opens a picker whose first result becomes LocalPath.
            browseLocalPathBtn.Activated += BrowseLocalPathBtnOnActivated;
            var localPathRow = boxAdvanced.CreateStandardRow(localPathLabel, localPathTextField, browseLocalPathBtn);
            // The built grid is attached under the advanced tab's view.
            var advancedNSView = addAdvancedGrid.EmbedUnder(tabAdvanced.View);
        }

        private void AddAccountUI()
        {
            var addAccountGrid = new UIGrid.UIGrid("GeneralLayoutsView");
            var boxAccount = addAccountGrid.CreateBox(null);

            var opt = new NSObjectExtensions.BindingOptions
            {
                ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
            };

            // Every bound account control uses the negated option, so it is enabled only when
            // useMyAccountSettings is false.
            var checkMyAccountToOverride = new UICheckBoxCell(UIResources.lblUseMyAccountSettings)
                .Bind("Value", this, "connectionModel.googleDrive.useMyAccountSettings");
            // The spacer indents the checkbox under the field column.
            var overRideCheckRow = boxAccount.CreateCheckboxRow(new UISpaceCell(LifeSpace), checkMyAccountToOverride);

            var emailLabel = new UILabelCell(UIResources.lblEmail, 200);
            // ContinuouslyUpdatesValue pushes the user name to the model on each edit instead of
            // only when editing ends.
            var emailTextField = new UITextFieldCell(LifeTextFIeldWidth)
                .Bind("Value", this, "connectionModel.googleDrive.userName", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true })
                .Bind("Enabled", this, "connectionModel.googleDrive.useMyAccountSettings", opt);
            var attachmentHolderRow = boxAccount.CreateStandardRow(emailLabel, emailTextField);

            var accountStateLabel = new UILabelCell(UIResources.lblAccountStatus, 200)
                .Bind("Value", this, "connectionModel.googleDrive.useMyAccountSettings");

            // Shows the accountStatus property in link colour, left-aligned.
            var accountValidationNameLabel = new UILabelCell(string.Empty, 400, false)
                .Bind("Value", this, "accountStatus")
                .Bind("Enabled", this, "connectionModel.googleDrive.useMyAccountSettings");
            accountValidationNameLabel.NativeLabel.Alignment = NSTextAlignment.Left;
            accountValidationNameLabel.NativeLabel.TextColor = NSColor.LinkColor;
            var validateStateRow = boxAccount.CreateStandardRow(accountStateLabel, accountValidationNameLabel);

            validateBtn = new UIButtonCell(UIResources.butValidateGoogleDrive, 150, false);

            validateBtn.Activated += ValidateBtnOnActivated;
            validateBtn.Bind("Enabled", this, "connectionModel.googleDrive.useMyAccountSettings", opt);
            // Stored so that changes to the refresh token can toggle its visibility.
            authenticateBtnRow = boxAccount.CreateStandardRow(new UISpaceCell(LifeSpace), validateBtn);
            clearValidationBtn = new UIButtonCell(UIResources.butClearValidation, 150, false)
                .Bind("Enabled", this, "connectionModel.googleDrive.useMyAccountSettings", opt);
            clearValidationBtn.Activated += ClearValidationBtnOnActivated;
            // Stored as accountEmailRow even though it holds the clear-validation button.
            accountEmailRow = boxAccount.CreateStandardRow(new UISpaceCell(LifeSpace), clearValidationBtn);

            var showFilesInTreeView = new UICheckBoxCell(UIResources.lblShowFilesInTreeView);
            var showfilesInTreeViewRow = boxAccount.CreateCheckboxRow(new UISpaceCell(LifeSpace), showFilesInTreeView);
            // The built grid is attached under the general tab's view.
            var accountNSView = addAccountGrid.EmbedUnder(tabGeneral.View);
        }

        private void ValidateBtnOnActivated(object sender, EventArgs eventArgs)
        {
            ValidateGoogleDriveAccount();
        }

        /// <summary>
        /// Returns silently when there is no model or Google Drive settings. Otherwise it stores
        /// the validation result as the refresh token, and the RefreshToken observer then updates
        /// the status and rows.
        /// </summary>
        private void ValidateGoogleDriveAccount()
        {
            if (ConnectionModel == null || ConnectionModel.GoogleDrive == null)
            {
                return;
            }

            var model = ConnectionModel;

            // When login is disabled, credentials are resolved first, passing a clone of the
            // connection and the model ID.
            if (!loginEnabled)
            {
                CredentialTypeManager.GetCredentialResolved(model.Connection.Clone(), model.ID);
            }

            ConnectionModel.GoogleDrive.RefreshToken = GoogleDriveManager.ValidateGoogleDriveAccount();
        }

        private void ClearValidationBtnOnActivated(object sender, EventArgs eventArgs)
        {
            // An empty token makes the observer show the not-validated message and bring back the
            // validate row.
            ConnectionModel.GoogleDrive.RefreshToken = string.Empty;
        }

        [Outlet]
        private NSTabViewItem tabAdvanced { get; set; }

        [Outlet]
        private NSTabViewItem tabGeneral { get; set; }

        [Outlet]
        private NSTabViewItem tabProxy { get; set; }

        [Outlet]
        private NSTabView tabsVGoogleDrive { get; set; }

        [Action("butBrowseLogFileClick:")]
        void butBrowseLogFileClicked(NSObject sender)
        {
            // The chosen save path is written to LogPath, which OnBeforeOKClick requires when
            // LogToFile is on.
            DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, string.Empty, true, true, (result) =>
            {
                ConnectionModel.GoogleDrive.LogPath = result;
            });
        }
        private void BrowseLocalPathBtnOnActivated(object sender, EventArgs eventArgs)
        {
            DialogHelper.ShowOpenPanel(new string[] { }, false, false, true, false, string.Empty, (result) =>
            {
                // Only the first returned path is stored. A null or empty result leaves LocalPath
                // unchanged.
                if (result != null && result.Length != 0)
                {
                    ConnectionModel.GoogleDrive.LocalPath = result[0];
                }
            }, false, true);
        }

        /// <summary>
        /// Disposes each tab outlet and sets it to null. The null checks make a repeated call do
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (tabGeneral != null)
            {
                tabGeneral.Dispose();
                tabGeneral = null;
            }

            if (tabAdvanced != null)
            {
                tabAdvanced.Dispose();
                tabAdvanced = null;
            }

            if (tabProxy != null)
            {
                tabProxy.Dispose();
                tabProxy = null;
            }

            if (tabsVGoogleDrive != null)
            {
                tabsVGoogleDrive.Dispose();
                tabsVGoogleDrive = null;
            }
        }
    }
}
