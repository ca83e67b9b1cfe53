/*
 * Edits the current user's KeePass settings: database file, master password, key file,
 * open-from-URL flag and a server login. AwakeFromNib copies the stored user settings into
 * key-value-observed properties and wires an extra Clear button that blanks them. The browse
 * buttons, the Clear button and the server-credentials dialog change only these in-memory values.
 * OnBeforeOKClick requires a file name, then writes every value back to the user settings and
 * saves them, so closing the dialog without passing that check leaves the stored settings
 * untouched.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Client;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("KeePassMyAccountSettingsViewController")]
    public class KeePassMyAccountSettingsViewController : BaseViewController
    {
        private bool _openFromURL;
        private string _filename;
        private string _keyFilePath;
        private string _password;
        /// <summary>
        /// The server login has no exported property. Only AwakeFromNib, the Clear button and the
        /// server-credentials dialog set these two fields.
        /// </summary>
        private string _serverUsername;
        private string _serverPassword;
        /// <summary>
        /// The button is created here and configured in AwakeFromNib, and it is handed to the base
        /// dialog through AdditionalDialogControls.
        /// </summary>
        private readonly NSButton _butClear = new NSButton();

        #region Constructor
        public KeePassMyAccountSettingsViewController(nint handle)  : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public KeePassMyAccountSettingsViewController (NSCoder coder) : base (coder)
        {
        }
        
        public KeePassMyAccountSettingsViewController () : base ("KeePassMyAccountSettingsViewController", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Inherited
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { _butClear };
 
        /// <summary>
        /// Hides the base View with a typed cast. This throws InvalidCastException if the loaded
        /// view is not a KeePassMyAccountSettingsView.
        /// </summary>
        public new KeePassMyAccountSettingsView View
        {
            get { return (KeePassMyAccountSettingsView)base.View; }
        }

        /// <summary>
        /// The Export key is what key-value observing and bindings use. The Will/DidChangeValue
        /// pair around the assignment raises the change notification for that key, so observers
        /// refresh when code such as the Clear button sets the value.
        /// </summary>
        [Export("filename")]
        private string FileName
        {
            get { return _filename; }
            set
            {
                WillChangeValue("filename");
                _filename = value;
                DidChangeValue("filename");
            }
        }

        [Export("keyFilePath")]
        private string KeyFilePath
        {
            get { return _keyFilePath; }
            set
            {
                WillChangeValue("keyFilePath");
                _keyFilePath = value;
                DidChangeValue("keyFilePath");
            }
        }

        [Export("password")]
        private string Password
        {
            get { return _password; }
            set
            {
                WillChangeValue("password");
                _password = value;
                DidChangeValue("password");
            }
        }

        [Export("openFromURL")]
        private bool OpenFromURL
        {
            get { return _openFromURL; }
            set
            {
                WillChangeValue("openFromURL");
                _openFromURL = value;
                DidChangeValue("openFromURL");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeader.Image = ImageResources.CredentialKeepassLarge;
			hvHeader.Title = UIResources.gbKeePassMyAccountSettings;

            _butClear.Title = UIResources.butClear;
            _butClear.BezelStyle = NSBezelStyle.Rounded;
            _butClear.Bordered = true;
            _butClear.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _butClear.SetButtonType(NSButtonType.MomentaryPushIn);
            // Clearing only resets the in-memory values. The stored settings change only if OK
            // later passes validation and saves.
            _butClear.Activated += (sender, args) =>
            {
                FileName = string.Empty;
                Password = string.Empty;
                KeyFilePath = string.Empty;
                OpenFromURL = false;
                _serverUsername = string.Empty;
                _serverPassword = string.Empty;
            };

            // File name, password, key file, OpenFromURL and the server login are loaded from the
            // stored settings on each open.
            FileName = DataSourceManager.UserSettings.KeePassFilename;
            Password = DataSourceManager.UserSettings.KeePassPassword;
            KeyFilePath = DataSourceManager.UserSettings.KeePassKeyfile;
            OpenFromURL = DataSourceManager.UserSettings.KeePassOpenFromUrl;
            _serverUsername = DataSourceManager.UserSettings.KeePassServerUsername;
            _serverPassword = DataSourceManager.UserSettings.KeePassServerPassword;
        }
        
        public override bool OnBeforeOKClick()
        {
            // Base validation runs first, and if it refuses, nothing below is checked or saved.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // A null or empty name shows an error and cancels OK without saving. A name made only
            // of spaces is not rejected here.
            if (string.IsNullOrEmpty(FileName))
            {
                var tempVariable = UIManager.ShowErrorMessage(MsgResources.TheFilenameIsRequired, null, null);
                return false;
            }

            DataSourceManager.UserSettings.KeePassFilename = FileName;
            DataSourceManager.UserSettings.KeePassPassword = Password;
            DataSourceManager.UserSettings.KeePassKeyfile = KeyFilePath;
            DataSourceManager.UserSettings.KeePassOpenFromUrl = OpenFromURL;
            // The server login is persisted only when opening from a URL. Otherwise both values
            // are stored as empty strings, even if the user entered them before unticking the
            // option.
            DataSourceManager.UserSettings.KeePassServerUsername = OpenFromURL ? _serverUsername : string.Empty;
            DataSourceManager.UserSettings.KeePassServerPassword = OpenFromURL ? _serverPassword : string.Empty;
			// Assigning the properties alone does not persist them; SaveUserSettings writes them
			// out.
			DataSourceManager.SaveUserSettings();
            return true;
        }
        #endregion
        #region Methods Events

        [Action("butFileName_Click:")]
        private void butFileName_Click(NSObject sender)
        {
			string fileName = string.Empty;
			DialogHelper.ShowOpenPanel(FilterConsts.KEEPASS_FILTER, false,
				 (x) =>
				 {
					 // Only the first selected path is used, and a null or empty selection leaves
					 // fileName empty.
					 if (x != null && x.Length > 0)
					 {
						 fileName = x[0];
					 }
				 });

			// FileName changes only if the callback has put non-blank text into fileName by the
			// time ShowOpenPanel returns. Otherwise the current value is kept.
			if(!string.IsNullOrWhiteSpace(fileName)) {
				FileName = fileName;
			}
        }

        [Action("butKeyFile_Click:")]
        private void butKeyFile_Click(NSObject sender)
        {
			string fileName = string.Empty;
			// Uses the all-files filter, unlike the database picker, and applies the same
			// first-path and non-blank rules.
			DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false,
				 (x) =>
				 {
					 if (x != null)
					 {
						 if (x.Length > 0)
						 {
							 fileName = x[0];
						 }
					 }
				 });

			if (!string.IsNullOrWhiteSpace(fileName))
			{
				KeyFilePath = fileName;
			}
			
        }

		#endregion

		[Action("butServerCredentials_Click:")]
		private void butServerCredentials_Click(NSObject sender)
		{
			// The login dialog opens pre-filled with the current server login. On cancel both
			// fields stay as they were, and on confirm the new values are kept only in memory
			// until OK saves them.
			var result = Kernel.UIService.ShowLoginUsernamePassword(_serverUsername, _serverPassword, UIResources.butServerCredentials, ImageResources.CredentialKeepassLarge, false);
			if (result.Cancel)
			{
				return;
			}

			_serverUsername = result.UserName;
			_serverPassword = result.Password;
		}

        #region Visual Element

        [Outlet]
        private HeaderView hvHeader { get; set; }

        private void ReleaseDesignerOutlets()
        {
            // Disposes the header outlet and nulls it so it is not disposed twice.
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }

        #endregion
    }
}
