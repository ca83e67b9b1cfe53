/*
 * Builds the macOS editor for a KeePass credential from two grids of cells whose controls are
 * bound by key-value binding to properties on this controller. One grid sits in the direct tab and
 * one in the plugin tab. AwakeFromNib builds both grids first and then starts two observers. One
 * shows the entry box that matches the KeePass method; the other selects the tab that matches the
 * KeePass mode. Button handlers open file panels or login dialogs and write what they get into
 * ConnectionModel.Credentials. OnBeforeOKClick checks the entry choice and blanks the fields that
 * the chosen options do not use.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Ties this editor to the KeePass credential descriptor type; Register exposes the class to
    /// the Objective-C runtime under this name so the nib can create it.
    /// </summary>
    [EditorForTypeDescriptor(typeof(KeePassCredentialResolverConnectionTypeDescriptor))]
    [Register("KeePassCredentialsSettingsViewController")]
    public class KeePassCredentialsSettingsViewController : BaseSettingsViewController
    {
        #region Constants
        /// <summary>
        /// Width of the label column; UISpaceCell spacers of the same width keep unlabeled rows
        /// lined up with labeled ones.
        /// </summary>
        private const int LABEL_SIZE = 150;
        /// <summary>
        /// Width of every pop-up button in the entry boxes.
        /// </summary>
        private const int COMBOBOX_SIZE = 200;
        /// <summary>
        /// Width of the path, UUID and name text fields; the password cell adds to it to match the
        /// rows that have a button.
        /// </summary>
        private const int TEXTBOX_SIZE = 300;
        #endregion
        #region Variables

        /// <summary>
        /// Kept as a field so Release can detach the Activated handler attached in PageDirect.
        /// </summary>
        UIButtonCell _kpDatabaseButtonCell;
        /// <summary>
        /// Kept as a field for the same reason as the database button.
        /// </summary>
        UIButtonCell _kpKeyfileButtonCell;
        /// <summary>
        /// Created in PageUid and detached in Release, so Release needs CreateView to have run
        /// first.
        /// </summary>
        UIButtonCell _kpNameButtonCell;
        /// <summary>
        /// Entry box shown only for the ServerEntry method; KeePassMethodChanged toggles its
        /// visibility.
        /// </summary>
        UIBox _kpSettingsBox;
        /// <summary>
        /// Entry box shown only for the KeePassEntry method.
        /// </summary>
        UIBox _kpEntryBox;
        /// <summary>
        /// UUID box shown only for the EntryUuid method.
        /// </summary>
        UIBox _kpDescriptorBox;
        #endregion

        #region Custom constructors

        /// <summary>
        /// Used by the runtime when it wraps an existing native instance.
        /// </summary>
        public KeePassCredentialsSettingsViewController(IntPtr handle)
            : base(handle)
        {
        }

        // Called when created from unmanaged code
        [Export("initWithCoder:")]
        public KeePassCredentialsSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }
        /// <summary>
        /// Loads the controller's nib from the main bundle at this path and hands the descriptor to
        /// the base class.
        /// </summary>
        public KeePassCredentialsSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "members/controllers/settings/KeePassCredentialsSettingsViewController", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Hides the base property with a cast, so an InvalidCastException results if the nib's
        /// view is of another class.
        /// </summary>
        public new KeePassCredentialsSettingsView View
        {
            get { return (KeePassCredentialsSettingsView)base.View; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Builds the grids, then registers the observers; this order matters because the observers
        /// touch the boxes and tabs.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Must come before the observers, because their callbacks set Visible on boxes that
            // only exist after this call.
            CreateView();


            // The Initial option runs the callback once at registration, so the box visibility is
            // right before any change happens.
            ObservingHandler.StartObserving(this, "credential", NSKeyValueObservingOptions.Initial, KeePassMethodChanged);
            // Also fires at once, so the tab that matches the current mode is selected when the
            // view first appears.
            ObservingHandler.StartObserving(this, "settings", NSKeyValueObservingOptions.Initial, KeePassModeChange);
            
        }

        /// <summary>
        /// If the base release refuses, the handlers stay attached and false is passed back.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            // Detaches the handlers so the button cells no longer call into this controller.
            _kpNameButtonCell.Activated -= _kpNameButtonCell_Activated;
            _kpDatabaseButtonCell.Activated -= _kpDatabaseButtonCell_Activated;
            _kpKeyfileButtonCell.Activated -= _kpKeyfileButtonCell_Activated;
            return true;
        }

        /// <summary>
        /// Runs before the dialog accepts; false keeps it open.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // An empty UUID only blocks saving under the EntryUuid method, since that is the only
            // method that picks an entry by UUID.
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.KeepassUuid))
            {
                if (ConnectionModel.Credentials.CredentialsConnection.KeePassMethod == KeePassMethod.EntryUuid)
                {
                    UIManager.ShowErrorMessage(MsgResources.AKeePassEntryMustBeSelectedAndValidated);

                    return false;
                }
            }

            // When account settings are used, the selection handler reads the database, keyfile
            // and password from DataSourceManager.UserSettings instead, so the per-connection
            // copies are blanked.
            if (ConnectionModel.Credentials.KeePassUseMyAccountSettings)
            {
                ConnectionModel.Credentials.KeepassDatabase = string.Empty;
                ConnectionModel.Credentials.KeePassPassword = string.Empty;
                ConnectionModel.Credentials.KeepassKeyfile = string.Empty;
            }

            // The password is prompted for each time, so none is stored.
            if (ConnectionModel.Credentials.KeePassAlwaysAskPassword)
            {
                ConnectionModel.Credentials.KeePassPassword = string.Empty;
            }

            // The UUID and name only mean something for EntryUuid; for example, under ServerEntry
            // this step blanks them and the next step blanks the filter.
            if (ConnectionModel.Credentials.CredentialsConnection.KeePassMethod != KeePassMethod.EntryUuid)
            {
                ConnectionModel.Credentials.KeepassUuid = string.Empty;
                ConnectionModel.Credentials.KeepassName = string.Empty;
            }

            // The filter is kept only for the KeePassEntry method.
            if (ConnectionModel.Credentials.CredentialsConnection.KeePassMethod != KeePassMethod.KeePassEntry)
            {
                ConnectionModel.Credentials.KeepassFilter = string.Empty;
            }
            return true;
        }
        #endregion
        #region Common

        /// <summary>
        /// Fills the database box of the direct tab: an alert line, account-settings and URL
        /// options, then the database, password, always-ask and keyfile rows.
        /// </summary>
        void PageDirect(Daldevel.UIGrid.UIGrid grid)
        {
            // ContinuouslyUpdatesValue pushes each keystroke to the bound property instead of
            // waiting for the field to end editing.
            NSObjectExtensions.BindingOptions negateNoColumnName = new NSObjectExtensions.BindingOptions{ContinuouslyUpdatesValue = true};

            // The negate transformer flips a bound boolean, so a control bound to
            // KeePassUseMyAccountSettings is disabled while account settings are on.
            NSObjectExtensions.BindingOptions negateBool = new NSObjectExtensions.BindingOptions();
            negateBool.ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName;
            
            UIBox uiBox = grid.CreateBox(UIResources.gbDatabase);

            // A left-aligned red notice, placed after a spacer so it starts at the control column.
            UILabelCell alertLabel = new UILabelCell(MsgResources.KeePassDirectOnlyAvailableWithArgon2,false);
            alertLabel.NativeLabel.Alignment = NSTextAlignment.Left;
            alertLabel.NativeLabel.TextColor = NSColor.SystemRedColor;
            // The spacer stands in for the label so the notice lines up with the controls below
            // it.
            var alertRow = uiBox.CreateStandardRow(new UISpaceCell(LABEL_SIZE), alertLabel);

            UICheckBoxCell useSettingsCheckbox = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
            // Binds the checkbox state to the controller's KeePassUseMyAccountSettings key.
            useSettingsCheckbox.NativeButton.Bind("Value", this, "KeePassUseMyAccountSettings");
            uiBox.CreateCheckboxRow(new UISpaceCell(LABEL_SIZE), useSettingsCheckbox);

            UICheckBoxCell openFromUrlCheckbox = new UICheckBoxCell(UIResources.lblOpenFromUrl, LABEL_SIZE);
            openFromUrlCheckbox.NativeButton.Bind("Value", this, "KeePassOpenFromUrl");
            float serverCredentialsSize = 146;
            UIButtonCell credentialsButtonCell = new UIButtonCell(UIResources.butServerCredentials, serverCredentialsSize, false);
            // Negated, so the server credentials button appears only while KeePassOpenFromUrl is
            // on.
            credentialsButtonCell.NativeButton.Bind("Hidden", this, "KeePassOpenFromUrl", negateBool);
            credentialsButtonCell.Activated += NewToolButton_Activated;
            var row = uiBox.CreateStandardRow(new UISpaceCell(LABEL_SIZE), openFromUrlCheckbox, credentialsButtonCell);

            // Database
            UILabelCell ccLabel = new UILabelCell(UIResources.lblDatabase, LABEL_SIZE, true);
            UITextFieldCell dbTextFieldCell = new UITextFieldCell(TEXTBOX_SIZE);
            dbTextFieldCell.RightPadding = 1;
            // Binds the text to the KeepassDatabase key and updates it on each keystroke.
            dbTextFieldCell.NativeTextField.Bind("Value", this, "KeepassDatabase", negateNoColumnName);
            dbTextFieldCell.NativeTextField.Bind("Enabled", this, "KeePassUseMyAccountSettings", negateBool);
            _kpDatabaseButtonCell = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            _kpDatabaseButtonCell.Activated += _kpDatabaseButtonCell_Activated;
            // Not negated, so the browse button is hidden exactly when the server credentials
            // button is shown.
            _kpDatabaseButtonCell.NativeButton.Bind("Hidden", this, "KeePassOpenFromUrl");
            _kpDatabaseButtonCell.NativeButton.Bind("Enabled", this, "KeePassUseMyAccountSettings", negateBool);
            var databaseRow = uiBox.CreateStandardRow(ccLabel, dbTextFieldCell, _kpDatabaseButtonCell);

            // Password
            UILabelCell pwLabel = new UILabelCell(UIResources.lblPassword, LABEL_SIZE, true);
            // Widens the password cell to the text field plus its 1-point right padding plus the
            // button, so its right edge meets the database row's button; a 24-point button gives
            // 325.
            UIPasswordViewCell passwordCell = new UIPasswordViewCell(TEXTBOX_SIZE + 1 + _kpDatabaseButtonCell.Width);
            // Hides the option button and keeps the show/hide toggle.
            passwordCell.NativePasswordView.ShowOptionButton = false;
            passwordCell.NativePasswordView.ShowToggleButton = true;
            passwordCell.NativePasswordView.TextField.Bind("Value", this, "KeePassPassword", negateNoColumnName);
            passwordCell.NativePasswordView.Bind("Enabled", this, "KeePassUseMyAccountSettings", negateBool);
            // The password view disappears while the always-ask option is on, matching
            // OnBeforeOKClick, which blanks the stored password in that case.
            passwordCell.NativePasswordView.Bind("Hidden", this, "KeePassAlwaysAskPassword");
            var passwordRow = uiBox.CreateStandardRow(pwLabel, passwordCell);

            // AskAlways CheckBox
            UICheckBoxCell alwaysAskPasswordCheckbox = new UICheckBoxCell(UIResources.lblAlwaysAskPassword);
            alwaysAskPasswordCheckbox.NativeButton.Bind("Value", this, "KeePassAlwaysAskPassword");
            // Disabled while account settings are used, like the database and keyfile controls.
            alwaysAskPasswordCheckbox.NativeButton.Bind("Enabled", this, "KeePassUseMyAccountSettings", negateBool);
            uiBox.CreateCheckboxRow(new UISpaceCell(LABEL_SIZE), alwaysAskPasswordCheckbox);

            // KeyFile
            UILabelCell keyfileCCLabel = new UILabelCell(UIResources.lblKeyfile, LABEL_SIZE, true);
            UITextFieldCell keyfileTFCell = new UITextFieldCell(TEXTBOX_SIZE);
            keyfileTFCell.RightPadding = 1;
            keyfileTFCell.NativeTextField.Bind("Value", this, "KeepassKeyfile", negateNoColumnName);
            keyfileTFCell.NativeTextField.Bind("Enabled", this, "KeePassUseMyAccountSettings", negateBool);
            // Browse button that opens a file panel through _kpKeyfileButtonCell_Activated.
            _kpKeyfileButtonCell = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            _kpKeyfileButtonCell.Activated += _kpKeyfileButtonCell_Activated;
            _kpKeyfileButtonCell.NativeButton.Bind("Enabled", this, "KeePassUseMyAccountSettings", negateBool);
            var keyfileRow = uiBox.CreateStandardRow(keyfileCCLabel, keyfileTFCell, _kpKeyfileButtonCell);
        }
        /// <summary>
        /// Fills the box for the KeePassEntry method: entry, name, mode and case-sensitivity
        /// choices.
        /// </summary>
        void PageWayk(Daldevel.UIGrid.UIGrid grid)
        {
            NSObjectExtensions.BindingOptions negateNoColumnName = new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true };

            _kpEntryBox = grid.CreateBox(UIResources.gbEntry);

            UILabelCell entryLabel = new UILabelCell(UIResources.lblEntry, LABEL_SIZE, true);
            UIPopUpButtonCell entryPopUp = new UIPopUpButtonCell(COMBOBOX_SIZE);

            // A count of zero turns into false, so the pop-up stays disabled until the bound
            // collection has items.
            entryPopUp.NativeButton.Bind("Enabled", this, "Entries.Count");
            // Content supplies the item list and SelectedValue holds the chosen item, each through
            // its own key.
            entryPopUp.NativeButton.Bind("Content", this, "EntryModeComboNames");
            // The selected item writes back to the KeepassEntryModeSelection key.
            entryPopUp.NativeButton.Bind("SelectedValue", this, "KeepassEntryModeSelection");

            var myOptionsRow = _kpEntryBox.CreateStandardRow(entryLabel, entryPopUp);

            UILabelCell nameccLabel = new UILabelCell(UIResources.lblName, LABEL_SIZE, true);
            UITextFieldCell nameTFCell = new UITextFieldCell(TEXTBOX_SIZE);
            // Binds the name text to EntryName and updates it on each keystroke.
            nameTFCell.NativeTextField.Bind("Value", this, "EntryName", negateNoColumnName);
            var nameRow = _kpEntryBox.CreateStandardRow(nameccLabel, nameTFCell);


            UILabelCell modeLabel = new UILabelCell(UIResources.lblMode, LABEL_SIZE, true);
            UIPopUpButtonCell modePopUp = new UIPopUpButtonCell(COMBOBOX_SIZE);
            // As with the entry pop-up, an empty ModeComboNames leaves this pop-up disabled.
            modePopUp.NativeButton.Bind("Enabled", this, "ModeComboNames.Count");
            modePopUp.NativeButton.Bind("Content", this, "ModeComboNames");
            modePopUp.NativeButton.Bind("SelectedValue", this, "KeepassMode");

            var modeRow = _kpEntryBox.CreateStandardRow(modeLabel, modePopUp);

            UILabelCell caseSensitiveCCLabel = new UILabelCell(UIResources.lblCaseSensitive, LABEL_SIZE, true);

            UIPopUpButtonCell caseSensitivePopUp = new UIPopUpButtonCell(COMBOBOX_SIZE);
            // Enabled only when CaseSensitiveNames has items.
            caseSensitivePopUp.NativeButton.Bind("Enabled", this, "CaseSensitiveNames.Count");
            caseSensitivePopUp.NativeButton.Bind("Content", this, "CaseSensitiveNames");
            caseSensitivePopUp.NativeButton.Bind("SelectedValue", this, "KeepassCaseSensitive");

            var caseSensitiveRow = _kpEntryBox.CreateStandardRow(caseSensitiveCCLabel, caseSensitivePopUp);
        }

        /// <summary>
        /// Fills the box for the ServerEntry method, which has only the entry pop-up.
        /// </summary>
        void PageServer(Daldevel.UIGrid.UIGrid grid)
        {
            _kpSettingsBox = grid.CreateBox(UIResources.gbEntry);

            UILabelCell entryLabel = new UILabelCell(UIResources.lblEntry, LABEL_SIZE, true);
            UIPopUpButtonCell entryPopUp = new UIPopUpButtonCell(COMBOBOX_SIZE);

            entryPopUp.NativeButton.Bind("Enabled", this, "Entries.Count");
            entryPopUp.NativeButton.Bind("Content", this, "EntryModeComboNames");
            entryPopUp.NativeButton.Bind("SelectedValue", this, "KeepassEntryModeSelection");

            var myOptionsRow = _kpSettingsBox.CreateStandardRow(entryLabel, entryPopUp);
        }

        /// <summary>
        /// Fills the box for the EntryUuid method: the entry pop-up plus read-only UUID and name
        /// fields.
        /// </summary>
        void PageUid(Daldevel.UIGrid.UIGrid grid)
        {
            _kpDescriptorBox = grid.CreateBox(UIResources.gbEntry);

            UILabelCell entryLabel = new UILabelCell(UIResources.lblEntry, LABEL_SIZE, true);
            UIPopUpButtonCell entryPopUp = new UIPopUpButtonCell(COMBOBOX_SIZE);

            entryPopUp.NativeButton.Bind("Enabled", this, "Entries.Count");
            entryPopUp.NativeButton.Bind("Content", this, "EntryModeComboNames");
            entryPopUp.NativeButton.Bind("SelectedValue", this, "KeepassEntryModeSelection");

            _kpDescriptorBox.CreateStandardRow(entryLabel, entryPopUp);

            UILabelCell uuidLabel = new UILabelCell(UIResources.lblUuid, LABEL_SIZE, true);
            UITextFieldCell uuidTFCell = new UITextFieldCell(TEXTBOX_SIZE);
            uuidTFCell.RightPadding = 1;
            // Only bound for display; the value changes through _kpNameButtonCell_Activated, which
            // stores the picked entry.
            uuidTFCell.NativeTextField.Bind("Value", this, "KeepassUuid");
            // Disabled so the UUID can't be typed and can only come from an entry picked in the
            // database.
            uuidTFCell.NativeTextField.Enabled = false;
            // Opens the entry picker in _kpNameButtonCell_Activated.
            _kpNameButtonCell = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            _kpNameButtonCell.Activated += _kpNameButtonCell_Activated;
            var uuidRow = _kpDescriptorBox.CreateStandardRow(uuidLabel, uuidTFCell, _kpNameButtonCell);

            UILabelCell nameccLabel = new UILabelCell(UIResources.lblName, LABEL_SIZE, true);
            UITextFieldCell nameTFCell = new UITextFieldCell(TEXTBOX_SIZE);
            nameTFCell.NativeTextField.Bind("Value", this, "KeepassName");
            // Read-only like the UUID field; both are set together when an entry is picked.
            nameTFCell.NativeTextField.Enabled = false;
            var nameRow = _kpDescriptorBox.CreateStandardRow(nameccLabel, nameTFCell);
        }

        /// <summary>
        /// Stacks all four boxes in one grid under the direct tab; KeePassMethodChanged then leaves
        /// only the matching entry box visible.
        /// </summary>
        void CreateView()
        {
            var grid = new Daldevel.UIGrid.UIGrid("keePassCredential");
            PageDirect(grid);
            PageUid(grid);
            PageWayk(grid);
            PageServer(grid);
            // Embeds the first grid under the direct tab's view.
            var baseConstraints = grid.EmbedUnder(tabDirect.View);
            
            // A second grid for the plugin tab that holds only a blue notice.
            grid = new Daldevel.UIGrid.UIGrid("keePassCredential");
            UIBox pluginBox = grid.CreateBox(null);
            UILabelCell pluginLabel = new UILabelCell(MsgResources.KeePassPluginUnavailableOnMacOs, false);
            pluginLabel.NativeLabel.Alignment = NSTextAlignment.Left;
            pluginLabel.NativeLabel.TextColor = NSColor.SystemBlueColor;
            pluginBox.CreateStandardRow(new UISpaceCell(LABEL_SIZE), pluginLabel);
            // Embeds the notice grid under the plugin tab's view.
            var pluginConstraints = grid.EmbedUnder(tabPlugin.View);
        }
        #endregion
        #region Delegates
        /// <summary>
        /// Lets the user pick a database file and stores it. The choice is only applied if the
        /// callback has run by the time the check below reads db.
        /// </summary>
        void _kpDatabaseButtonCell_Activated(object sender, EventArgs e)
        {
            var db = string.Empty;

            DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, results =>
            {
                // A null or empty result leaves db empty, so nothing is changed.
                if (results != null)
                {
                    if (results.Length > 0)
                    {
                        db = results[0];
                    }
                }
            }, false, true);

            // A new database makes the stored entry UUID and name stale, so they are cleared with
            // it.
            if (!string.IsNullOrWhiteSpace(db))
            {
                ConnectionModel.Credentials.KeepassDatabase = db;
                ConnectionModel.Credentials.KeepassUuid = string.Empty;
                ConnectionModel.Credentials.KeepassName = string.Empty;
            }
        }

        /// <summary>
        /// Same flow as the database button, but only the keyfile path is stored and the entry
        /// choice is kept.
        /// </summary>
        void _kpKeyfileButtonCell_Activated(object sender, EventArgs e)
        {
            var db = string.Empty;

            DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, results =>
            {
                if (results != null && results.Length>0)
                {
                    db = results[0];
                }  
            }, false, true);


            if (!string.IsNullOrWhiteSpace(db))
            {
                ConnectionModel.Credentials.KeepassKeyfile = db;
            }
        }

        /// <summary>
        /// Asks for server credentials, prefilled with the current ones; a cancel leaves them
        /// unchanged.
        /// </summary>
        void NewToolButton_Activated(object sender, EventArgs e)
        {
            IUserLoginResult userPwd = Kernel.UIService.ShowLoginUsernamePassword(ConnectionModel.Credentials.KeepassServerUsername, ConnectionModel.Credentials.KeepassServerPassword,
                UIResources.butServerCredentials, ImageResources.CredentialKeepassLarge, false);

            // Nothing is stored on cancel.
            if (userPwd.Cancel)
                return;

            ConnectionModel.Credentials.KeepassServerUsername = userPwd.UserName;
            ConnectionModel.Credentials.KeepassServerPassword = userPwd.Password;
        }

        /// <summary>
        /// Gathers the database, keyfile and password, lets the user pick an entry, and stores that
        /// entry's ID and name as the UUID and name.
        /// </summary>
        void _kpNameButtonCell_Activated(object sender, EventArgs e)
        {
            var selectedKeepass = string.Empty;
            var keepassPassword = string.Empty;
            var keepassKeyfilePath = string.Empty;
            if (ConnectionModel.Credentials.KeePassUseMyAccountSettings)
            {
                // With account settings on but no account database configured, the account
                // settings dialog opens first; any result other than OK ends the handler.
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.KeePassFilename))
                {
                    if (Kernel.UIService.ShowKeePassMyAccountSettings() != System.Windows.Forms.DialogResult.OK)
                        return;
                }

                // Variables are expanded in the account paths only; the per-connection paths are
                // used as stored.
                selectedKeepass = VariableManager.ExpandVariables(DataSourceManager.UserSettings.KeePassFilename);
                keepassKeyfilePath = VariableManager.ExpandVariables(DataSourceManager.UserSettings.KeePassKeyfile);
                keepassPassword = DataSourceManager.UserSettings.KeePassPassword;
            }
            else
            {
                selectedKeepass = ConnectionModel.Credentials.KeepassDatabase;
                keepassKeyfilePath = ConnectionModel.Credentials.KeepassKeyfile;
                keepassPassword = ConnectionModel.Credentials.KeePassPassword;

                if (ConnectionModel.Credentials.KeePassAlwaysAskPassword)
                {
                    // Asks for the password on each use; an empty answer, including a cancel, ends
                    // the handler before any KeePass access.
                    keepassPassword = Kernel.UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KeePass, ImageResources.DashboardKeepassLarge);

                    if (string.IsNullOrEmpty(keepassPassword))
                    {
                        return;
                    }
                }
            }

            // Passes the gathered values plus the URL and server settings to the picker, with
            // AllowCustomCredentials off.
            KeePassAccount kpa = KeePassManager.SelectKeePassAccount(new KeePassSettings
            {
                Mode = ConnectionModel.Connection.Credentials.KeePassMode,
                Database = selectedKeepass,
                Password = keepassPassword,
                Keyfile = keepassKeyfilePath,
                AllowCustomCredentials = false,
                OpenFromUrl = ConnectionModel.Credentials.KeepassOpenFromUrl,
                ServerUsername = ConnectionModel.Credentials.KeepassServerUsername,
                ServerPassword = ConnectionModel.Credentials.KeepassServerPassword,
            });

            // A null result means no entry was picked, so the previous UUID and name stay.
            if (kpa != null)
            {
                ConnectionModel.Credentials.KeepassUuid = kpa.ID;
                ConnectionModel.Credentials.KeepassName = kpa.Name;
            }
        }
        #endregion

        #region Observers
        /// <summary>
        /// Shows at most one entry box: the one for the current method. Any other method value
        /// hides all three.
        /// </summary>
        void KeePassMethodChanged()
        {
            KeePassMethod method = ConnectionModel.Connection.Credentials.KeePassMethod;
            _kpDescriptorBox.Visible = method == KeePassMethod.EntryUuid;
            _kpEntryBox.Visible = method == KeePassMethod.KeePassEntry;
            _kpSettingsBox.Visible = method == KeePassMethod.ServerEntry;
        }

        /// <summary>
        /// The Direct mode shows the direct tab; every other mode shows the plugin notice.
        /// </summary>
        void KeePassModeChange()
        {
            if (ConnectionModel.Connection.Credentials.KeePassMode == KeePassMode.Direct)
                tabViewKeePass.Select(tabDirect);
            else
                tabViewKeePass.Select(tabPlugin);
        }
        #endregion

        #region Outlets
        [Outlet]
        AppKit.NSTabViewItem tabDirect { get; set; }

        [Outlet]
        AppKit.NSTabViewItem tabPlugin { get; set; }

        [Outlet]
        AppKit.NSTabView tabViewKeePass { get; set; }
        #endregion

        /// <summary>
        /// Disposes the native wrappers of the outlets and nulls them; the null checks skip outlets
        /// that were never connected.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (tabDirect != null) {
                tabDirect.Dispose ();
                tabDirect = null;
            }

            if (tabPlugin != null) {
                tabPlugin.Dispose ();
                tabPlugin = null;
            }

            if (tabViewKeePass != null) {
                tabViewKeePass.Dispose ();
                tabViewKeePass = null;
            }
        }
    }
}
