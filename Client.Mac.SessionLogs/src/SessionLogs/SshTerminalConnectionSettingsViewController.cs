/*
 * Edits SSH terminal connection settings for one session, with controls bound through key-value
 * coding to Mode.Session and to flags this controller exposes. AwakeFromNib wires the outlets,
 * copies the connection's after-connect macros into CommandItem objects for the command table, and
 * registers observers that keep loginEnabled, fontLabel, isMonospaced and the gateway credential
 * state in step with the session. ValidateController checks the input and writes results back:
 * macros return to the connection as strings, and gateway fields are either stored or reset. Font
 * edits go through the shared NSFontManager, which sends changeFont: back here. A nested data
 * source reorders the command table by drag and drop.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Foundation;

namespace SessionLogs
{
    [Panel(typeof(SshTerminalSettingsPanel))]
    [Register("SshTerminalConnectionSettingsViewController")]
    public sealed class SshTerminalConnectionSettingsViewController : ConnectionEditorController
    {
        #region Structures

        /// <summary>
        /// Gateway credential choice shown to bindings as credentialRepositoryMode;
        /// RefreshCredentialRepositoryMode is the only code here that sets it.
        /// </summary>
        private enum CredentialRepositoryMode
        {
            Default,
            Prompt,
            SelectFromList,
        }

        #endregion

        private string command;
        private CredentialRepositoryMode credentialRepositoryMode;
        /// <summary>
        /// Font the font panel converts from. It is set in AwakeFromNib and ChangeFontClicked, and
        /// replaced by each conversion in ChangeFontAction.
        /// </summary>
        private NSFont currentFont;
        private string _fontLabel;
        private bool isGatewayCredentialRepository;
        private BindingOptions2 options;

        /// <summary>
        /// Holds every observer registered in AwakeFromNib, and Dispose releases them together.
        /// </summary>
        private readonly KeyValueObserver observableObject = new KeyValueObserver();

        /// <summary>
        /// Both flags start true until AwakeFromNib computes their real values from the session.
        /// </summary>
        private bool isMonospaced = true;
        private bool loginEnabled = true;

        #region Outlets

        [Outlet]
        private NSArrayController acCommands { get; set; }

        [Outlet]
        private PrivateKeyView pkGatewayPrivateKeyView { get; set; }

        [Outlet]
        private PrivateKeyView pkPrivateKeyView { get; set; }

        [Outlet]
        private PortField psGatewayPort { get; set; }

        [Outlet]
        private PortField psPort { get; set; }

        [Outlet]
        private PasswordField pvGatewayPassword { get; set; }

        [Outlet]
        private PasswordField pvPassword { get; set; }

        [Outlet]
        private NSTableView tvCommands { get; set; }

        #endregion

        /// <summary>
        /// Each setter wraps the assignment in WillChangeValue/DidChangeValue with its exported
        /// key, so bound controls and observers see the new value.
        /// </summary>
        [Export("command")]
        public string Command
        {
            get { return command; }
            set
            {
                WillChangeValue("command");
                command = value;
                DidChangeValue("command");
            }
        }

        [Export("isGatewayCredentialRepository")]
        public bool IsGatewayCredentialRepository
        {
            get { return isGatewayCredentialRepository; }
            set
            {
                WillChangeValue("isGatewayCredentialRepository");
                isGatewayCredentialRepository = value;
                DidChangeValue("isGatewayCredentialRepository");
            }
        }

        /// <summary>
        /// Hides the base property with a typed view; the cast throws if the parent controller is
        /// of another type.
        /// </summary>
        public new SshTerminalEditorViewController ParentViewController
        {
            get { return (SshTerminalEditorViewController)base.ParentViewController; }
        }

        [Export("credentialRepositoryMode")]
        private CredentialRepositoryMode currentCredentialRepositoryMode
        {
            get { return credentialRepositoryMode; }
            set
            {
                WillChangeValue("credentialRepositoryMode");
                credentialRepositoryMode = value;
                DidChangeValue("credentialRepositoryMode");
            }
        }

        [Export("fontLabel")]
        private string fontLabel
        {
            get { return _fontLabel; }
            set
            {
                WillChangeValue("fontLabel");
                _fontLabel = value;
                DidChangeValue("fontLabel");
            }
        }

        [Export("isMonospaced")]
        private bool IsMonospaced
        {
            get { return isMonospaced; }
            set
            {
                WillChangeValue("isMonospaced");
                isMonospaced = value;
                DidChangeValue("isMonospaced");
            }
        }

        [Export("loginEnabled")]
        private bool LoginEnabled
        {
            get { return loginEnabled; }
            set
            {
                WillChangeValue("loginEnabled");
                loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }

        [Export("options")]
        private BindingOptions2 Options
        {
            // Created lazily from the session preferences on first read, then reused for every
            // later read.
            get { return options ?? (options = new BindingOptions2(Preferences.SessionPreferences)); }
        }

        [Export("sharedPasswordEnabled")]
        private bool SharedPasswordEnabled
        {
            // Recomputed from app settings on every read; nothing here raises a change
            // notification for this key.
            get { return !AppSettings.Settings.Connection.DisableSharedPassword; }
        }

        #region Action messages

        [Action("butAddCommandClick:")]
        private void AddCommandClicked(NSObject sender)
        {
            // A null or empty command adds nothing.
            if (string.IsNullOrEmpty(Command))
            {
                return;
            }

            acCommands.AddObject(new CommandItem(Command));
            // Clearing the bound command after adding leaves the entry empty for the next command.
            Command = string.Empty;
        }

        [Action("butBrowseGatewayCredentialsClick:")]
        private void BrowseGatewayCredentialsClicked(NSObject sender)
        {
            var connection = AppSettings.RepositoryManager.BrowseForConnection(null);
            // A null result from the browser leaves the current gateway entry unchanged.
            if (connection != null)
            {
                Mode.Session.SSHGatewayCredentialRepositoryEntry = new ConnectionSelection(connection);
            }
        }

        [Action("butBrowseLogPath:")]
        private void BrowseLogPathClicked(NSObject sender)
        {
            DialogPresenter.SaveFileDialog(FileFilters.LogFile, null, true, true, path =>
            {
                // The path reaches the session only through this callback, once the save dialog
                // returns it.
                Mode.Session.LogPath = path;
            }, true, null);
        }

        [Action("butChangeFontClick:")]
        private void ChangeFontClicked(NSObject sender)
        {
            // Reread from the session so the panel opens on the current font and ChangeFontAction
            // converts from it.
            currentFont = CocoaUtils.GetFont(Mode.Session.TerminalFontName, Mode.Session.TerminalFontSize);

            var fontManager = NSFontManager.SharedFontManager;
            // Setting this controller as delegate is what routes the panel's changeFont: message
            // to ChangeFontAction.
            fontManager.WeakDelegate = (NSObject)this;
            var fontPanel = fontManager.FontPanel(true);
            fontManager.SetSelectedFont(currentFont, false);

            fontPanel.MakeKeyAndOrderFront(this);
        }

        [Action("butGatewayChangeDirectoryClick:")]
        private void GatewayChangeDirectoryClicked(NSObject sender)
        {
            var browseWindow = new DirectoryPicker { CreatePath = true };
            browseWindow.LoadConnectionPath(Mode.Session.SSHGatewayRemotePath, ConnectionRegistry.DefaultDataSource);
            // Any result other than OK keeps the previous remote path.
            if (DialogPresenter.ShowDialog(browseWindow) == System.Windows.Forms.DialogResult.OK)
            {
                Mode.Session.SSHGatewayRemotePath = browseWindow.ConnectionPath;
            }
        }

        [Action("butGatewayRemoveSelectionClick:")]
        private void GatewayRemoveSelectionClicked(NSObject sender)
        {
            // Clears the connection ID and the application key together, which
            // GatewaySelectFromListClicked also sets as a pair.
            Mode.Session.SSHGatewayCredentialConnectionID = string.Empty;
            Mode.Session.SSHGatewayCredentialApplicationKey = string.Empty;
        }

        [Action("butGatewaySelectFromListClick:")]
        private void GatewaySelectFromListClicked(NSObject sender)
        {
            // Looks up an entry using the decrypted repository key and the currently stored ID and
            // application key.
            var connection = AppSettings.CredentialStore.GetRepositoryEntry(Mode.Connection, ConnectionRegistry.Decrypt(Mode.Session.SSHGatewayCredentialRepositoryKey), Mode.Session.SSHGatewayCredentialConnectionID, Mode.Session.SSHGatewayCredentialApplicationKey);
            // A null or unsuccessful lookup keeps the stored selection; on success Value becomes
            // the connection ID and Description the application key.
            if (connection == null || !connection.Result)
            {
                return;
            }

            Mode.Session.SSHGatewayCredentialConnectionID = connection.Value;
            Mode.Session.SSHGatewayCredentialApplicationKey = connection.Description;
        }

        [Action("butOpenXAuthorityFileClick:")]
        private void OpenXAuthorityFileClicked(NSObject sender)
        {
            DialogPresenter.OpenFileDialog(FileFilters.AllFiles, false, filePaths =>
            {
                // Only the first chosen path is used; a null or empty selection changes nothing.
                if (filePaths != null && filePaths.Length > 0)
                {
                    Mode.Session.XAuthorityFilePath = filePaths[0];
                }
            }, true);
        }

        [Action("butRemoveCommandClick:")]
        private void RemoveCommandClicked(NSObject sender)
        {
            if (acCommands.SelectedObjects.Length == 0)
            {
                return;
            }

            // Removes every selected item, one at a time, from the array controller behind the
            // command table.
            acCommands.SelectedObjects.ForEach(selectedObject => acCommands.RemoveObject(selectedObject));
        }

        [Action("butRestoreDefaultsClick:")]
        private void RestoreDefaultsClicked(NSObject sender)
        {
            // Each default comes from the localized string table, and several fields read the same
            // entry.
            Mode.Session.Scrollback = ResourceStrings.GetLocalizedString(290);
            Mode.Session.BackupDelay = ResourceStrings.GetLocalizedString(305);
            Mode.Session.LogBackupNumber = ResourceStrings.GetLocalizedString(320);
            Mode.Session.TimeoutDisconnect = ResourceStrings.GetLocalizedString(305);
            Mode.Session.VTBell = ResourceStrings.GetLocalizedString(305);
            Mode.Session.VisualBell = ResourceStrings.GetLocalizedString(335);
            Mode.Session.Cursor = ResourceStrings.GetLocalizedString(350);
            Mode.Session.SendSignal = ResourceStrings.GetLocalizedString(365);
            Mode.Session.EnableCtrlAltRightClick = ResourceStrings.GetLocalizedString(380);
            Mode.Session.DeleteKeySendsBS = ResourceStrings.GetLocalizedString(395);
            Mode.Session.TCPKeepAlive = ResourceStrings.GetLocalizedString(410);
            Mode.Session.TCPKeepAlivePeriod = ResourceStrings.GetLocalizedString(290);
            Mode.Session.TermType = ResourceStrings.GetLocalizedString(425);
            Mode.Session.TermSpeed = ResourceStrings.GetLocalizedString(440);
            Mode.Session.Charset = ResourceStrings.GetLocalizedString(455);
            Mode.Session.EnableHttpTransfer = ResourceStrings.GetLocalizedString(470);
            Mode.Session.HttpTransferPort = ResourceStrings.GetLocalizedString(485);
            Mode.Session.CompleteTimeout = ResourceStrings.GetLocalizedString(500);
            Mode.Session.PromptTimeout = ResourceStrings.GetLocalizedString(515);
            Mode.Session.AllowTransparent = ResourceStrings.GetLocalizedString(530);
        }

        #endregion

        /// <summary>
        /// Native-handle constructor used when the runtime re-creates the managed wrapper.
        /// </summary>
        public SshTerminalConnectionSettingsViewController(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is decoded from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public SshTerminalConnectionSettingsViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// Passes the editor context, a localized string and the main bundle to the base
        /// controller.
        /// </summary>
        public SshTerminalConnectionSettingsViewController(EditorContext pageModel) : base(pageModel, ResourceStrings.GetLocalizedString(1527), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Disposes each connected outlet and nulls it; the null checks make a repeated call do
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acCommands != null)
            {
                acCommands.Dispose();
                acCommands = null;
            }

            if (pkGatewayPrivateKeyView != null)
            {
                pkGatewayPrivateKeyView.Dispose();
                pkGatewayPrivateKeyView = null;
            }

            if (pkPrivateKeyView != null)
            {
                pkPrivateKeyView.Dispose();
                pkPrivateKeyView = null;
            }

            if (psGatewayPort != null)
            {
                psGatewayPort.Dispose();
                psGatewayPort = null;
            }

            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }

            if (pvGatewayPassword != null)
            {
                pvGatewayPassword.Dispose();
                pvGatewayPassword = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (tvCommands != null)
            {
                tvCommands.Dispose();
                tvCommands = null;
            }
        }

        /// <summary>
        /// Runs once the nib's outlets are connected. It binds controls to session keys, sets
        /// initial derived flags and then registers observers for later changes.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pkPrivateKeyView.Setup(this, "PrivateKey", "psPrivateKey", ResourceStrings.GetLocalizedString(863));
            psPort.Bind(ArrayConverter.ToBindingName(ResourceStrings.GetLocalizedString(912)), Mode.Session, "Port", BindingOptions.ValueBinding);
            // 22 is the standard SSH port, and the gateway port field uses the same default.
            psPort.DefaultPort = 22;
            pvPassword.IsSharedPasswordMode = true;
            pvPassword.IsLoginMode = true;
            // Continuous updates push the username into the session on every keystroke rather than
            // when editing ends.
            pvPassword.TextField.Bind(ArrayConverter.ToBindingName("value"), Mode.Session, "SSPIUsername", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), ChangeKeys.ContinuouslyUpdatesValue));
            // enabled2 follows this controller's loginEnabled, and value2 follows
            // sharedPasswordEnabled. Both are computed here, not stored in the session.
            pvPassword.Bind(ArrayConverter.ToBindingName("enabled2"), this, "loginEnabled", BindingOptions.ValueBinding);
            pvPassword.Bind(ArrayConverter.ToBindingName("value2"), this, "sharedPasswordEnabled", BindingOptions.ValueBinding);
            pvPassword.Bind(ArrayConverter.ToBindingName(ResourceStrings.GetLocalizedString(1041)), Mode.Session, ResourceStrings.GetLocalizedString(1058), NSDictionary.FromObjectAndKey(ChangeKeys.TrueValue, ChangeKeys.ValidatesImmediately));
            pvPassword.Bind(ArrayConverter.ToBindingName(ResourceStrings.GetLocalizedString(1099)), Mode, ResourceStrings.GetLocalizedString(1099), BindingOptions.ValueBinding);

            // The data source keeps this controller so it can reach the private acCommands array
            // controller.
            tvCommands.DataSource = new TableDataSource(this);
            // Registers the same pasteboard type that WriteRows declares, so rows dragged within
            // the table can be dropped back on it.
            tvCommands.RegisterForDraggedTypes(new[] { ResourceStrings.GetLocalizedString(1116) });

            psGatewayPort.Bind(ArrayConverter.ToBindingName(ResourceStrings.GetLocalizedString(912)), Mode.Session, "SSHGatewayPort", BindingOptions.ValueBinding);
            psGatewayPort.DefaultPort = 22;
            // The gateway port, password and private key controls all bind enabled2 to one session
            // key, so they are enabled or disabled together.
            psGatewayPort.Bind(ArrayConverter.ToBindingName("enabled2"), Mode.Session, ResourceStrings.GetLocalizedString(1202), BindingOptions.ValueBinding);
            pvGatewayPassword.IsLoginMode = true;
            pvGatewayPassword.IsSharedPasswordMode = false;
            pvGatewayPassword.TextField.Bind(ArrayConverter.ToBindingName("value"), Mode.Session, ResourceStrings.GetLocalizedString(1229), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), ChangeKeys.ContinuouslyUpdatesValue));
            pvGatewayPassword.Bind(ArrayConverter.ToBindingName("enabled2"), Mode.Session, ResourceStrings.GetLocalizedString(1202), BindingOptions.ValueBinding);
            pvGatewayPassword.Bind(ArrayConverter.ToBindingName("value2"), Mode.Session, ResourceStrings.GetLocalizedString(1266), NSDictionary.FromObjectAndKey(ChangeKeys.TrueValue, ChangeKeys.ValidatesImmediately));
            pkGatewayPrivateKeyView.HasPassphrase = false;
            // The gateway key view starts from the key already stored on the session, with no
            // passphrase field.
            pkGatewayPrivateKeyView.Setup(Mode.Session.SshTerminal.GetSSHGatewayPrivateKey(), null, null);
            pkGatewayPrivateKeyView.Bind(ArrayConverter.ToBindingName("enabled2"), Mode.Session, ResourceStrings.GetLocalizedString(1202), BindingOptions.ValueBinding);

            // The table's content is always a non-null array of CommandItem objects, empty when
            // the connection has no macros.
            if (!ArrayUtils.IsNullOrEmpty(Mode.Connection.Terminal.AfterConnectMacros))
            {
                Mode.Session.AfterConnectMacros = Mode.Connection.Terminal.AfterConnectMacros.Select(s => new CommandItem(s)).ToArray();
            }
            else
            {
                Mode.Session.AfterConnectMacros = new CommandItem[0];
            }

            // Observing with only the New option does not fire on registration, so the initial
            // value is set on the next line.
            observableObject.AddObserver(Mode, ResourceStrings.GetLocalizedString(1327), NSKeyValueObservingOptions.New, UpdateLoginEnabled);
            // Login is enabled only when a session is selected and its AuthenticationMode is 0.
            LoginEnabled = Mode.SelectedSession != null && Mode.SelectedSession.AuthenticationMode == 0;
            RefreshFontLabel();

            // Initial gateway flags are computed here for the same reason; observers registered
            // below update them afterward.
            IsGatewayCredentialRepository = Mode.Session.SshTerminal.SSHGatewayCredentialSource == ToolCredentialSource.CredentialRepository;
            RefreshCredentialRepositoryMode();

            // Both font keys feed the same handler, so a change to either name or size refreshes
            // the label and the monospace flag.
            observableObject.AddObserver(Mode.Session, ResourceStrings.GetLocalizedString(1368), NSKeyValueObservingOptions.New, UpdateFontLabel);
            observableObject.AddObserver(Mode.Session, ResourceStrings.GetLocalizedString(1383), NSKeyValueObservingOptions.New, UpdateFontLabel);
            observableObject.AddObserver(Mode.Session, ResourceStrings.GetLocalizedString(1406), NSKeyValueObservingOptions.New, GatewayUpdateCredentialRepositoryMode);
            observableObject.AddObserver(Mode.Session, ResourceStrings.GetLocalizedString(1449), NSKeyValueObservingOptions.New, GatewayUpdateCredentialRepositoryMode2);

            // Stored last so a font panel opened later converts from the session's current font.
            currentFont = CocoaUtils.GetFont(Mode.Session.TerminalFontName, Mode.Session.TerminalFontSize);

        }

        /// <summary>
        /// Shows an error and returns false when the host is null or empty; otherwise returns true.
        /// </summary>
        public bool ValidateHostName()
        {
            if (string.IsNullOrEmpty(Mode.Session.Host))
            {
                AppSettings.MessageDialogs.ErrorMessageBox(MessageKey.TheHostIsRequired, false);

                return false;
            }

            return true;
        }

        void UpdateLoginEnabled(string keyPath, NSObject ofObject, NSDictionary change)
        {
            // A null value, or one that is not a CandidateSession, turns login off. A candidate
            // with AuthenticationMode 0 turns it on, and any other mode turns it off.
            var candidate = change[ChangeKeys.NewKey] as CandidateSession;
            LoginEnabled = candidate != null && candidate.AuthenticationMode == 0;
        }

        void UpdateFontLabel(string keyPath, NSObject ofObject, NSDictionary change)
        {
            RefreshFontLabel();
        }

        void GatewayUpdateCredentialRepositoryMode(string keyPath, NSObject ofObject, NSDictionary change)
        {
            IsGatewayCredentialRepository = Mode.Session.SshTerminal.SSHGatewayCredentialSource == ToolCredentialSource.CredentialRepository;
        }

        void GatewayUpdateCredentialRepositoryMode2(string keyPath, NSObject ofObject, NSDictionary change)
        {
            RefreshCredentialRepositoryMode();
        }

        /// <summary>
        /// Steps run in order and stop at the first failure. Changes made before a failing step,
        /// such as clearing the SSPI password or writing macros back, have already been applied.
        /// </summary>
        public override bool ValidateController()
        {
            if (!base.ValidateController())
            {
                return false;
            }

            if (!ValidateHostName())
            {
                return false;
            }

            // With a shared password in use, the separate SSPI password is emptied.
            if (Mode.Session.SharedPassword)
            {
                Mode.Session.SSHSSPIPassword = string.Empty;
            }

            // Terminal
            if (!ArrayUtils.IsNullOrEmpty(Mode.Session.AfterConnectMacros))
            {
                // Converts table items back to plain command strings; an empty table stores an
                // empty array, not null.
                Mode.Connection.Terminal.AfterConnectMacros = Mode.Session.AfterConnectMacros.Select(s => s.Command).ToArray();
            }
            else
            {
                Mode.Connection.Terminal.AfterConnectMacros = new string[0];
            }

            // Private key
            if (!pkPrivateKeyView.ValidateController())
            {
                return false;
            }

            // With the gateway enabled, its key view must validate, and the key it holds is then
            // saved on the session.
            if (Mode.Session.UseSSHGateway)
            {
                // Gateway Private key
                if (!pkGatewayPrivateKeyView.ValidateController())
                {
                    return false;
                }

                Mode.Session.SshTerminal.SetSSHGatewayPrivateKey(pkGatewayPrivateKeyView.Model.PrivateKey);
            }
            else
            {
                // With the gateway disabled, every gateway field goes back to an empty or default
                // value: port 0, External credential source, File key type and passphrase
                // prompting on.
                Mode.Session.SSHGatewayHost = string.Empty;
                Mode.Session.SSHGatewayPort = 0;
                Mode.Session.SSHGatewayUsername = string.Empty;
                Mode.Session.SSHGatewayPassword = string.Empty;
                Mode.Session.SshTerminal.SSHGatewayCredentialSource = ToolCredentialSource.External;
                Mode.Session.SSHGatewayCredentialRepositoryKey = string.Empty;
                Mode.Session.SSHGatewayCredentialConnectionID = string.Empty;
                Mode.Session.SSHGatewayCredentialApplicationKey = string.Empty;
                Mode.Session.SSHGatewayRemotePath = string.Empty;
                Mode.Session.SshTerminal.SSHGatewayPrivateKeyType = PrivateKeyType.File;
                Mode.Session.SSHGatewayPrivateKeyFilePath = string.Empty;
                Mode.Session.SSHGatewayPrivateKeyContent = string.Empty;
                Mode.Session.SSHGatewayPrivateKeyPassphrase = string.Empty;
                Mode.Session.SSHGatewayPublicKeyContent = string.Empty;
                Mode.Session.SSHGatewayPromptForPassphrase = true;
            }

            // Logging to a file requires a non-empty log path, and validation fails with an error
            // message otherwise.
            if (Mode.Session.LogToFile)
            {
                if (string.IsNullOrEmpty(Mode.Session.LogPath))
                {
                    AppSettings.MessageDialogs.ErrorMessageBox(MessageKey.TheLogFilePathIsRequired, false);

                    return false;
                }
            }

            return true;
        }

        protected override void Dispose(bool disposing)
        {
            // Observers are released before base disposal, on both the disposing and finalizer
            // paths.
            observableObject.Dispose();
            base.Dispose(disposing);
        }

        [Export("changeFont:")]
        void ChangeFontAction(NSObject sender)
        {
            // Only a message from a font manager is handled; any other sender is ignored.
            var fontManager = sender as NSFontManager;
            if (fontManager == null)
            {
                return;
            }

            // ConvertFont applies the panel's change to currentFont. The point size is then
            // truncated to an int, so 12.5 pt is stored as 12.
            currentFont = fontManager.ConvertFont(currentFont);
            // Writing these session keys triggers the font observers, which refresh the label and
            // the monospace flag.
            Mode.Session.TerminalFontName = currentFont.FamilyName;
            Mode.Session.TerminalFontSize = (int)currentFont.PointSize;
        }

        #region Internal Update


        /// <summary>
        /// Checks run in order. Without a credential repository the mode is Default. A stored ID
        /// that is a repository entry gives SelectFromList. An ID equal to Guid.Empty's string form
        /// gives Prompt. Any other ID falls back to Default.
        /// </summary>
        void RefreshCredentialRepositoryMode()
        {
            if (!IsCredentialRepositoryAvailable)
            {
                currentCredentialRepositoryMode = CredentialRepositoryMode.Default;
                return;
            }

            if (AppSettings.CredentialStore.IsRepositoryEntry(Mode.Session.SshTerminal.SSHGatewayCredentialConnectionID, false))
            {
                currentCredentialRepositoryMode = CredentialRepositoryMode.SelectFromList;
                return;
            }

            if (Mode.Session.SshTerminal.SSHGatewayCredentialConnectionID == Guid.Empty.ToString())
            {
                currentCredentialRepositoryMode = CredentialRepositoryMode.Prompt;
                return;
            }

            currentCredentialRepositoryMode = CredentialRepositoryMode.Default;
        }

        void RefreshFontLabel()
        {
            // Fills the localized format string with the font name and size.
            fontLabel = string.Format(ResourceStrings.GetLocalizedString(1504), Mode.Session.TerminalFontName,
                Mode.Session.TerminalFontSize);

            var font = CocoaUtils.GetFont(Mode.Session.TerminalFontName, Mode.Session.TerminalFontSize);
            // Resolves the font again and sets IsMonospaced from whether it carries the monospace
            // trait.
            IsMonospaced = IconConverter.HasTraits(font, new[] { NSFontSymbolicTraits.MonoSpaceTrait });
        }

        #endregion

        #region NSTableViewDataSource

        /// <summary>
        /// Drag-and-drop source and destination for the command table. Being nested, it can reach
        /// the controller's private array controller.
        /// </summary>
        private sealed class TableDataSource : NSTableViewDataSource
        {
            readonly SshTerminalConnectionSettingsViewController controller;

            public TableDataSource(SshTerminalConnectionSettingsViewController controller)
            {
                this.controller = controller;
            }

            public override bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                // Reads back the index set archived by WriteRows; any other payload rejects the
                // drop.
                if (!(NSKeyedUnarchiver.UnarchiveObject(info.DraggingPasteboard.GetDataForType(ResourceStrings.GetLocalizedString(1116))) is NSIndexSet indexSet))
                {
                    return false;
                }

                nint upwardOffset = 0;
                nint downwardOffset = 0;

                // Indexes are enumerated in ascending order. Moving rows above the drop point
                // leaves the positions of rows at or below it unchanged, so the second branch can
                // use raw indexes.
                indexSet.ForEach(index =>
                {
                    NSObject moving;

                    // Each row above the drop point is removed and inserted at row - 1.
                    // upwardOffset counts those removals so later indexes still find their item.
                    // Example: [A,B,C,D] with rows 0,1 dropped at 3 gives [B,C,A,D] and then
                    // [C,A,B,D].
                    if ((nint)index < row)
                    {
                        moving = controller.acCommands.ArrangedObjects()[(nint)index + upwardOffset];
                        controller.acCommands.RemoveAt((nint)index + upwardOffset);
                        controller.acCommands.Insert(moving, row - 1);
                        upwardOffset--;
                    }
                    else
                    {
                        // Each row at or after the drop point goes to row + downwardOffset, which
                        // keeps the dragged rows in their order. Example: [A,B,C,D] with rows 2,3
                        // dropped at 0 gives [C,A,B,D] and then [C,D,A,B].
                        moving = controller.acCommands.ArrangedObjects()[index];
                        controller.acCommands.RemoveAt((nint)index);
                        controller.acCommands.Insert(moving, row + downwardOffset);
                        downwardOffset++;
                    }
                });

                return true;
            }

            public override NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                var pasteboard = info.DraggingPasteboard;
                // Only drops between rows that carry the table's own pasteboard type are accepted,
                // as a move; drops onto a row are refused.
                if (dropOperation == NSTableViewDropOperation.Above &&
                    pasteboard != null &&
                    pasteboard.Types.Contains(ResourceStrings.GetLocalizedString(1116)))
                {
                    return NSDragOperation.Move;
                }

                return NSDragOperation.None;
            }

            public override bool WriteRows(NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard)
            {
                // Archives the dragged row indexes under the table's own type; AcceptDrop
                // unarchives them, and returning true lets the drag begin.
                var rowsArchivedData = NSKeyedArchiver.ArchivedDataWithRootObject(rowIndexes);
                pboard.DeclareTypes(new[] { ResourceStrings.GetLocalizedString(1116) }, this);
                pboard.SetDataForType(rowsArchivedData, ResourceStrings.GetLocalizedString(1116));

                return true;
            }
        }

        #endregion
    }
}
