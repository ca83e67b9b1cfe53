/*
 * Edits the KeePass part of the user's account settings: a database file path, its password, a key
 * file, an open-from-URL switch and a server user name and password. The four exported properties
 * raise key-value change notifications, so the controls bound to them in
 * AddAccountSpecificRowsToBox show values set from code, and typing writes straight back into
 * them. The overrides move data both ways: LoadSettings copies a DataSourceUserSettings into the
 * view state, SaveSettings copies it back, and the two Clear methods blank either the view or the
 * stored object. The server credentials skip binding and change only through a login dialog or a
 * load.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;

namespace Client
{   
    public partial class KeePassMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        /// <summary>
        /// Kept as fields so Release can unhook the Activated handlers that are attached when the
        /// rows are built.
        /// </summary>
        private UIButtonCell butFilename;
        private UIButtonCell butKeyFile;
        private UIButtonCell butServerCredentials;
        private string filename;
        private string keyfile;
        private bool openFromURL;
        private string password;
        /// <summary>
        /// The server pair has no bound control, so these are plain fields set by
        /// butServerCredentials_Activated, LoadSettings or ClearFields, with no change
        /// notifications.
        /// </summary>
        private string serverPassword;
        private string serverUsername;

        public KeePassMyAccountSettingsViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public KeePassMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public KeePassMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
        {
        }

        
        /// <summary>
        /// Identifies this page as the KeePass settings kind.
        /// </summary>
        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.KeePass;

        /// <summary>
        /// Exported under the key that the file name text field binds to. The
        /// WillChangeValue/DidChangeValue pair around the store lets the field refresh when code,
        /// such as LoadSettings or the file picker, sets the value.
        /// </summary>
        [Export("filename")]
        private string Filename
        {
            get => filename;
            set
            {
                WillChangeValue("filename");
                filename = value;
                DidChangeValue("filename");
            }
        }
        
        /// <summary>
        /// Bound to the key file text field, and set by the key file picker with the same
        /// notification pattern as Filename.
        /// </summary>
        [Export("keyfile")]
        private string Keyfile
        {
            get => keyfile;
            set
            {
                WillChangeValue("keyfile");
                keyfile = value;
                DidChangeValue("keyfile");
            }
        }

        /// <summary>
        /// Bound to the check box value and, negated, to the server credentials button's hidden
        /// state, so turning it on shows that button.
        /// </summary>
        [Export("openFromURL")]
        private bool OpenFromURL
        {
            get => openFromURL;
            set
            {
                WillChangeValue("openFromURL");
                openFromURL = value;
                DidChangeValue("openFromURL");
            }
        }

        /// <summary>
        /// Holds the database password typed into the password view. It is saved to settings
        /// exactly as entered.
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
        /// Returns false without unhooking when the base release refuses. Otherwise it detaches the
        /// three button handlers. The buttons are created in AddAccountSpecificRowsToBox, so that
        /// method must have run first.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            
            butServerCredentials.NativeButton.Activated -= butServerCredentials_Activated;
            butFilename.NativeButton.Activated -= butFilename_Activated;
            butKeyFile.NativeButton.Activated -= butKeyFile_Activated;

            return true;
        }

        /// <summary>
        /// Builds the open-from-URL row and three labelled rows, each control bound to an exported
        /// property. The 150-point label or spacer in the first column keeps the value columns
        /// aligned.
        /// </summary>
        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            // ContinuouslyUpdatesValue pushes each keystroke into the property instead of waiting
            // for editing to end, so a save taken mid-edit sees the current text.
            var sharedBinding = new BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            };

            var btnOpenFormUrl = new UICheckBoxCell(UIResources.lblOpenFromUrl, 200f);
            btnOpenFormUrl.NativeButton.Bind("value", this, "self.openFromURL");
            btnOpenFormUrl.TopPadding = 6f;

            butServerCredentials = new UIButtonCell(UIResources.butServerCredentials);
            // The negate transformer makes hidden equal to !openFromURL, so the button is visible
            // only while the check box is on.
            butServerCredentials.NativeButton.Bind("hidden", this, "self.openFromURL", new BindingOptions
            {
                ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
            });
            butServerCredentials.NativeButton.Activated += butServerCredentials_Activated;

            box.CreateStandardRow(new UISpaceCell(150f), btnOpenFormUrl, butServerCredentials);

            var txtFilename = new UITextFieldCell(300);
            txtFilename.NativeTextField.Bind("value", this, "filename", sharedBinding);
            txtFilename.RightPadding = 1f;

            // Icon-only action button that opens the .kdbx file picker.
            butFilename = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            butFilename.NativeButton.Activated += butFilename_Activated;

            box.CreateStandardRow(new UILabelCell(UIResources.lblFileName, 150, true), txtFilename, butFilename);

            var txtPassword = new UIPasswordViewCell(Engine, 300f);
            txtPassword.NativePasswordView.TextField.Bind("value", this, "password", sharedBinding);
            txtPassword.NativePasswordView.ShowToggleButton = true;
            txtPassword.NativePasswordView.ShowOptionButton = false;

            box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 150, true), txtPassword);

            var txtKeyfile = new UITextFieldCell(300f);
            txtKeyfile.NativeTextField.Bind("value", this, "keyfile", sharedBinding);
            txtKeyfile.RightPadding = 1f;
            butKeyFile = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            butKeyFile.NativeButton.Activated += butKeyFile_Activated;

            box.CreateStandardRow(new UILabelCell(UIResources.lblKeyfile, 150, true), txtKeyfile, butKeyFile);
        }

        /// <summary>
        /// Resets the view state only; stored settings are left to ClearSettings. Assigning through
        /// the properties notifies the bound controls so they blank too.
        /// </summary>
        protected override void ClearFields()
        {
            Filename = string.Empty;
            Password = string.Empty;
            Keyfile = string.Empty;
            OpenFromURL = false;
            serverPassword = string.Empty;
            serverUsername = string.Empty;
        }

        /// <summary>
        /// Blanks all six values that SaveSettings writes, in the given settings object. It is the
        /// stored counterpart of ClearFields.
        /// </summary>
        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.KeePassFilename = string.Empty;
            userSettings.KeePassPassword = string.Empty;
            userSettings.KeePassKeyfile = string.Empty;
            userSettings.KeePassOpenFromUrl = false;
            userSettings.KeePassServerUsername = string.Empty;
            userSettings.KeePassServerPassword = string.Empty;
        }

        /// <summary>
        /// Loads through the properties so the bound controls show the stored values. The server
        /// pair goes straight to the fields because nothing is bound to them.
        /// </summary>
        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            Filename = userSettings.KeePassFilename;
            Password = userSettings.KeePassPassword;
            Keyfile = userSettings.KeePassKeyfile;
            OpenFromURL = userSettings.KeePassOpenFromUrl;
            serverPassword = userSettings.KeePassServerPassword;
            serverUsername = userSettings.KeePassServerUsername;
        }

        /// <summary>
        /// The save location is read from the shared DataSourceManager.UserSettings, not from a
        /// per-call settings object.
        /// </summary>
        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.KeePassSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.KeePassFilename = Filename;
            userSettings.KeePassPassword = Password;
            userSettings.KeePassKeyfile = Keyfile;
            userSettings.KeePassOpenFromUrl = OpenFromURL;
            userSettings.KeePassServerUsername = serverUsername;
            userSettings.KeePassServerPassword = serverPassword;
        }

        protected override void SaveSettingsGeneral()
        {
            // saveLocation comes from the base class and is written back to the same shared
            // KeePassSaveLocation that LoadSettingsGeneral reads.
            DataSourceManager.UserSettings.KeePassSaveLocation = saveLocation;
        }

        /// <summary>
        /// newFilePath is read right after ShowOpenPanel returns, so a pick only takes effect if
        /// the callback has run by then. A null or empty selection, or a blank path, leaves
        /// Filename unchanged. With several entries, only the first one is used.
        /// </summary>
        private void butFilename_Activated(object sender, EventArgs e)
        {
            var newFilePath = string.Empty;
            DialogHelper.ShowOpenPanel(new [] { "kdbx" }, false, (file) =>
            {
                if (file != null && file.Length > 0)
                {
                    newFilePath = file[0];
                }
                
            }, startPath: "");

            if (!string.IsNullOrWhiteSpace(newFilePath))
            {
                Filename = newFilePath;
            }
        }

        /// <summary>
        /// Same flow as butFilename_Activated, but it uses the all-files filter and updates
        /// Keyfile.
        /// </summary>
        private void butKeyFile_Activated(object sender, EventArgs e)
        {
            var newFilePath = string.Empty;
            DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, (file) =>
            {
                if (file != null && file.Length > 0)
                {
                    newFilePath = file[0];
                }
                
            }, startPath: "");

            if (!string.IsNullOrWhiteSpace(newFilePath))
            {
                Keyfile = newFilePath;
            }
        }

        private void butServerCredentials_Activated(object sender, EventArgs e)
        {
            // The dialog opens prefilled with the current pair. On cancel both fields keep their
            // values; otherwise both are replaced, even by empty input.
            var result = Kernel.UIService.ShowLoginUsernamePassword(Engine, serverUsername, serverPassword, UIResources.butServerCredentials, ImageResources.CredentialKeepassLarge);

            if (result.Cancel)
            {
                return;
            }
            
            serverUsername = result.UserName;
            serverPassword = result.Password;
        }
    }
}
