/*
 * Backs the macOS security preferences pane. There the user picks how the application is locked
 * (no password, an application password or the computer password), adds optional Yubikey, Google
 * Authenticator and Touch ID checks, and chooses normal or enhanced offline security. Radio
 * buttons are bound by key-value coding to exported properties, whose setters raise change
 * notifications and set HasChanges; typing in the two main password fields does the same through
 * controlTextDidChange. AwakeFromNib binds the controls, then LoadSettings copies current values
 * from Kernel.LockService and OptionManager.Options and clears HasChanges. ApplyChanges validates,
 * writes each setting back, and then empties the password fields through WillAppear, so an empty
 * field later means the stored password is kept.
 */
using AppKit;
using CoreGraphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager.Data.ConnectionTypeDefinitions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Properties;
using YubikeyManager = Daldevel.RemoteDesktopManager.Business.YubikeyManager;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityPreferencesViewController")]
    public class SecurityPreferencesViewController : BasePreferencesViewController
    {
        /// <summary>
        /// The integer values are what AwakeFromNib maps to the three radio buttons, so reordering
        /// or renumbering them changes which button selects which mode.
        /// </summary>
        public enum ApplicationPasswordType
        {
            NoPassword = 0,
            ApplicationPassword = 1,
            ComputerPassword = 2
        }

        #region Outlets

        [Outlet]
        private NSButton butApply { get; set; }

        [Outlet]
        private NSButton butRevert { get; set; }

        [Outlet]
        private NSButton chkPromptForOfflineAccess { get; set; }

        [Outlet]
        private NSButton rbxApplicationPassword { get; set; }

        [Outlet]
        private NSButton rbxComputerPassword { get; set; }

        [Outlet]
        private NSButton rbxDefaultSecurity { get; set; }

        [Outlet]
        private NSButton rbxEnhancedSecurity { get; set; }

        [Outlet]
        private NSButton rbxNoApplicationPassword { get; set; }

        [Outlet]
        private NSScrollView svSecurityPreferences { get; set; }

        [Outlet]
        private NSSecureTextField txtApplicationPassword { get; set; }

        [Outlet]
        private NSSecureTextField txtConfirmApplicationPassword { get; set; }

        [Outlet]
        private NSSecureTextField txtConfirmEnhancedSecurityPassword { get; set; }

        [Outlet]
        private NSSecureTextField txtEnhancedSecurityPassword { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// True while the saved lock mode is an application password; ValidatePasswords uses it to
        /// allow an empty password field when that mode is simply kept.
        /// </summary>
        private bool _appLoginApplicationPassword;

        /// <summary>
        /// Set when offline data is under enhanced security with prompting on. ApplyChanges writes
        /// new offline settings only after ClearOfflineSecured has cleared this flag by verifying
        /// or clearing the offline password.
        /// </summary>
        private bool _offlineReset;

        /// <summary>
        /// Iteration count read at load time, used as the baseline to tell whether the user changed
        /// Iterations.
        /// </summary>
        private int _baseIterations;

        private string _accountNameOverride;

        [Export("accountNameOverride")]
        private string AccountNameOverride
        {
            get => _accountNameOverride;
            // Changing the account name discards the current Google Authenticator secret, so
            // ApplyChanges will open the configuration sheet again if the authenticator is still
            // required.
            set
            {
                WillChangeValue("accountNameOverride");
                _accountNameOverride = value;
                GoogleAuthenticatorSecret = null;
                DidChangeValue("accountNameOverride");

                HasChanges = true;
            }
        }

        private bool _encryptWithApplicationPassword;

        [Export("encryptWithApplicationPassword")]
        private bool EncryptWithApplicationPassword
        {
            get => _encryptWithApplicationPassword;
            set
            {
                WillChangeValue("encryptWithApplicationPassword");
                _encryptWithApplicationPassword = value;
                DidChangeValue("encryptWithApplicationPassword");

                HasChanges = true;
            }
        }

        /// <summary>
        /// Yubikey value as loaded, so ApplyChanges validates and stores the key only when the user
        /// edited it.
        /// </summary>
        private string InitialYubikey { get; set; }

        private bool _requireGoogleAuthenticator;

        [Export("requireGoogleAuthenticator")]
        private bool RequireGoogleAuthenticator
        {
            get => _requireGoogleAuthenticator;
            set
            {
                WillChangeValue("requireGoogleAuthenticator");
                _requireGoogleAuthenticator = value;
                DidChangeValue("requireGoogleAuthenticator");

                HasChanges = true;
            }
        }

        private bool? _supportsTouchID;

        [Export("supportsTouchID")]
        private bool SupportsTouchID
        {
            // Evaluated once and cached; before Sierra it is always false without querying local
            // authentication.
            get
            {
                if (_supportsTouchID == null)
                {
                    if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSSierra)
                    {
                        var policyEvaluationResult = LocalAuthenticationHelper.CanEvaluatePolicy(true);
                        _supportsTouchID = policyEvaluationResult.HasSucceeded;
                    }
                    else
                    {
                        _supportsTouchID = false;
                    }
                }

                return (bool)_supportsTouchID;
            }
        }

        private bool _requiresTouchIDAuthentication;

        [Export("requiresTouchIDAuthentication")]
        private bool RequiresTouchIDAuthentication
        {
            get => _requiresTouchIDAuthentication;
            set
            {
                WillChangeValue("requiresTouchIDAuthentication");
                _requiresTouchIDAuthentication = value;
                DidChangeValue("requiresTouchIDAuthentication");

                HasChanges = true;
            }
        }

        private bool _requireYubikeyAuthentication;

        [Export("requireYubikeyAuthentication")]
        private bool RequireYubikeyAuthentication
        {
            get => _requireYubikeyAuthentication;
            set
            {
                WillChangeValue("requireYubikeyAuthentication");
                _requireYubikeyAuthentication = value;
                DidChangeValue("requireYubikeyAuthentication");

                HasChanges = true;
            }
        }

        private string _yubikey;

        [Export("yubikey")]
        private string Yubikey
        {
            get => _yubikey;
            set
            {
                WillChangeValue("yubikey");
                _yubikey = value;
                DidChangeValue("yubikey");

                HasChanges = true;
            }
        }

        public string GoogleAuthenticatorSecret { get; set; }

        /// <summary>
        /// On Big Sur and later the pane uses the "lock" system symbol; older systems fall back to
        /// the bundled image.
        /// </summary>
        public override NSImage Icon
        {
            get
            {
                if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur)
                {
                    var icon = BigSurHelper.GetSystemSymbol("lock", null);
                    return icon;
                }
                var icons = ImageResources.PreferencesSecurityLarge.ToNSImage();
                return icons;
            }
        }

        private int _iterations;

        /// <summary>
        /// Plain storage with no change notification; BtnAdvancedOptions_Click raises HasChanges
        /// itself by comparing with _baseIterations.
        /// </summary>
        public int Iterations
        {
            get => _iterations;
            set => _iterations = value;
        }

        private bool _promptForOfflineAccess;

        [Export("promptForOfflineAccess")]
        public bool PromptForOfflineAccess
        {
            get => _promptForOfflineAccess;
            set
            {
                // Equal values return early, so rebinding the same value does not mark the pane as
                // changed.
                if (value == _promptForOfflineAccess) return;

                WillChangeValue("promptForOfflineAccess");
                _promptForOfflineAccess = value;
                DidChangeValue("promptForOfflineAccess");

                HasChanges = true;
            }
        }

        private ApplicationPasswordType _selectedApplicationPasswordType;

        [Export("applicationPasswordType")]
        public ApplicationPasswordType SelectedApplicationPasswordType
        {
            get => _selectedApplicationPasswordType;
            set
            {
                // Early return keeps a re-click on the already selected radio button from setting
                // HasChanges.
                if (value == _selectedApplicationPasswordType) return;

                WillChangeValue("applicationPasswordType");
                _selectedApplicationPasswordType = value;
                DidChangeValue("applicationPasswordType");

                HasChanges = true;
            }
        }

        [Export("isApplicationPasswordSelected")]
        public bool IsApplicationPasswordSelected
        {
            // Derived only from SelectedApplicationPasswordType; its observers are refreshed
            // through KeyPathsForValuesAffectingIsApplicationPasswordSelected.
            get => SelectedApplicationPasswordType == ApplicationPasswordType.ApplicationPassword;
        }

        private OfflineSecurity _selectedOfflineSecurity;

        [Export("offlineSecurity")]
        public OfflineSecurity SelectedOfflineSecurity
        {
            get => _selectedOfflineSecurity;
            set
            {
                if (value == _selectedOfflineSecurity) return;

                WillChangeValue("offlineSecurity");
                _selectedOfflineSecurity = value;
                DidChangeValue("offlineSecurity");

                HasChanges = true;
            }
        }

        [Export("isEnchancedSecuritySelected")]
        public bool IsEnchancedSecuritySelected
        {
            // Same pattern as IsApplicationPasswordSelected, driven by the "offlineSecurity" key.
            get => SelectedOfflineSecurity == OfflineSecurity.EnchancedSecurity;
        }

        public new SecurityPreferencesView View => (SecurityPreferencesView)base.View;

        /// <summary>
        /// Set when the user types in the application password field and cleared at the end of
        /// ApplyChanges; decides whether a new application logon is saved.
        /// </summary>
        protected bool ApplicationPasswordChanged { get; set; } = false;

        /// <summary>
        /// Set by typing in the enhanced security password field; makes an empty offline password a
        /// validation error.
        /// </summary>
        protected bool OfflinePasswordChanged { get; set; } = false;

        /// <summary>
        /// Key-value observing calls this by naming convention to learn that
        /// isApplicationPasswordSelected must be re-read whenever applicationPasswordType changes.
        /// </summary>
        [Export("keyPathsForValuesAffectingIsApplicationPasswordSelected")]
        public static NSSet KeyPathsForValuesAffectingIsApplicationPasswordSelected()
        {
            return new NSSet("applicationPasswordType");
        }

        [Export("keyPathsForValuesAffectingIsEnchancedSecuritySelected")]
        public static NSSet KeyPathsForValuesAffectingIsEnchancedSecuritySelected()
        {
            return new NSSet("offlineSecurity");
        }

        #endregion

        #region Constructors
        public SecurityPreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public SecurityPreferencesViewController() : base("SecurityPreferencesViewController")
        {
        }
        #endregion

        #region Delegate

        /// <summary>
        /// Both password fields get this controller as delegate in AwakeFromNib. The notification's
        /// field editor is compared with each field's current editor to find which one was edited;
        /// an edit in any other field matches neither and changes nothing.
        /// </summary>
        [Export("controlTextDidChange:")]
        private void ControlTextDidChange(NSNotification notification)
        {
            var objAppPasswordTextField = notification.UserInfo["NSFieldEditor"] == txtApplicationPassword.CurrentEditor;
            var objOfflinePasswordTextField = notification.UserInfo["NSFieldEditor"] == txtEnhancedSecurityPassword.CurrentEditor;

            if (objAppPasswordTextField)
            {
                ApplicationPasswordChanged = true;
                HasChanges = true;
            }

            if (objOfflinePasswordTextField)
            {
                OfflinePasswordChanged = true;
                HasChanges = true;
            }
        }

        #endregion

        #region Actions
        /// <summary>
        /// The dialog starts from the current Iterations. OK copies the result back, but HasChanges
        /// is raised only when it differs from the loaded baseline; for example, loaded 1000 and
        /// chosen 1000 leaves the pane unchanged.
        /// </summary>
        [Action("butAdvancedOptionsClick:")]
        void BtnAdvancedOptions_Click(NSObject sender)
        {
            using (var controller = new AdvancedApplicationPasswordViewController(Iterations))
            {
                if (controller.ShowDialog() == DialogResult.OK)
                {
                    Iterations = controller.Iterations;

                    if (Iterations != _baseIterations)
                        HasChanges = true;
                }
            }
        }

        /// <summary>
        /// The option holds the edited account name only while the configuration sheet runs and is
        /// then restored; the name itself is saved only by ApplyChanges.
        /// </summary>
        [Action("butConfigureClick:")]
        void BtnConfigure_Click(NSObject sender)
        {
            var oldGoogleAuthenticatorAccountName = OptionManager.Options.GoogleAuthenticatorAccountNameOverride;
            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = AccountNameOverride;
            var success = SetGoogleAuthenticatorSecret();
            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = oldGoogleAuthenticatorAccountName;

            HasChanges = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each outlet is disposed and set to null; the null checks let this run again, or with
        /// some outlets never connected, without failing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (butApply != null)
            {
                butApply.Dispose();
                butApply = null;
            }

            if (butRevert != null)
            {
                butRevert.Dispose();
                butRevert = null;
            }

            if (chkPromptForOfflineAccess != null)
            {
                chkPromptForOfflineAccess.Dispose();
                chkPromptForOfflineAccess = null;
            }

            if (rbxApplicationPassword != null)
            {
                rbxApplicationPassword.Dispose();
                rbxApplicationPassword = null;
            }

            if (rbxComputerPassword != null)
            {
                rbxComputerPassword.Dispose();
                rbxComputerPassword = null;
            }

            if (rbxDefaultSecurity != null)
            {
                rbxDefaultSecurity.Dispose();
                rbxDefaultSecurity = null;
            }

            if (rbxEnhancedSecurity != null)
            {
                rbxEnhancedSecurity.Dispose();
                rbxEnhancedSecurity = null;
            }

            if (rbxNoApplicationPassword != null)
            {
                rbxNoApplicationPassword.Dispose();
                rbxNoApplicationPassword = null;
            }

            if (svSecurityPreferences != null)
            {
                svSecurityPreferences.Dispose();
                svSecurityPreferences = null;
            }

            if (txtApplicationPassword != null)
            {
                txtApplicationPassword.Dispose();
                txtApplicationPassword = null;
            }

            if (txtConfirmApplicationPassword != null)
            {
                txtConfirmApplicationPassword.Dispose();
                txtConfirmApplicationPassword = null;
            }

            if (txtConfirmEnhancedSecurityPassword != null)
            {
                txtConfirmEnhancedSecurityPassword.Dispose();
                txtConfirmEnhancedSecurityPassword = null;
            }

            if (txtEnhancedSecurityPassword != null)
            {
                txtEnhancedSecurityPassword.Dispose();
                txtEnhancedSecurityPassword = null;
            }
        }

        /// <summary>
        /// Returns false and writes nothing if validation fails. A rejected Yubikey stops it after
        /// Touch ID is already stored.
        /// </summary>
        public override bool ApplyChanges()
        {
            if (!ValidatePasswords())
                return false;

            // Touch ID is written before the other checks, so it stays stored even when a later
            // Yubikey validation fails.
            Kernel.LockService.ProtectWithFingerprint = RequiresTouchIDAuthentication;

            if (RequireYubikeyAuthentication)
            {
                // An unchanged key is neither revalidated nor rewritten; only a new value must
                // pass YubikeyManager.ValidateKey.
                if (Yubikey != InitialYubikey)
                {
                    if (!YubikeyManager.ValidateKey(Yubikey))
                    {
                        DialogHelper.ShowValidationMessage(View.Window, MsgResources.YubikeyIsInvalid);
                        return false;
                    }

                    Kernel.LockService.Yubikey = Yubikey;
                }
            }
            else
            {
                Kernel.LockService.Yubikey = string.Empty;
            }

            if (RequireGoogleAuthenticator)
            {
                // A missing secret, for example after the account name changed, opens the
                // configuration sheet now; cancelling stores an empty key even though the
                // authenticator was requested.
                if (string.IsNullOrEmpty(GoogleAuthenticatorSecret))
                {
                    if (SetGoogleAuthenticatorSecret())
                        Kernel.LockService.GoogleAuthenticatorKey = GoogleAuthenticatorSecret;
                    else
                        Kernel.LockService.GoogleAuthenticatorKey = string.Empty;
                }
                else
                    Kernel.LockService.GoogleAuthenticatorKey = GoogleAuthenticatorSecret;
            }
            else
            {
                Kernel.LockService.GoogleAuthenticatorKey = string.Empty;
            }

            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = AccountNameOverride;

            if (SelectedApplicationPasswordType == ApplicationPasswordType.ApplicationPassword)
            {
                // A typed password replaces the stored logon. The encrypt choice is saved together
                // with it and applies only when a new password is entered.
                if (ApplicationPasswordChanged)
                {
                    Kernel.LockService.ClearApplicationLogon();

                    OptionManager.Options.ApplicationPasswordEncrypt = EncryptWithApplicationPassword;

                    Kernel.LockService.SaveApplicationLogon(txtApplicationPassword.StringValue, Iterations);
                }
                else
                {
                    // Test if iterations changed.
                    if (Iterations != _baseIterations)
                    {
                        // Without a new password, a changed iteration count regenerates encryption
                        // info from the stored application password; for example, a baseline of
                        // 1000 raised to 5000 takes this path.
                        AdvancedEncryptionManager.GenerateEncryptionInfo(
                            StringUtils.FromSecureString(OptionManager.Options.ApplicationPassword),
                            Iterations);
                    }
                }
            }
            else if (SelectedApplicationPasswordType == ApplicationPasswordType.ComputerPassword)
            {
                // Any existing logon is cleared first so the computer-password mode replaces it
                // rather than adding to it.
                Kernel.LockService.ClearApplicationLogon();

                // Since we don't have an entered password, simply use the integrated secret
                Kernel.LockService.SaveApplicationLogon(Kernel.LockService.IntegratedValue, 1000);
            }
            else
            {
                Kernel.LockService.ClearApplicationLogon();
            }

            // Offline security related to Application password need to be checked
            if (OptionManager.Options.OfflineSecurity != SelectedOfflineSecurity || !string.IsNullOrEmpty(txtEnhancedSecurityPassword.StringValue))
            {
                ClearOfflineSecured();

                // If the user cancelled the offline password prompt, the offline settings are not
                // written and HasChanges stays set, yet the method still returns true.
                if (!_offlineReset)
                {
                    OptionManager.Options.OfflineSecurity = SelectedOfflineSecurity;
                    OptionManager.Options.PromptForOfflineAccess = PromptForOfflineAccess;

                    OfflineManager.ChangeOfflineSecurity(SelectedOfflineSecurity, txtEnhancedSecurityPassword.StringValue, PromptForOfflineAccess);

                    // Recomputed from the new settings, so the next change to offline security
                    // again asks for the offline password.
                    _offlineReset = PromptForOfflineAccess && SelectedOfflineSecurity == OfflineSecurity.EnchancedSecurity;

                    HasChanges = false;
                }
            }
            else
            {
                HasChanges = false;
            }

            // Empties all four password fields, which is why an empty field on the next apply
            // means the stored password is kept.
            WillAppear();

            ApplicationPasswordChanged = false;

            // this handles the case where the user sets an application password then switch to another setting
            // then switch back to application password. In that case we need to keep track of what the old
            // mode was.
            _appLoginApplicationPassword = (SelectedApplicationPasswordType == ApplicationPasswordType.ApplicationPassword);

            return true;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure shows its message on the pane's window
        /// and returns false.
        /// </summary>
        private bool ValidatePasswords()
        {
            if (SelectedApplicationPasswordType == ApplicationPasswordType.ApplicationPassword)
            {
                if (string.IsNullOrEmpty(txtApplicationPassword.StringValue))
                {
                    // An empty field passes only when nothing was typed, the saved mode already
                    // was an application password, and the encrypt choice matches the stored one;
                    // switching in from NoPassword with an empty field fails.
                    if (ApplicationPasswordChanged || !_appLoginApplicationPassword || EncryptWithApplicationPassword != OptionManager.Options.ApplicationPasswordEncrypt)
                    {
                        DialogHelper.ShowValidationMessage(View.Window, MsgResources.TheApplicationMasterPasswordIsRequired);
                        return false;
                    }
                }
            }

            if (SelectedApplicationPasswordType == ApplicationPasswordType.ApplicationPassword)
            {
                if (!string.IsNullOrEmpty(txtApplicationPassword.StringValue))
                {
                    // Confirmation is compared only when a password was entered, since an empty
                    // field here means keeping the existing one.
                    if (txtConfirmApplicationPassword.StringValue != txtApplicationPassword.StringValue)
                    {
                        DialogHelper.ShowValidationMessage(View.Window, MsgResources.TheApplicationMasterPasswordDoesNotMatch);
                        return false;
                    }
                }
            }

            if (SelectedOfflineSecurity == OfflineSecurity.EnchancedSecurity)
            {
                if (string.IsNullOrEmpty(txtEnhancedSecurityPassword.StringValue))
                {
                    // An empty offline password is allowed only when enhanced security was already
                    // in effect and the field was not edited.
                    if (OfflinePasswordChanged || OptionManager.Options.OfflineSecurity != OfflineSecurity.EnchancedSecurity)
                    {
                        DialogHelper.ShowValidationMessage(View.Window, MsgResources.TheOfflinePasswordIsRequired);
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(txtEnhancedSecurityPassword.StringValue))
                {
                    if (txtConfirmEnhancedSecurityPassword.StringValue != txtEnhancedSecurityPassword.StringValue)
                    {
                        DialogHelper.ShowValidationMessage(View.Window, MsgResources.TheOfflinePasswordDoesNotMatch);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reloading from the services discards every pending edit; it always reports success.
        /// </summary>
        public override bool RevertChanges()
        {
            LoadSettings();

            return true;
        }

        /// <summary>
        /// Clearing the fields here also runs after each apply, because ApplyChanges calls this
        /// method.
        /// </summary>
        public override void WillAppear()
        {
            txtApplicationPassword.StringValue = string.Empty;
            txtConfirmApplicationPassword.StringValue = string.Empty;
            txtEnhancedSecurityPassword.StringValue = string.Empty;
            txtConfirmEnhancedSecurityPassword.StringValue = string.Empty;

            base.WillAppear();
        }

        /// <summary>
        /// Each property setter used here raises HasChanges, so the final line resets it; the
        /// result is a pane that shows stored values as unchanged.
        /// </summary>
        private void LoadSettings()
        {
            // Computer-password mode is chosen when both checks pass; the application-password
            // state is set only when the application password is the sole lock.
            if (Kernel.LockService.CanLockWithApplicationPassword)
            {
                if (Kernel.LockService.CanLockWithWindowsPassword)
                {
                    SelectedApplicationPasswordType = ApplicationPasswordType.ComputerPassword;
                }
                else
                {
                    _appLoginApplicationPassword = true;
                    SelectedApplicationPasswordType = ApplicationPasswordType.ApplicationPassword;
                    EncryptWithApplicationPassword = OptionManager.Options.ApplicationPasswordEncrypt;
                }
            }
            else
            {
                SelectedApplicationPasswordType = ApplicationPasswordType.NoPassword;
            }

            InitialYubikey = Kernel.LockService.Yubikey;
            Yubikey = InitialYubikey;

            GoogleAuthenticatorSecret = Kernel.LockService.GoogleAuthenticatorKey;

            RequireYubikeyAuthentication = Kernel.LockService.CanLockWithYubikey;
            RequireGoogleAuthenticator = Kernel.LockService.CanLockWithGoogleAuthenticator;

            SelectedOfflineSecurity = OptionManager.Options.OfflineSecurity;
            // Assigned to the field, bypassing the setter, so loading raises neither HasChanges
            // nor a change notification for this key.
            _promptForOfflineAccess = OptionManager.Options.PromptForOfflineAccess;

            // The field is set directly with manual notifications because the setter would null
            // the Google Authenticator secret loaded just above.
            WillChangeValue("accountNameOverride");
            _accountNameOverride = OptionManager.Options.GoogleAuthenticatorAccountNameOverride;
            DidChangeValue("accountNameOverride");

            RequiresTouchIDAuthentication = Kernel.LockService.ProtectWithFingerprint;

            // Stored iteration count becomes both the editable value and the baseline that
            // ApplyChanges and the advanced options dialog compare against.
            Iterations = GetIterations(OptionManager.Options.EncryptionInfo);
            _baseIterations = Iterations;

            HasChanges = false;
        }

        /// <summary>
        /// Empty input gives 1000, the same count used for computer-password logons. Otherwise the
        /// Base64 text is decoded, the first byte skipped, and the next four bytes read as an Int32
        /// in the machine's byte order. For example, decoded bytes 01 10 27 00 00 give 10000 on a
        /// little-endian Mac.
        /// </summary>
        private static int GetIterations(string encryptionInfo)
        {
            if (string.IsNullOrEmpty(encryptionInfo))
                return 1000;

            using (var stream = new MemoryStream(Convert.FromBase64String(encryptionInfo)))
            {
                stream.ReadByte();

                var buffer = new byte[4];
                stream.Read(buffer, 0, buffer.Length);

                return BitConverter.ToInt32(buffer, 0);
            }
        }

        protected override void Initialize()
        {
            // Title is set before base initialization runs.
            Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbSecurity;

            base.Initialize();
        }

        /// <summary>
        /// Delegates are set first so typing is tracked, and radio buttons are bound before
        /// LoadSettings so the loaded values show in them. _offlineReset is derived only after the
        /// settings are read.
        /// </summary>
        public override void AwakeFromNib()
        {
            txtApplicationPassword.WeakDelegate = this;
            txtEnhancedSecurityPassword.WeakDelegate = this;

            var c = new Dictionary<NSButton, int>
            {
                { rbxNoApplicationPassword, (int)ApplicationPasswordType.NoPassword },
                { rbxApplicationPassword, (int)ApplicationPasswordType.ApplicationPassword },
                { rbxComputerPassword, (int)ApplicationPasswordType.ComputerPassword }
            };

            ModelBinder.BindRadioButtonsToEnum(c, this, "applicationPasswordType");

            var e = new Dictionary<NSButton, int>
            {
                { rbxDefaultSecurity, (int)OfflineSecurity.Normal },
                { rbxEnhancedSecurity, (int)OfflineSecurity.EnchancedSecurity }
            };

            ModelBinder.BindRadioButtonsToEnum(e, this, "offlineSecurity");

            LoadSettings();

            _offlineReset = PromptForOfflineAccess && SelectedOfflineSecurity == OfflineSecurity.EnchancedSecurity;

            SetupView();

            base.AwakeFromNib();
        }

        /// <summary>
        /// Caps the scroll view at 500 points tall and shrinks the pane by the excess. For example,
        /// a scroll view of 800 shrinks the pane by 300, while its document view keeps the full
        /// 800. The gap between the scroll view and the buttons is measured before resizing so the
        /// Revert and Apply buttons keep it.
        /// </summary>
        private void SetupView()
        {
            var baseScrollHeight = svSecurityPreferences.Frame.Height;
            var addSpace = svSecurityPreferences.Frame.Y - butRevert.Frame.Y;

            var removeSpace = svSecurityPreferences.Frame.Size.Height - 500;

            View.SetFrameSize(new CGSize(View.Frame.Width, View.Frame.Size.Height - removeSpace));
            svSecurityPreferences.SetFrameSize(new CGSize(View.Frame.Width, 500));

            var documentView = (NSView)svSecurityPreferences.DocumentView;
            documentView.SetFrameSize(new CGSize(View.Frame.Width, baseScrollHeight));
            // Scrolls the document view to the point at the original content height.
            documentView.ScrollPoint(new CGPoint(0, baseScrollHeight));

            var y = svSecurityPreferences.Frame.Y - addSpace;

            butRevert.SetFrameOrigin(new CGPoint(butRevert.Frame.X, y));
            butApply.SetFrameOrigin(new CGPoint(butApply.Frame.X, y));
        }

        /// <summary>
        /// Does nothing under normal offline security or when no reset is pending. Otherwise it
        /// prompts until the entered password's hash matches the stored offline password hash.
        /// Cancel leaves the reset pending and the offline settings unwritten. Clear ends the reset
        /// without any password check.
        /// </summary>
        public void ClearOfflineSecured()
        {
            if (OptionManager.Options.OfflineSecurity == OfflineSecurity.Normal || !_offlineReset)
                return;
            string offlinePassword;
            do
            {
                var offlinePasswordResult = Kernel.UIService.ShowOfflinePassword(string.Empty, true);

                if (offlinePasswordResult.Canceled)
                {
                    _offlineReset = true;
                    return;
                }

                if (offlinePasswordResult.Cleared)
                {
                    _offlineReset = false;
                    return;
                }

                offlinePassword = offlinePasswordResult.Password;

            } while (Kernel.EncryptionService.CreateHash(offlinePassword) != StringUtils.FromSecureString(OptionManager.Options.OfflinePassword));

            _offlineReset = false;
        }

        /// <summary>
        /// Shows the configuration sheet on the pane's window. Only OK replaces
        /// GoogleAuthenticatorSecret with the controller's raw key; on any other result the
        /// previous secret is kept and false is returned.
        /// </summary>
        public bool SetGoogleAuthenticatorSecret()
        {
            var controller = new GoogleAuthenticatorConfigurationViewController(false);

            if (DialogHelper.RunSheetForController(controller, View.Window) == DialogResult.OK)
            {
                GoogleAuthenticatorSecret = controller.RawKey;
                return true;
            }

            return false;
        }
        #endregion
    }
}
