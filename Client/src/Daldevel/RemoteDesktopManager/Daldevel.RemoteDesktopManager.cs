/*
 * Edits the Google Drive part of a connection through a macOS settings panel, binding grid-built
 * controls to the connection model by key-value coding. AwakeFromNib drops the proxy tab, builds
 * the general and advanced grids, seeds the login and account-status state, then registers two
 * observers. ObserveValue keeps that state in step with credential-mode and refresh-token changes.
 * OnBeforeOKClick checks the log-file settings before the dialog closes. Release undoes the
 * observers and button handlers that setup attached. A second, constructor-only view class is
 * registered alongside.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using Client.Scaffolds;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, which lets the nib
    /// create it by that name.
    /// </summary>
    [Register("GoogleDriveConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(GoogleDriveConnectionTypeDescriptor))]
    public class GoogleDriveConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Width of the label column; UISpaceCell(LabelMinWidth) reuses it to indent rows that have
        /// no label so they line up with the editors.
        /// </summary>
        private const int LabelMinWidth = 200;
        private const int EditorMinWidth = 400;

        /// <summary>
        /// Backing store for the exported accountStatus key; write through the property, not this
        /// field, so bindings are notified.
        /// </summary>
        private string currentAccountStatus;
        /// <summary>
        /// Shown only while the refresh token is non-empty; always the opposite of validateRow.
        /// </summary>
        private UIRow clearValidationRow;
        private UIRow validateRow;
        /// <summary>
        /// Backing store for loginEnabled; true only when the credential source mode value is 0.
        /// </summary>
        private bool currentLoginEnabled;
        /// <summary>
        /// The three button cells are kept in fields so Release can detach the handlers added
        /// during setup.
        /// </summary>
        private UIButtonCell clearButton;
        private UIButtonCell callButton;
        private UIButtonCell validateButton;

        /// <summary>
        /// Exported so the status label can bind to it; WillChangeValue and DidChangeValue around
        /// the assignment are what push a new text to that label.
        /// </summary>
        [Export("accountStatus")]
        string accountStatus
        {
            get { return currentAccountStatus; }
            set
            {
                WillChangeValue(nameof(accountStatus));
                currentAccountStatus = value;
                DidChangeValue(nameof(accountStatus));
            }
        }

        /// <summary>
        /// Read by GoogleDriveValidationManager to decide whether credentials must be resolved
        /// first; setter notifies observers like accountStatus does.
        /// </summary>
        [Export("loginEnabled")]
        bool loginEnabled
        {
            get { return currentLoginEnabled; }
            set
            {
                WillChangeValue(nameof(loginEnabled));
                currentLoginEnabled = value;
                DidChangeValue(nameof(loginEnabled));
            }
        }

        /// <summary>
        /// Outlets are filled when the nib loads and are disposed in ReleaseDesignerOutlets.
        /// </summary>
        [Outlet]
        NSTabViewItem tabAdvanced { get; set; }

        [Outlet]
        NSTabViewItem tabGeneral { get; set; }

        [Outlet]
        NSTabViewItem tabProxy { get; set; }

        [Outlet]
        NSTabView tabsVGoogleDrive { get; set; }

        /// <summary>
        /// Casts the base view; an InvalidCastException is thrown if the nib's view is of another
        /// type.
        /// </summary>
        public GoogleDriveConnectionSettingsView View { get { return (GoogleDriveConnectionSettingsView)base.View; } }

        public GoogleDriveConnectionSettingsViewController(IntPtr handle) : base(handle) {}

        [Export("initWithCoder:")]
        public GoogleDriveConnectionSettingsViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Loads the settings nib from the main bundle for the given descriptor.
        /// </summary>
        public GoogleDriveConnectionSettingsViewController(Business.IConnectionTypeDescriptor descriptor) : base(descriptor, "GoogleDriveConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Only the first selected path is kept; a null or empty result leaves LocalPath unchanged.
        /// </summary>
        private void callButton_Activated(object sender, EventArgs e)
        {
            DialogHelper.ShowOpenPanel(new string[] { }, false, false, true, false, string.Empty, (result) =>
            {
                if (result != null && result.Length > 0)
                    ConnectionModel.GoogleDrive.LocalPath = result[0];
            });
        }

        /// <summary>
        /// Wired from the nib; the save-panel result is stored as is, with no null or empty check,
        /// unlike the open-panel callback.
        /// </summary>
        [Action("butBrowseLogFileClick:")]
        void butBrowseLogFileClick(NSObject sender)
        {
            DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, string.Empty, true, true, (result) =>
            {
                ConnectionModel.GoogleDrive.LogPath = result;
            });
        }

        /// <summary>
        /// Both builders must run before AwakeFromNib sets row visibility, since
        /// InitializeConnectionTab creates validateRow and clearValidationRow.
        /// </summary>
        private void InitializeGeneralTab()
        {
            InitializeConnectionTab();
            InitializeGDriveTab();
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The proxy tab is taken out before any grid is built, so only the general and
            // advanced tabs get content.
            this.tabsVGoogleDrive.Remove(this.tabProxy);
            InitializeGeneralTab();

            // If CredentialSourceModeValue is null, the null-conditional gives null, which is not
            // equal to 0, so login stays disabled.
            loginEnabled = ConnectionModel.CredentialSourceModeValue?.Value == 0 ? true : false;

            // Registered after the initial value is set, so later mode changes arrive through
            // ObserveValue.
            ConnectionModel.AddObserver(this, nameof(ConnectionModel.CredentialSourceModeValue), NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Example: an empty token shows the not-validated text, shows validateRow and hides
            // clearValidationRow; a token of any content shows the validated text formatted with
            // UserName and swaps the two rows.
            accountStatus = string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken) ? MsgResources.TheAccountNotValidatedYet : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, ConnectionModel.GoogleDrive.UserName);
            validateRow.Visible = string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken);
            clearValidationRow.Visible = !string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken);

            ConnectionModel.GoogleDrive.AddObserver(this, nameof(ConnectionModel.GoogleDrive.RefreshToken), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        /// <summary>
        /// Each handled case returns early; any other key path or object is passed on to the base
        /// class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (observed == this.ConnectionModel)
            {
                if ((string)keyPath == nameof(ConnectionModel.CredentialSourceModeValue))
                {
                    // The new value comes from the change dictionary; if it is not an
                    // EnumValueModel the cast yields null and login is disabled.
                    EnumValueModel currentPreference = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    loginEnabled = currentPreference != null && currentPreference.Value == 0 ? true : false;
                    return;
                }
            }

            if (observed == this.ConnectionModel.GoogleDrive)
            {
                if ((string)keyPath == nameof(ConnectionModel.GoogleDrive.RefreshToken))
                {
                    // Recomputes from the model rather than from the change dictionary, using the
                    // same rules as AwakeFromNib.
                    accountStatus = string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken) ? MsgResources.TheAccountNotValidatedYet : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, ConnectionModel.GoogleDrive.UserName);
                    validateRow.Visible = string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken);
                    clearValidationRow.Visible = !string.IsNullOrEmpty(ConnectionModel.GoogleDrive.RefreshToken);
                    return;
                }
            }
            base.ObserveValue(keyPath, observed, change, context);
        }

        /// <summary>
        /// Returning false keeps the dialog open; the base checks run first.
        /// </summary>
        public override bool OnBeforeOKClick()
        {

            if (!base.OnBeforeOKClick()) return false;


            // Example: LogToFile on with LogPath empty shows the error and blocks OK; with
            // LogToFile off, an empty LogPath passes.
            if (ConnectionModel.GoogleDrive.LogToFile)
            {
                if (string.IsNullOrEmpty(ConnectionModel.GoogleDrive.LogPath))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheLogFilePathIsRequired);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// If the base refuses, nothing is detached and false is returned. The button fields are
        /// dereferenced, so AwakeFromNib must have run first.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release()) return false;

            // Each removal matches an AddObserver call in AwakeFromNib, same key and context.
            ConnectionModel.RemoveObserver(this, nameof(ConnectionModel.CredentialSourceModeValue), IntPtr.Zero);
            this.ConnectionModel.GoogleDrive.RemoveObserver(this, nameof(ConnectionModel.GoogleDrive.RefreshToken), IntPtr.Zero);
            this.clearButton.Activated -= this.clear_Activated;
            this.validateButton.Activated -= this.validate_Activated;
            this.callButton.Activated -= this.callButton_Activated;
            return true;
        }

        void validate_Activated(object sender, EventArgs e)
        {
            GoogleDriveValidationManager();
        }

        /// <summary>
        /// Does nothing without a model. When login is disabled, credentials are resolved on a
        /// clone of the connection first. The new token is then stored, and the RefreshToken
        /// observer registered in AwakeFromNib updates the status and rows.
        /// </summary>
        private void GoogleDriveValidationManager()
        {
            if (ConnectionModel == null || ConnectionModel.GoogleDrive == null)
                return;

            var connection = ConnectionModel;

            if (!loginEnabled)
            {
                CredentialTypeManager.GetCredentialResolved(connection.Connection.Clone(false, false), connection.ID, CredentialRepositoryDestination.Default, CredentialResolveMode.Resolve, null);
            }

            ConnectionModel.GoogleDrive.RefreshToken = GoogleDriveManager.ValidateGoogleDriveAccount();
        }

        /// <summary>
        /// Empty string makes IsNullOrEmpty true, so the status returns to not validated and the
        /// validate row reappears.
        /// </summary>
        void clear_Activated(object sender, EventArgs e)
        {
            ConnectionModel.GoogleDrive.RefreshToken = string.Empty;
        }

        /// <summary>
        /// Builds the advanced tab: a local-files checkbox, then a label, path field and browse
        /// button. The last three are enabled through a negated binding.
        /// </summary>
        private void InitializeGDriveTab()
        {
            UIGrid.UIGrid grid = new UIGrid.UIGrid("UIGrid");

            var geniralBox = grid.CreateBox();


            // NSNegateBoolean flips the bound value, so these controls are enabled when the bound
            // key is false and disabled when it is true.
            var NSBindingOptionsSpaceBinding = new NSObjectExtensions.BindingOptions{
                ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

            UICheckBoxCell columnIsLocalFileCheckBox = new UICheckBoxCell(UIResources.lblShowLocalFiles);
            // nameof yields only the last member name, so the key bound on this controller is
            // ShowLocalFiles.
            columnIsLocalFileCheckBox.NativeButton.Bind("value", this, nameof(ConnectionModel.GoogleDrive.ShowLocalFiles), null);
            UIRow ShowLocalFilesRow = geniralBox.CreateCheckboxRow(columnIsLocalFileCheckBox);

            UILabelCell localPathLabel = new UILabelCell(UIResources.lblLocalPath, LabelMinWidth, true);
            localPathLabel.NativeLabel.Bind("enabled", this, nameof(ConnectionModel.GoogleDrive.ShowLocalFiles), NSBindingOptionsSpaceBinding);

            var localPathTextBox = new UITextFieldCell(EditorMinWidth);
            localPathTextBox.NativeTextField.Bind("value", this, nameof(ConnectionModel.GoogleDrive.LocalPath), null);
            localPathTextBox.NativeTextField.Bind("enabled", this, nameof(ConnectionModel.GoogleDrive.ShowLocalFiles), NSBindingOptionsSpaceBinding);
            localPathTextBox.RightPadding = 1;

            // Stored in the field so Release can remove callButton_Activated.
            callButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            callButton.NativeButton.Bind("enabled", this, nameof(ConnectionModel.GoogleDrive.ShowLocalFiles), NSBindingOptionsSpaceBinding);
            callButton.Activated += this.callButton_Activated;

            UIRow localFilesPathRow = geniralBox.CreateStandardRow(localPathLabel, localPathTextBox, callButton);
            
			var advancedView = grid.EmbedUnder(tabAdvanced.View);
        }

        /// <summary>
        /// Builds the general tab: credential-mode checkbox, email, account status, the validate
        /// and clear rows, and a tree-view checkbox.
        /// </summary>
        private void InitializeConnectionTab()
        {

            UIGrid.UIGrid grid = new UIGrid.UIGrid("UIGrid");

            var geniralBox = grid.CreateBox();


            var NSBindingOptionsSpaceBinding = new NSObjectExtensions.BindingOptions{
                ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

            UICheckBoxCell useManagedCredentialsCheckBox = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
            useManagedCredentialsCheckBox.NativeButton.Bind("value", this, nameof(ConnectionModel.CredentialSourceModeValue), null);
            UIRow useManagedCredentialsRow = geniralBox.CreateCheckboxRow(new UISpaceCell(LabelMinWidth), useManagedCredentialsCheckBox);

            UILabelCell usernameLabel = new UILabelCell(UIResources.lblEmail, LabelMinWidth, true);
            var usernameTextBox = new UITextFieldCell(EditorMinWidth);
            // ContinuouslyUpdatesValue pushes every keystroke to the bound key instead of waiting
            // for editing to end.
            usernameTextBox.NativeTextField.Bind("value", this, nameof(ConnectionModel.GoogleDrive.UserName), new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true } );
            // Negated, so the email field is enabled only while the credential-mode value reads as
            // false.
            usernameTextBox.NativeTextField.Bind("enabled", this, nameof(ConnectionModel.CredentialSourceModeValue), NSBindingOptionsSpaceBinding);
            UIRow usernameRow = geniralBox.CreateStandardRow(usernameLabel, usernameTextBox);

         

            UILabelCell accountStatusLabel = new UILabelCell(UIResources.lblAccountStatus, LabelMinWidth, true);
            // Not negated, unlike the editors, so the status label is enabled while the mode value
            // reads as true.
            accountStatusLabel.NativeLabel.Bind("enabled", this, nameof(ConnectionModel.CredentialSourceModeValue), null);
            UILabelCell accountStatusValue = new UILabelCell(string.Empty, EditorMinWidth, false);
            // Shows the text set through the accountStatus property.
            accountStatusValue.NativeLabel.Bind("value", this, nameof(accountStatus), null);
            accountStatusValue.NativeLabel.Bind("enabled", this, nameof(ConnectionModel.CredentialSourceModeValue), null);
            accountStatusValue.NativeLabel.Alignment = NSTextAlignment.Left;
            accountStatusValue.NativeLabel.TextColor = NSColor.LinkColor;
            UIRow accountStatusRow = geniralBox.CreateStandardRow(accountStatusLabel, accountStatusValue);

            // Width 150; its row is stored in validateRow so visibility can follow the token.
            validateButton = new UIButtonCell(UIResources.butValidateGoogleDrive, 150, false);
            validateButton.Activated += this.validate_Activated; 
            validateButton.NativeButton.Bind("enabled", this, nameof(ConnectionModel.CredentialSourceModeValue), NSBindingOptionsSpaceBinding);
            validateRow = geniralBox.CreateStandardRow(new UISpaceCell(LabelMinWidth), validateButton);


            // Same width as the validate button; its row alternates with validateRow.
            clearButton = new UIButtonCell(UIResources.butClearValidation, 150, false);
            clearButton.NativeButton.Bind("enabled", this, nameof(ConnectionModel.CredentialSourceModeValue), NSBindingOptionsSpaceBinding);
            clearButton.Activated += this.clear_Activated;
            clearValidationRow = geniralBox.CreateStandardRow(new UISpaceCell(LabelMinWidth), clearButton); 


            // This checkbox has no binding or handler attached here.
            UICheckBoxCell columnShowFilesInTreeViewCheckBox = new UICheckBoxCell(UIResources.lblShowFilesInTreeView);
            UIRow ShowFilesInTreeViewRow = geniralBox.CreateCheckboxRow(new UISpaceCell(LabelMinWidth), columnShowFilesInTreeViewCheckBox);

            // Places the finished grid inside the general tab's view.
            grid.EmbedUnder(this.tabGeneral.View);
        }

        /// <summary>
        /// Each outlet is disposed and set to null behind a null check, so a second call skips all
        /// four.
        /// </summary>
        void ReleaseDesignerOutlets()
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

    /// <summary>
    /// Registered view with only the two native constructors: the handle one wraps an existing
    /// native object, the coder one is used when loading from a nib.
    /// </summary>
    [Register("EmbeddedNativeTftpView")]
    public class EmbeddedNativeTftpView : BaseView
    {
        public EmbeddedNativeTftpView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedNativeTftpView(NSCoder coder) : base(coder)
        {
        }
    }
}
