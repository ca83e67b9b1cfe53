/*
 * Edits a Dropbox data source in one of two modes. In local mode, a local root, a directory and a
 * file name form a path; in online mode, an access token is validated against the Dropbox account.
 * AwakeFromNib registers a key-value observer on the data source's Email, each Email change reruns
 * SetControlStates to refresh the status text, mode popup, IsLocal and local path list, and
 * Release removes the observer. OnBeforeOKClick validates according to the selected mode and only
 * then copies the popup and text field values into the data source.
 */
using System;
using System.ComponentModel;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DropBoxConnectionTabViewController")]
    public partial class DropBoxConnectionTabViewController : BgalvoTecSourceViewController
    {
        #region fields

        /// <summary>
        /// Backing value for the account status; the AccountStatus setter raises the change
        /// notifications so bound views refresh.
        /// </summary>
        private string _accountStatus = string.Empty;

        /// <summary>
        /// Built once on first read and then reused.
        /// </summary>
        private NSArray _availableDropboxModes;

        /// <summary>
        /// Tracks whether the popup shows Local. The setter raises no notification, so
        /// cbDropboxMode_Click and SetControlStates wrap every write in will/did change calls.
        /// </summary>
        private bool _isLocal;

        /// <summary>
        /// Email as stored when the view loads, captured before the observer is registered.
        /// </summary>
        private string _currentEmail;

        #endregion

        #region Constructors

        public DropBoxConnectionTabViewController(DropBoxConnectionDataSource dataSource) : base("DropBoxConnectionTabView", NSBundle.MainBundle, dataSource)
        {
        }

        public DropBoxConnectionTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DropBoxConnectionTabViewController(NSCoder coder) : base(coder)
        {
        }

        public DropBoxConnectionDataSourceModel ConnectionDataSource
        {
            get { return base.ConnectionDataSource as DropBoxConnectionDataSourceModel; }
            set { base.ConnectionDataSource = value; }
        }

        public new DropBoxConnectionTabView View => (DropBoxConnectionTabView) base.View;

        #endregion

        #region Bindings

        [Export("accountStatus")]
        public string AccountStatus
        {
            get { return _accountStatus; }
            set
            {
                // The will/did pair brackets the assignment so observers of accountStatus see the
                // change.
                WillChangeValue("accountStatus");
                _accountStatus = value;
                DidChangeValue("accountStatus");
            }
        }

        [Export("availableDropboxModes")]
        public NSArray AvailableDropboxModes
        {
            get
            {
                if (_availableDropboxModes == null)
                {
                    _availableDropboxModes = UIHelper.GetEnumValues(new[] {default(DropboxMode)}, null);
                }

                return _availableDropboxModes;
            }
        }


        [Export("dropboxModeValue")]
        public EnumValueModel DropboxModeValue
        {
            set
            {
                WillChangeValue(nameof(DropboxModeValue));
                // A null selection or a number outside DropboxMode falls back to Local, so Mode
                // always holds a defined value; the property has no getter.
                if (value == null || !Enum.IsDefined(typeof (DropboxMode), value.Value))
                {
                    ConnectionDataSource.Mode = DropboxMode.Local;
                }
                else
                {
                    ConnectionDataSource.Mode = (DropboxMode) value.Value;
                }
                DidChangeValue(nameof(DropboxModeValue));
            }
        }

        [DefaultValue(true)]
        [Export("isLocal")]
        public bool IsLocal
        {
            get { return _isLocal; }
            set { _isLocal = value; }
        }

        #endregion

        #region Outlets

        [Outlet]
        private NSPopUpButton cbDropboxMode { get; set; }

        [Outlet]
        private NSPopUpButton cbLocalPath { get; set; }

        [Outlet]
        private NSTextField txtDirectory { get; set; }

        [Outlet]
        private NSTextField txtFilename { get; set; }

        [Outlet]
        private NSTextField txtFullPath { get; set; }

        #endregion

        #region IBAction 

        [Action("butClearValidationClick:")]
        private void butClearValidationClick(NSObject sender)
        {
            // Clearing the token and email brings the status back to not validated, and
            // SetControlStates is called directly to refresh the label.
            ConnectionDataSource.UserToken = null;
            ConnectionDataSource.Email = string.Empty;
            SetControlStates();
        }

        [Action("butValidateClick:")]
        private void butValidateClick(NSObject sender)
        {
            ValidateEmail();
        }

        [Action("cbDropboxMode_Click:")]
        private void cbDropboxMode_Click(NSObject sender)
        {
            var popup = (NSPopUpButton) sender;

            // The popup title is matched against the enum names, and a title matching neither
            // leaves IsLocal unchanged. Only the view flag changes here; Mode itself is not
            // touched.
            if (popup.TitleOfSelectedItem == DropboxMode.Local.ToString())
            {
                WillChangeValue(nameof(IsLocal));
                IsLocal = true;
                DidChangeValue(nameof(IsLocal));
            }
            else if (popup.TitleOfSelectedItem == DropboxMode.Online.ToString())
            {
                WillChangeValue(nameof(IsLocal));
                IsLocal = false;
                DidChangeValue(nameof(IsLocal));
            }
        }

        [Action("txtDirectory_OnWrite:")]
        private void txtDirectory_OnWrite(NSObject sender)
        {
            // Recomputes the shown full path from directory and file name on each edit;
            // AwakeFromNib attaches this to the field's Changed event.
            txtFullPath.StringValue = FileUtils.Combine(txtDirectory.StringValue, txtFilename.StringValue);
        }

        [Action("txtFilename_OnWrite:")]
        private void txtFilename_OnWrite(NSObject sender)
        {
            txtFullPath.StringValue = FileUtils.Combine(txtDirectory.StringValue, txtFilename.StringValue);
        }

        #endregion

        #region Methods

        public void SetControlStates()
        {
            // An empty or missing token means not validated; otherwise the status text includes
            // the account email.
            if (String.IsNullOrEmpty(ConnectionDataSource.UserToken))
            {
                AccountStatus = MsgResources.TheAccountNotValidatedYet;
            }
            else
            {
                AccountStatus = String.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, ConnectionDataSource.Email);
            }

            txtFullPath.StringValue = FileUtils.Combine(txtDirectory.StringValue, txtFilename.StringValue);

            // Any mode other than Local selects the Online popup item and clears IsLocal.
            if (ConnectionDataSource.Mode == DropboxMode.Local)
            {
                cbDropboxMode.SelectItem(DropboxMode.Local.ToString());
                WillChangeValue(nameof(IsLocal));
                IsLocal = true;
                DidChangeValue(nameof(IsLocal));
            }
            else
            {
                cbDropboxMode.SelectItem(DropboxMode.Online.ToString());
                WillChangeValue(nameof(IsLocal));
                IsLocal = false;
                DidChangeValue(nameof(IsLocal));
            }

            txtFullPath.StringValue = FileUtils.Combine(txtDirectory.StringValue, txtFilename.StringValue);
            // The local path popup is reloaded last, after the mode and path fields are set.
            LoadLocalPaths();
        }

        private void ReleaseDesignerOutlets()
        {
            if (cbDropboxMode != null)
            {
                cbDropboxMode.Dispose();
                cbDropboxMode = null;
            }

            if (cbLocalPath != null)
            {
                cbLocalPath.Dispose();
                cbLocalPath = null;
            }

            if (txtDirectory != null)
            {
                txtDirectory.Dispose();
                txtDirectory = null;
            }

            if (txtFilename != null)
            {
                txtFilename.Dispose();
                txtFilename = null;
            }

            if (txtFullPath != null)
            {
                txtFullPath.Dispose();
                txtFullPath = null;
            }
        }

        #endregion

        #region Override Method

        public override void AwakeFromNib()
        {
            _currentEmail = ConnectionDataSource.Email;
            // Registered before the base call and the first SetControlStates, so Email changes
            // from then on refresh the controls; Release must remove it with the same key.
            ConnectionDataSource.AddObserver(this, ((string) "Email").ToNSString(), default(NSKeyValueObservingOptions), IntPtr.Zero);
            base.AwakeFromNib();

            // Changed fires on text edits, keeping the full path in step with both fields.
            txtDirectory.Changed += (sender, args) => { txtDirectory_OnWrite((NSObject) sender); };
            txtFilename.Changed += (sender, args) => { txtFilename_OnWrite((NSObject) sender); };

            SetControlStates();
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            // Only the Email key on this controller's own data source triggers a refresh; other
            // notifications are ignored.
            if (keyPath == ((string) "Email").ToNSString())
            {
                if (observed == ConnectionDataSource)
                {
                    SetControlStates();
                }
            }
        }

        public override bool OnBeforeOKClick()
        {
            // validate if connection data source is valid
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Any selection other than Local is treated as online and needs a name, a file name
            // and an account email, while Local needs only a non-blank full path.
            if (cbDropboxMode.TitleOfSelectedItem != DropboxMode.Local.ToString())
            {
                if (string.IsNullOrWhiteSpace(ConnectionDataSource.Name))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceNameIsRequired);
                    return false; ;
                }

                // The file name is checked on the text field because the field reaches the model
                // only at the end of this method.
                if (string.IsNullOrWhiteSpace(txtFilename.StringValue))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheFilenameIsRequired);
                    return false; ;
                }

                if (string.IsNullOrWhiteSpace(ConnectionDataSource.Email))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.YourDropboxAccountEmailIsRequired);
                    return false; ;
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(txtFullPath.StringValue))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheLocalPathIsRequired);
                    return false;
                }
            }

            // Only the Local case is written back here; other modes keep whatever Mode already
            // holds.
            if (cbDropboxMode.TitleOfSelectedItem == DropboxMode.Local.ToString())
            {
                ConnectionDataSource.Mode = DropboxMode.Local;
            }

            if (ConnectionDataSource.PromptForMasterKeyPassword)
            {
                // When the password is to be asked for at connection time, the typed one is
                // discarded.
                ConnectionDataSource.MasterKeyPassword = string.Empty;
            }

            // These are copied only after every check passed, so a failed validation leaves these
            // model fields unchanged.
            ConnectionDataSource.LocalPath = cbLocalPath.TitleOfSelectedItem;
            ConnectionDataSource.Directory = txtDirectory.StringValue;
            ConnectionDataSource.FileName = txtFilename.StringValue;
            return true;
        }

        public override bool Release()
        {
            // The observer is removed only when the base release succeeds; a false result leaves
            // it registered.
            if (!base.Release())
            {
                return false;
            }

            // Checked for null because the cast property yields null when no matching model is
            // attached.
            if (ConnectionDataSource != null)
            {
                ConnectionDataSource.RemoveObserver(this, ((string) "Email").ToNSString());
            }
            return true;
        }

        #endregion

        #region Private methods

        private async void ValidateEmail()
        {
            // Keeps renewing the token from the data source's refresh token, as this version's
            // Dropbox settings do, until one validates; the loop is skipped when the stored token
            // is already valid. An empty token ends it without touching Email.
            while (!DropBoxConnectionDataSource.ValidateAccessToken(ConnectionDataSource.UserToken))
            {
                // Each pass asks DropBoxManager for a new access token from the data source's
                // refresh token and stores it in the model.
                ConnectionDataSource.UserToken = DropBoxManager.GetTokenInfo(((DropBoxConnectionDataSource)this.DataSource).RefreshToken).accessToken;

                if (String.IsNullOrEmpty(ConnectionDataSource.UserToken))
                {
                    return;
                }
            }

            // Awaits the account lookup before reading the email.
            Dropbox.Api.Users.FullAccount user;
            try
            {
                user = await DropBoxManager.GetDropBoxClient(ConnectionDataSource.UserToken).Users.GetCurrentAccountAsync();
            }
            catch (Exception ex)
            {
                // A failed account lookup shows the exception message and leaves Email and the
                // status unchanged.
                Kernel.UIService.ShowValidationMessage(ex.Message);
                return;
            }
            // If the model raises notifications for Email, ObserveValue also runs
            // SetControlStates, in addition to the direct call below.
            ConnectionDataSource.Email = user.Email;
            SetControlStates();
        }

        private bool IsSelectedMode(EnumValueModel m)
        {
            // Compares the entry's integer value with the current Mode cast to int.
            return m.Value == (int) ConnectionDataSource.Mode;
        }

        #endregion
    }
}
