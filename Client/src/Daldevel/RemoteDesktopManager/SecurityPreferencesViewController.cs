/*
 * Shows and applies the security preferences: how the app locks (no password, application password
 * or computer password), Yubikey, Google Authenticator, Touch ID and the offline data security
 * mode. ResetChanges copies the stored state from Kernel.LockService and OptionManager.Options
 * into fields that the nib binds to through exported keys, and each bound setter raises
 * HasChanges. TextDidChange records edits to the two password fields. ApplyChanges first runs
 * ValidateChanges, then writes everything back, may ask for the current offline password through
 * ClearOfflineSecured, and ends by calling WillAppear to blank the password fields. AwakeFromNib
 * binds the radio buttons before loading state, so the loaded values reach the buttons through
 * key-value observing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Daldevel.Utils.Mac;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The registered name is the Objective-C class name that the nib uses to create this
    /// controller.
    /// </summary>
    [Register("SecurityPreferencesViewController")]
    public class SecurityPreferencesViewController : BasePreferencesViewController
    {
        #region Enum

        /// <summary>
        /// AwakeFromNib casts these members to int and binds them to the three lock radio buttons,
        /// so each button carries one of these values for the applicationPasswordType key.
        /// </summary>
        public enum ApplicationPasswordType
        {
            NoPassword,
            ApplicationPassword,
            ComputerPassword
        }

        #endregion

        #region Fields

        private string _accountNameOverride;
        private ApplicationPasswordType _applicationPasswordType;
        private bool _encryptWithApplicationPassword;
        private bool _requireGoogleAuthenticator;
        /// <summary>
        /// True when the stored state has offline access prompting with enhanced security.
        /// ClearOfflineSecured then asks for the current offline password, and while this stays
        /// true ApplyChanges leaves the stored offline settings unchanged.
        /// </summary>
        private bool _backupWarning = false;
        private bool _promptForOfflineAccess;
        private OfflineSecurity _offlineSecurity;
        /// <summary>
        /// Iteration count loaded by ResetChanges; ApplyChanges and AdvancedOptionsClick compare
        /// _iterations with it to see whether the count was changed.
        /// </summary>
        private int _initialIterations;
        private bool _requiresTouchIDAuthentication;
        private bool _requireYubikeyAuthentication;
        /// <summary>
        /// Null until SupportsTouchID is first read, then caches the result of the capability
        /// check.
        /// </summary>
        private bool? _supportsTouchID;
        /// <summary>
        /// ResetChanges sets this to true when an application password already exists, and
        /// ValidateChanges then accepts an empty password field so the stored password is kept.
        /// </summary>
        private bool _initialApplicationPasswordNone;
        /// <summary>
        /// ApplyChanges validates and saves the key only when it differs from _initialYubikey.
        /// </summary>
        private string _yubikey;
        /// <summary>
        /// Google Authenticator raw key; null or empty makes ApplyChanges open the configuration
        /// sheet when Google Authenticator is required.
        /// </summary>
        private string _secret;
        private string _initialYubikey;
        private int _iterations;
        /// <summary>
        /// Set by TextDidChange while the field is edited and cleared after a successful apply.
        /// </summary>
        private bool _applicationPasswordChanged;
        private bool _offlinePasswordChanged;

        #endregion

        #region Outlets

        /// <summary>
        /// The outlets below are connected from the nib, and ReleaseDesignerOutlets disposes them.
        /// </summary>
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

        #region Constructor

        public SecurityPreferencesViewController(NSCoder coder) : base(coder) { }

        public SecurityPreferencesViewController() : base("SecurityPreferencesViewController") { }

        #endregion

        #region Properties

        /// <summary>
        /// The AccountNameOverride setter clears this value, so a new account name needs a new key.
        /// </summary>
        public string GoogleAuthenticatorSecret
		{
			get { return _secret; }
			set { _secret = value; }
		}

        /// <summary>
        /// Uses a system symbol from Big Sur on and the bundled image on earlier systems.
        /// </summary>
        public override NSImage Icon => SystemHelper.GetOSXVersion() < SystemHelper.MacOSBigSur ? ImageResources.PreferencesSecurityLarge : BigSurHelper.GetSystemSymbol("lock.rotation");

        /// <summary>
        /// Read-only binding key; KVO learns that it depends on applicationPasswordType through
        /// KeyPathsForValuesAffectingIsApplicationPasswordSelected.
        /// </summary>
        [Export("isApplicationPasswordSelected")]
        public bool IsApplicationPasswordSelected
        {
            get
            {
                return _applicationPasswordType == ApplicationPasswordType.ApplicationPassword;
            }
        }

        [Export("isEnchancedSecuritySelected")]
        public bool IsEnchancedSecuritySelected
        {
            get
            {
                return _offlineSecurity == OfflineSecurity.EnhancedSecurity;
            }
        }

        [Export("promptForOfflineAccess")]
        public bool PromptForOfflineAccess
        {
            get
            {
                return _promptForOfflineAccess;
            }
            set
            {
                // Only a real change sends notifications and sets HasChanges, so a binding that
                // writes back the same value leaves the page unmodified.
                if (value != _promptForOfflineAccess)
                {
                    WillChangeValue("promptForOfflineAccess");
                    _promptForOfflineAccess = value;
                    DidChangeValue("promptForOfflineAccess");
                    HasChanges = true;
                }
            }
        }

        [Export("applicationPasswordType")]
        public ApplicationPasswordType SelectedApplicationPasswordType
        {
            get
            {
                return _applicationPasswordType;
            }
            set
            {
                if (value != _applicationPasswordType)
                {
                    // Notifies the dependent key that controls bind to so they enable or disable
                    // when the lock type changes.
                    WillChangeValue("isApplicationPasswordSelected");
                    _applicationPasswordType = value;
                    DidChangeValue("isApplicationPasswordSelected");
                    HasChanges = true;
                }
            }
        }

        [Export("offlineSecurity")]
        public OfflineSecurity SelectedOfflineSecurity
        {
            get
            {
                return _offlineSecurity;
            }
            set
            {
                if (value != _offlineSecurity)
                {
                    // Notifies the dependent key so controls that depend on enhanced security
                    // update.
                    WillChangeValue("isEnchancedSecuritySelected");
                    _offlineSecurity = value;
                    DidChangeValue("isEnchancedSecuritySelected");
                    HasChanges = true;
                }
            }
        }

        public int Iterations
		{
			get { return _iterations; }
			set { _iterations = value; }
		}


        /// <summary>
        /// Casts the base view, which the nib must supply as a SecurityPreferencesView.
        /// </summary>
        public SecurityPreferencesView View
        {
            get { return (SecurityPreferencesView)base.View; }
        }

        protected bool ApplicationPasswordChanged
        {
            get { return _applicationPasswordChanged; }
            set { _applicationPasswordChanged  = value; }
        }

         protected bool OfflinePasswordChanged
        {
            get { return _offlinePasswordChanged; }
            set { _offlinePasswordChanged  = value; }
        }


		#region Export

        /// <summary>
        /// Every set clears the Google Authenticator secret and marks a change, even when the name
        /// is the same. ResetChanges writes the backing field directly so that loading the page
        /// keeps the secret.
        /// </summary>
        [Export("accountNameOverride")]
		private string AccountNameOverride
		{
			get { return _accountNameOverride; }
			set
			{
				WillChangeValue("accountNameOverride");
				_accountNameOverride = value;
				GoogleAuthenticatorSecret = null;
				DidChangeValue("accountNameOverride");
				HasChanges = true;
			}
		}

        [Export("encryptWithApplicationPassword")]
        private bool EncryptWithApplicationPassword
        {
            get { return _encryptWithApplicationPassword; }
            set
            {
                WillChangeValue("encryptWithApplicationPassword");
                _encryptWithApplicationPassword = value;
                DidChangeValue("encryptWithApplicationPassword");
                HasChanges = true;
            }
        }

        private string InitialYubikey
        {
            get { return _initialYubikey; }
            set { _initialYubikey = value; }
        }

        [Export("requireGoogleAuthenticator")]
        private bool RequireGoogleAuthenticator
        {
            get { return _requireGoogleAuthenticator; }
            set
            {
                WillChangeValue("requireGoogleAuthenticator");
                _requireGoogleAuthenticator = value;
                DidChangeValue("requireGoogleAuthenticator");
                HasChanges = true;
            }
        }

        [Export("requiresTouchIDAuthentication")]
        private bool RequiresTouchIDAuthentication
        {
            get { return _requiresTouchIDAuthentication; }
            set
            {
                WillChangeValue("requiresTouchIDAuthentication");
                _requiresTouchIDAuthentication = value;
                DidChangeValue("requiresTouchIDAuthentication");
                HasChanges = true;
            }
        }

        [Export("requireYubikeyAuthentication")]
        private bool RequireYubikeyAuthentication
        {
            get { return _requireYubikeyAuthentication; }
            set
            {
                WillChangeValue("requireYubikeyAuthentication");
                _requireYubikeyAuthentication = value;
                DidChangeValue("requireYubikeyAuthentication");
                HasChanges = true;
            }
        }

        /// <summary>
        /// Computed once: false before Sierra, otherwise the success of
        /// LocalAuthenticationHelper.CanEvaluatePolicy(true).
        /// </summary>
        [Export("supportsTouchID")]
        private bool SupportsTouchID
        {
            get
            {
                if (_supportsTouchID == null)
                {
                    if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSSierra)
                    {
                        var result = LocalAuthenticationHelper.CanEvaluatePolicy(true);

                        _supportsTouchID = result.HasSucceeded;
                    }
                    else
                    {
                        _supportsTouchID = false;
                    }
                }

                return (bool)_supportsTouchID;
            }
        }

        [Export("yubikey")]
        private string Yubikey
        {
            get { return _yubikey; }
            set
            {
                WillChangeValue("yubikey");
                _yubikey = value;
                DidChangeValue("yubikey");
                HasChanges = true;
            }
        }

		#endregion

		#endregion

		#region Export Methods

        /// <summary>
        /// Following the Cocoa keyPathsForValuesAffecting naming rule, KVO reports a change to
        /// isApplicationPasswordSelected whenever applicationPasswordType changes.
        /// </summary>
        [Export("keyPathsForValuesAffectingIsApplicationPasswordSelected")]
        public static NSSet KeyPathsForValuesAffectingIsApplicationPasswordSelected()
        {
            return new NSSet("applicationPasswordType");
        }

        /// <summary>
        /// Same rule: isEnchancedSecuritySelected follows offlineSecurity.
        /// </summary>
        [Export("keyPathsForValuesAffectingIsEnchancedSecuritySelected")]
        public static NSSet KeyPathsForValuesAffectingIsEnchancedSecuritySelected()
        {
            return new NSSet("offlineSecurity");
        }


        #endregion

        #region Action Methods

        /// <summary>
        /// Opens the dialog with the current count and keeps the new count only on OK. HasChanges
        /// is raised only when the result differs from the loaded count, and nothing is written
        /// until ApplyChanges.
        /// </summary>
        [Action("butAdvancedOptionsClick:")]
        private void AdvancedOptionsClick(NSObject sender)
        {
            using (var viewController = new AdvancedApplicationPasswordViewController(_iterations))
            {
                if (viewController.ShowDialog(null) == System.Windows.Forms.DialogResult.OK)
                {
                    _iterations = viewController.Iterations;

                    if (_iterations != _initialIterations)
                    {
                        HasChanges = true;
                    }
                }
            }
        }

        /// <summary>
        /// Puts the pending account name into the options for the time the configuration sheet is
        /// shown, then restores the stored name, so the name is saved for good only by
        /// ApplyChanges. HasChanges is set even if the sheet was canceled.
        /// </summary>
        [Action("butConfigureClick:")]
        private void ConfigureClick(NSObject sender)
		{
		    var initialAccountName = OptionManager.Options.GoogleAuthenticatorAccountNameOverride;
		    OptionManager.Options.GoogleAuthenticatorAccountNameOverride = AccountNameOverride;

            SetGoogleAuthenticatorSecret();

		    OptionManager.Options.GoogleAuthenticatorAccountNameOverride = initialAccountName;
		    HasChanges = true;
		}

        #endregion

        #region Methods

        #region Override

        /// <summary>
        /// Steps run in order: validation, Touch ID, Yubikey, Google Authenticator, account name,
        /// application password, then offline security. When an invalid Yubikey returns false, the
        /// Touch ID setting written just before has already been stored.
        /// </summary>
        public override bool ApplyChanges()
        {
            if (!ValidateChanges())
                return false;

            Kernel.LockService.ProtectWithFingerprint = RequiresTouchIDAuthentication;

            if (_requireYubikeyAuthentication)
            {
                // An unchanged key is neither validated nor saved again.
                if (_yubikey != _initialYubikey)
                {
                    if (YubikeyManager.ValidateKey(_yubikey) == false)
                    {
                        DialogHelper.ShowValidationMessage(View.Window, MsgResources.YubikeyIsInvalid);
                        return false;
                    }

                    Kernel.LockService.Yubikey = _yubikey;
                }
            }
            else
            {
                Kernel.LockService.Yubikey = string.Empty;
            }

            if (_requireGoogleAuthenticator)
            {
                //We create a Google Authenticator key only once when enabled, 
                //the user can reconfigure it afterwards but we keep the current key if already set.
                if (string.IsNullOrEmpty(GoogleAuthenticatorSecret))
                {
                    // If the sheet is canceled, the key is stored empty even though Google
                    // Authenticator stays required.
                    if (SetGoogleAuthenticatorSecret())
                    {
                        Kernel.LockService.GoogleAuthenticatorKey = GoogleAuthenticatorSecret;
                    }
                    else
                    {
                        Kernel.LockService.GoogleAuthenticatorKey = string.Empty;
                    }
                }
                else
                {
                    Kernel.LockService.GoogleAuthenticatorKey = GoogleAuthenticatorSecret;
                }
            }
            else
            {
                Kernel.LockService.GoogleAuthenticatorKey = string.Empty;
            }

            // Saved whatever the Google Authenticator state is.
            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = AccountNameOverride;

            if (SelectedApplicationPasswordType == ApplicationPasswordType.ApplicationPassword)
            {
                // A new password replaces the stored logon with the pending iteration count and
                // encrypt flag.
                if (ApplicationPasswordChanged)
                {
                    Kernel.LockService.ClearApplicationLogon();
                    OptionManager.Options.ApplicationPasswordEncrypt = EncryptWithApplicationPassword;
                    Kernel.LockService.SaveApplicationLogon(txtApplicationPassword.StringValue, _iterations);
                }
                else if (_iterations != _initialIterations)
                {
                    UnsafeAdvancedEncryptionManager.GenerateEncryptionInfo(
                        OptionManager.Options.ApplicationPassword.FromSecureString(), _iterations);
                }
            }
            else if (SelectedApplicationPasswordType == ApplicationPasswordType.ComputerPassword)
            {
                Kernel.LockService.ClearApplicationLogon();
                // The computer password is stored with a fixed count of 1000, not the pending
                // _iterations.
                Kernel.LockService.SaveApplicationLogon(Kernel.LockService.IntegratedValue, 1000);
            }
            else
            {
                Kernel.LockService.ClearApplicationLogon();
            }


            //This is to handle the case where the manager doesn't save anything if the password is not changed
            if (OptionManager.Options.OfflineSecurity == SelectedOfflineSecurity && String.IsNullOrEmpty(txtEnhancedSecurityPassword.StringValue))
            {
                // Nothing else changed, so only the prompt flag is saved.
                OptionManager.Options.PromptForOfflineAccess = _promptForOfflineAccess;
                HasChanges = false;
            }
            else
            {
                // If the user cancels the offline password prompt, _backupWarning stays true and
                // the block below is skipped, so the old offline mode and prompt flag remain and
                // HasChanges stays set.
                ClearOfflineSecured();

                if (!_backupWarning)
                {
                    OptionManager.Options.OfflineSecurity = SelectedOfflineSecurity;
                    OptionManager.Options.PromptForOfflineAccess = _promptForOfflineAccess;

                    OfflineManager.ChangeOfflineSecurity(SelectedOfflineSecurity, txtEnhancedSecurityPassword.StringValue, _promptForOfflineAccess);

                    // Recomputed from the newly saved state so the next apply asks for the new
                    // offline password when needed.
                    _backupWarning = _promptForOfflineAccess && _offlineSecurity == OfflineSecurity.EnhancedSecurity;

                    HasChanges = false;
                }
            }
                       
            // Blanks all four password fields so typed passwords do not stay on screen after
            // applying.
            WillAppear();

            ApplicationPasswordChanged = false;
            OfflinePasswordChanged = false;
            // Keeps ValidateChanges accepting an empty field on the next apply when an application
            // password has just been set.
            _initialApplicationPasswordNone = SelectedApplicationPasswordType == ApplicationPasswordType.ApplicationPassword;

            return true;
        }

		/// <summary>
		/// The password fields get this controller as delegate so their edits reach TextDidChange.
		/// Binding comes before ResetChanges so the loaded values reach the buttons. _backupWarning
		/// is computed afterwards because it needs the loaded prompt flag and offline mode.
		/// </summary>
		public override void AwakeFromNib()
        {
            txtApplicationPassword.WeakDelegate = this;
            txtEnhancedSecurityPassword.WeakDelegate = this;

            ModelBinder.BindRadioButtonsToEnum(new Dictionary<NSButton, int>
            {
                { rbxNoApplicationPassword, (int)ApplicationPasswordType.NoPassword },
                { rbxApplicationPassword, (int)ApplicationPasswordType.ApplicationPassword },
                { rbxComputerPassword, (int)ApplicationPasswordType.ComputerPassword }
            }, this, "applicationPasswordType");

            ModelBinder.BindRadioButtonsToEnum(new Dictionary<NSButton, int>
            {
                { rbxDefaultSecurity, (int)OfflineSecurity.DefaultSecurity },
                { rbxEnhancedSecurity, (int)OfflineSecurity.EnhancedSecurity }
            }, this, "offlineSecurity");

            ResetChanges();

            _backupWarning = _promptForOfflineAccess && _offlineSecurity == OfflineSecurity.EnhancedSecurity;

            AdjustLayout();

            base.AwakeFromNib();
        }

		/// <summary>
		/// Returns at once when the stored mode is default security or no prompt is due. Otherwise
		/// it shows the offline password dialog in a loop: cancel returns with _backupWarning true,
		/// Cleared returns with it false, and a password whose hash equals the stored
		/// OfflinePassword ends the loop. A wrong password shows the dialog again.
		/// </summary>
		public void ClearOfflineSecured()
        {
            if (OptionManager.Options.OfflineSecurity == OfflineSecurity.DefaultSecurity || !_backupWarning)
                return;

            do
            {
                var result = Kernel.UIService.ShowOfflinePassword(String.Empty, true);

                if (result.Canceled)
                {
                    _backupWarning = true;
                    return;
                }
                else if (result.Cleared)
                {
                    _backupWarning = false;
                    return;
                }

                if (Kernel.UnsafeEncryptionService.CreateHash(result.Password) ==
                    OptionManager.Options.OfflinePassword.FromSecureString())
                {
                    break;
                }

            } while (true);

            _backupWarning = false;
        }

        /// <summary>
        /// Reloads the stored settings over the pending ones and always reports success.
        /// </summary>
        public override bool RevertChanges()
        {
            ResetChanges();
            return true;
        }

        /// <summary>
        /// Runs the configuration sheet on this window. On OK it stores the sheet's RawKey and
        /// returns true; otherwise the current secret is left as it was.
        /// </summary>
        public bool SetGoogleAuthenticatorSecret()
        {
			var controller = new GoogleAuthenticatorConfigurationViewController(false);

			if (DialogHelper.RunSheetForController(controller, View.Window) == System.Windows.Forms.DialogResult.OK)
			{
				GoogleAuthenticatorSecret = controller.RawKey;
				return true;
			}

			return false;
        }

        /// <summary>
        /// Password fields are blanked every time the page appears, so stored passwords are never
        /// shown.
        /// </summary>
        public override void WillAppear()
        {
            txtApplicationPassword.StringValue = string.Empty;
            txtConfirmApplicationPassword.StringValue = string.Empty;
            txtEnhancedSecurityPassword.StringValue = string.Empty;
            txtConfirmEnhancedSecurityPassword.StringValue = string.Empty;

            base.WillAppear();
        }

        #endregion

        #region Protected

        protected override void Initialize()
        {
            // The title is set before the base initialization runs.
            Title = UIResources.gbSecurity;

            base.Initialize();
        }

        /// <summary>
        /// Reads the iteration count from Base64 encryption info: one version byte is skipped and
        /// the next four bytes are read as an Int32 in BitConverter's machine byte order. For
        /// example, the bytes 01 10 27 00 00 give 10000 on a little-endian Mac. Null or empty info
        /// gives 1000, and text that is not Base64 makes Convert.FromBase64String throw.
        /// </summary>
        private static int GetIterationsFromInfo(string info)
        {
            if (string.IsNullOrEmpty(info))
                return 1000;

            using (var stream = new MemoryStream(Convert.FromBase64String(info)))
            {
				stream.ReadByte(); // Version

                var bytes = new byte[4];
                // With fewer than four bytes left, the unread array slots stay zero.
                stream.Read(bytes, 0, bytes.Length);

                return BitConverter.ToInt32(bytes, 0);
            }
        }

        /// <summary>
        /// Shrinks the view so the scroll view becomes 500 points tall and keeps the full document
        /// height inside it. For example, with an 800-point scroll view, svHeight is 300: the view
        /// loses 300 points, the scroll view becomes 500 tall and the document view stays 800 tall.
        /// </summary>
        private void AdjustLayout()
        {
            var docHeight = svSecurityPreferences.Frame.Height;
            // Vertical gap between the scroll view origin and the Revert button, restored after
            // resizing.
            var applyOffest = svSecurityPreferences.Frame.Y - butRevert.Frame.Y;
            // Height above 500 that the view loses.
            var svHeight = svSecurityPreferences.Frame.Size.Height-500;

			/*   VIEW
			 * ----------------------------------
			 * | scrollbar Apply, Revert buttons
			 * |
			 * |        SCROLLVIEW
			 * |        -------------------
			 * |        |          |  C   |
			 * |        |          | L    |
			 * |        |          | I    |
			 * |        |          | P    |
			 * |        | DOCUMENT | P    |
			 * |        |          | E    |
			 * |        |          | R    |
			 * |        |          |      |
			 * |        |          |      |
			 * |        --------------    |
			 * |      -------------------  
			 * |      |               ||
			 * |      -------------------
			 * ----------------------------------
			 */

			// Clips the View to the rounded part.
			View.SetFrameSize(new CGSize(View.Frame.Width, View.Frame.Size.Height - svHeight));
			//Fit the scroll view into the parent View
			svSecurityPreferences.SetFrameSize(new CGSize(View.Frame.Width, 500));  

			// The document view keeps the scroll view's original height, so the part that no
			// longer fits is reached by scrolling.
			NSView documentView = (NSView) svSecurityPreferences.DocumentView;
			documentView.SetFrameSize(new CGSize(View.Frame.Width, docHeight));
			documentView.ScrollPoint(new CGPoint(0, docHeight)); // Move the scrollview just after the Apply, Revert buttons.

			//Define the Apply / Revert buttons just under the scrollview.
			var butApplyNewY = svSecurityPreferences.Frame.Y - applyOffest;

			butRevert.SetFrameOrigin(new CGPoint(butRevert.Frame.X, butApplyNewY));
			butApply.SetFrameOrigin(new CGPoint(butApply.Frame.X, butApplyNewY));
		}

        /// <summary>
        /// Delegate callback for the two password fields that AwakeFromNib wires. The field editor
        /// in the notification is compared with each field's current editor to find which one was
        /// edited. The confirmation fields have no delegate, so typing there alone marks nothing.
        /// </summary>
        [Export("controlTextDidChange:")]
        private void TextDidChange(NSNotification notification)
        {
            var pwChanged = notification.UserInfo["NSFieldEditor"] == txtApplicationPassword.CurrentEditor;
            var offlineChanged = notification.UserInfo["NSFieldEditor"] == txtEnhancedSecurityPassword.CurrentEditor;

            if (pwChanged)
            {
                ApplicationPasswordChanged = true;
                HasChanges = true;
            }

            if (offlineChanged)
            {
                OfflinePasswordChanged = true;
                HasChanges = true;
            }
        }

        /// <summary>
        /// Shows an error and returns false at the first failed rule. With an application password
        /// selected, an empty field is accepted only when the password was not edited,
        /// _initialApplicationPasswordNone is true and the encrypt flag is unchanged; a non-empty
        /// field must match its confirmation. With enhanced security, an empty field is accepted
        /// only when it was not edited and enhanced security is already stored; a non-empty field
        /// must match its confirmation. Default security checks nothing.
        /// </summary>
        private bool ValidateChanges()
        {
            if (SelectedApplicationPasswordType == ApplicationPasswordType.ApplicationPassword)
            {
                if (String.IsNullOrEmpty(txtApplicationPassword.StringValue))
                {
                    if (ApplicationPasswordChanged || _initialApplicationPasswordNone == false || EncryptWithApplicationPassword != OptionManager.Options.ApplicationPasswordEncrypt)
                    {
                        var result = UIManager.ShowErrorMessage(MsgResources.TheApplicationMasterPasswordIsRequired, null, View.Window);
                        return false;
                    }
                }
            }

            if (SelectedApplicationPasswordType == ApplicationPasswordType.ApplicationPassword)
            {
                if (!String.IsNullOrEmpty(txtApplicationPassword.StringValue))
                {
                    if (txtConfirmApplicationPassword.StringValue != txtApplicationPassword.StringValue)
                    {
                        var result = UIManager.ShowErrorMessage(MsgResources.TheApplicationMasterPasswordDoesNotMatch, null, View.Window);
                        return false;
                    }
                }
            }

                    
            if (SelectedOfflineSecurity == OfflineSecurity.EnhancedSecurity)
            {
                if (String.IsNullOrEmpty(txtEnhancedSecurityPassword.StringValue))
                {
                    if (OfflinePasswordChanged || OptionManager.Options.OfflineSecurity != OfflineSecurity.EnhancedSecurity)
                    {
                        var result = UIManager.ShowErrorMessage(MsgResources.TheOfflinePasswordIsRequired, null, View.Window);
                        return false;
                    }
                }

                if (!String.IsNullOrEmpty(txtEnhancedSecurityPassword.StringValue))
                {
                    if (txtConfirmEnhancedSecurityPassword.StringValue != txtEnhancedSecurityPassword.StringValue)
                    {
                        var result = UIManager.ShowErrorMessage(MsgResources.TheOfflinePasswordDoesNotMatch, null, View.Window);
                        return false;
                    }
                }
            }

            return true;
        }

        private void ResetChanges()
        {
            // An application-password lock that can also use the computer password loads as
            // ComputerPassword; with no application-password lock, the page shows NoPassword.
            if (Kernel.LockService.CanLockWithApplicationPassword)
            {
                if (Kernel.LockService.CanLockWithWindowsPassword)
                {
                    SelectedApplicationPasswordType = ApplicationPasswordType.ComputerPassword;
                }
                else
                {
                    _initialApplicationPasswordNone = true;
                    SelectedApplicationPasswordType = ApplicationPasswordType.ApplicationPassword;
                    EncryptWithApplicationPassword = OptionManager.Options.ApplicationPasswordEncrypt;
                }
            }
            else
            {
                SelectedApplicationPasswordType = ApplicationPasswordType.NoPassword;
            }

			// Loading the Yubikey into both fields makes ApplyChanges treat it as unchanged until
			// it is edited.
			InitialYubikey = Kernel.LockService.Yubikey;
			Yubikey = InitialYubikey;
			GoogleAuthenticatorSecret = Kernel.LockService.GoogleAuthenticatorKey;
			RequireYubikeyAuthentication = Kernel.LockService.CanLockWithYubikey;
			RequireGoogleAuthenticator = Kernel.LockService.CanLockWithGoogleAuthenticator;

            SelectedOfflineSecurity = OptionManager.Options.OfflineSecurity;
			// Written to the field directly, so no change notification is sent for
			// promptForOfflineAccess here.
			_promptForOfflineAccess = OptionManager.Options.PromptForOfflineAccess;

            // Sent around a direct field write so the stored Google Authenticator secret is not
            // cleared as the setter would do.
            WillChangeValue("accountNameOverride");
            _accountNameOverride = OptionManager.Options.GoogleAuthenticatorAccountNameOverride;
            DidChangeValue("accountNameOverride");
			RequiresTouchIDAuthentication = Kernel.LockService.ProtectWithFingerprint;

            // Both counts start from the stored encryption info, so a change made in the advanced
            // dialog shows as a difference.
            _iterations = GetIterationsFromInfo(OptionManager.Options.EncryptionInfo);
            _initialIterations = _iterations;

            // The bound setters above each raised HasChanges, so the flag is cleared once loading
            // is done.
            HasChanges = false;
        }

        #endregion

        #region Designer

        /// <summary>
        /// Disposes each connected outlet and sets it to null, skipping outlets that are already
        /// null.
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

        #endregion

        #endregion
    }

}
