/*
 * Shows a credential's user name, domain and password in a dialog. The password is drawn as
 * colored runs by character class and can also be spelled out phonetically. The constructor
 * resolves the password once. AwakeFromNib restores the mask option, binds two check boxes built
 * in code to maskPassword and showPasswordHint, and calls UpateView. The setters of those two
 * properties save the option and call UpateView, which fills the phonetic text and picks the
 * preferred view height. The copy actions put a value on the clipboard and, on success, show a
 * notification and record the copy against the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Foundation;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.AddOn;
using CoreGraphics;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ViewPasswordViewController")]
	public class ViewPasswordViewController : BaseViewController
	{
        #region Enums

        /// <summary>
        /// These are the classes used to split the password into runs, and each run gets its own
        /// font and color attributes in GeneratePasswordColorString.
        /// </summary>
        private enum CharacterType
        {
            LowerCaseLetter = 0,
            UpperCaseLetter = 1,
            Digit = 2,
            Other = 3
        }

        #endregion

        #region Properties

        /// <summary>
        /// These are preferred view heights. The larger one leaves room for the phonetic text,
        /// which is shown only when hints are on and the password is unmasked.
        /// </summary>
        private const float WindowHeightWithoutPhoneticPassword = 240f;
        private const float WindowHeightWithPhoneticPassword = 350f;
        
        public CredentialInfo CredentialInfo
		{
			get { return _credentialInfo; }
			set { _credentialInfo = value; }
		}
		private CredentialInfo _credentialInfo;

		[Export("attributedPassword")]
		public NSAttributedString AttributedPassword => _attributedPassword;
		/// <summary>
		/// Assigned only in the constructor, and only when credential info is given. Otherwise it
		/// stays null, as do the user name, domain and password.
		/// </summary>
		private readonly NSAttributedString _attributedPassword;

		public new ViewPasswordView View => (ViewPasswordView)base.View;

		[Export("connection")]
		private ConnectionModel Connection => _connection;
		private readonly ConnectionModel _connection;

		[Export("domain")]
		private string Domain => _domain;
		private readonly string _domain;

		[Export("maskPassword")]
		private bool MaskPassword
		{
			get { return _maskPassword; }
			set
			{
				WillChangeValue("maskPassword");
				_maskPassword = value;
				DidChangeValue("maskPassword");

				// The option is written only when saving the mask state is enabled, but the view
				// is updated either way.
				if (OptionManager.Options.SaveViewPasswordMaskPasswordState)
				{
					OptionManager.OptionExtension.FrmViewPasswordMaskPassword = _maskPassword;
					OptionManager.SaveOptionExtension();
				}

                // UpateView reads phoneticTextView and View, so this setter needs the outlets
                // connected. It is first called from AwakeFromNib, after base.AwakeFromNib.
                UpateView();
			}
		}

        private bool _maskPassword = true;

		[Export("showPasswordHint")]
		private bool ShowPasswordHint
		{
			// The value is read from and written to the option extension rather than a field, and
			// it is saved on every change.
			get { return OptionManager.OptionExtension.FrmViewPasswordShowPasswordHints; }
			set
			{
				WillChangeValue("showPasswordHint");
				OptionManager.OptionExtension.FrmViewPasswordShowPasswordHints = value;
				DidChangeValue("showPasswordHint");
				OptionManager.SaveOptionExtension();

                UpateView();
			}
		}

		[Export("password")]
		private string Password => _password;
		private readonly string _password;

		[Export("passwordTabIdentifier")]
		private string PasswordTabIdentifier => MaskPassword ? "maskPassword" : ShowPasswordHint ? "phoneticPassword" : "advencedPassword";

        [Export("username")]
		private string Username => _userName;
		private readonly string _userName;

        /// <summary>
        /// Need to invalidate PasswordTabIdentifier when a property used in its evaluation changes.
        /// </summary>
        [Export("keyPathsForValuesAffectingPasswordTabIdentifier")]
        new public static NSSet KeyPathsForValuesAffectingPasswordTabIdentifier()
        {
            return new NSSet("maskPassword", "showPasswordHint");
        }

        private readonly OpenSessionComment _openSessionComment;

        /// <summary>
        /// The check boxes are built in code, not from the nib. They are exposed through
        /// AdditionalDialogControls and configured in AwakeFromNib.
        /// </summary>
        private readonly NSButton _maskPasswordCheckBox = new NSButton();

        private readonly NSButton _phoneticRepresentationPasswordCheckBox = new NSButton();


        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new[]
                {
                    _maskPasswordCheckBox,
                    _phoneticRepresentationPasswordCheckBox
                };
            }
        }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSTextView phoneticTextView { get; set; }
        #endregion

        #region Constructors

        public ViewPasswordViewController(IntPtr handle) : base(handle)
		{
            
		}

        [Export("initWithCoder:")]
        public ViewPasswordViewController(NSCoder coder) : base(coder)
        {
            
        }

        public ViewPasswordViewController(Connection connection, CredentialInfo credentialInfo, OpenSessionComment prompt) : base("ViewPasswordViewController", NSBundle.MainBundle)
		{
            _connection = new ConnectionModel(connection);
            CredentialInfo = credentialInfo;

            // A null prompt is replaced, so the copy handlers always pass a non-null comment to
            // the touch calls.
            if (prompt == null) prompt = new OpenSessionComment();
            _openSessionComment = prompt;
            
            if (CredentialInfo != null)
			{
				_userName = CredentialInfo.UserName;
				_domain = CredentialInfo.Domain;
				// When the current data source requires it, the stored password is resolved
				// through ActionManager for this connection; otherwise it is used as stored. The
				// colored string is built once from the result.
				_password = DataSourceManager.GetCurrentDataSource().MustResolveSensitiveProperties ? ActionManager.ResolveSensitiveOrPassword(connection, CredentialInfo.Password) : CredentialInfo.Password;
				_attributedPassword = GeneratePasswordColorString(_password);
			}
		}
        #endregion

        #region Events

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonViewPasswordLarge;
            hvHeaderView.Title = UIResources.FrmViewPassword_WizardTitle;
            
            _maskPasswordCheckBox.SetButtonType(NSButtonType.Switch);
            _maskPasswordCheckBox.Title = UIResources.lblMaskThePassword;

            if (OptionManager.Options.SaveViewPasswordMaskPasswordState)
			{
                // The state is restored before the binding is made, so the check box starts from
                // the stored value. This goes through the setter, which saves the same value back
                // and refreshes the view.
                MaskPassword = OptionManager.OptionExtension.FrmViewPasswordMaskPassword;
			}

            // The binding routes check box toggles through the maskPassword setter, including its
            // saving and view update.
            _maskPasswordCheckBox.Bind(AppkitConstants.BindValue, this, "maskPassword", null);
                
            _phoneticRepresentationPasswordCheckBox.SetButtonType(NSButtonType.Switch);
            _phoneticRepresentationPasswordCheckBox.Title = UIResources.lblShowPasswordHints;
            
            _phoneticRepresentationPasswordCheckBox.Bind(AppkitConstants.BindValue, this, "showPasswordHint", null);

            // This is needed when the mask state was not restored above, since no setter has yet
            // run to fill the phonetic view and set the height.
            UpateView();

            if (IsDialog)
            {
                this.DialogHost.CancelButton.Hidden = true;
            }
        }

        private static NSAttributedString GeneratePasswordColorString(string str)
        {
            // Null becomes empty, so a missing password yields an empty attributed string.
            str = StringUtils.NullToEmpty(str);

            List<(StringBuilder, NSDictionary)> currentStrings = new List<(StringBuilder, NSDictionary)>();
            
            CharacterType currentCharacterType = CharacterType.Other;
            foreach (char c in str)
            {
                var characterType = GetCharacterType(c);
                // The Count check starts a run for the first character even when its class equals
                // the initial Other. Example: "abC12!" gives four runs: "ab" in text color, "C"
                // underlined, "12" in system blue and "!" in system red.
                if (currentCharacterType != characterType || currentStrings.Count < 1)
                {
                    currentCharacterType = characterType;
                    NSDictionary attributes;
                    switch (currentCharacterType)
                    {
                        case CharacterType.LowerCaseLetter:
                            attributes = NSDictionary.FromObjectsAndKeys(
                                new NSObject[] { NSFont.SystemFontOfSize(NSFont.SystemFontSize), NSColor.Text },
                                new NSObject[] { AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName }
                                );
                            break;
                        case CharacterType.UpperCaseLetter:
                            attributes = NSDictionary.FromObjectsAndKeys(
                                new NSObject[] { NSFont.SystemFontOfSize(NSFont.SystemFontSize), NSColor.Text, NSNumber.FromLong(1)}, 
                                new NSObject[] { AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName, AppkitConstants.NSUnderlineStyleAttributeName}
                                );
                            break;
                        case CharacterType.Digit:
                            attributes = NSDictionary.FromObjectsAndKeys(
                                new NSObject[] { NSFont.SystemFontOfSize(NSFont.SystemFontSize), NSColor.SystemBlueColor },
                                new NSObject[] { AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName }
                                );
                            break;
                        default:
                            attributes = NSDictionary.FromObjectsAndKeys(
                                new NSObject[] { NSFont.SystemFontOfSize(NSFont.SystemFontSize), NSColor.SystemRedColor },
                                new NSObject[] { AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName }
                            );
                            break;
                    }
                    
                    currentStrings.Add((new StringBuilder(), attributes));
                }

                // The tuple is a copy, but its StringBuilder is a shared reference, so appending
                // here grows the stored run.
                var tuple = currentStrings.Last();
                tuple.Item1.Append(c);
            }

            var attributedString = new NSMutableAttributedString();

            foreach ((StringBuilder text, NSDictionary attributes) in currentStrings)
            {
                attributedString.Append(new NSAttributedString(text.ToString(), attributes));
            }

            return attributedString;
        }

        private static CharacterType GetCharacterType(char c)
        {
            CharacterType characterType;
            // char.IsUpper is false for lower-case letters and for letters without case, so both
            // get the lower-case style.
            if (char.IsLetter(c))
                if (char.IsUpper(c))
                    characterType = CharacterType.UpperCaseLetter;
                else
                    characterType = CharacterType.LowerCaseLetter;
            else if (char.IsDigit(c))
                characterType = CharacterType.Digit;
            else
                characterType = CharacterType.Other;
            return characterType;
        }

        [Action("copyDomain:")]
		private void OnCopyDomainClick(NSObject sender)
		{
			// The notification and the copy record happen only when CopySecure reports success.
			if (ClipboardManager.CopySecure(Domain))
			{
				UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, ImageResources.RibbonCopyDomainLarge);
				DataEntryConnectionTypeService.TouchCopyDomain(_connection.Connection, _openSessionComment, string.Empty);
            }
		}

		[Action("copyPassword:")]
		private void OnCopyPasswordClick(NSObject sender)
		{
			// This follows the same pattern as the domain copy, recorded with TouchCopyPassword.
			if (ClipboardManager.CopySecure(Password))
			{
				UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
				DataEntryConnectionTypeService.TouchCopyPassword(_connection.Connection, _openSessionComment, string.Empty);
			}
		}

		[Action("copyUsername:")]
		private void OnCopyUsernameClick(NSObject sender)
		{
			if (ClipboardManager.CopySecure(Username))
			{
				UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
				DataEntryConnectionTypeService.TouchCopyUserName(_connection.Connection, _openSessionComment, string.Empty);
			}
		}
        #endregion

        private void UpateView()
        {
            // The text view is editable only while its value is replaced, and every path leaves it
            // read-only at the end.
            phoneticTextView.Editable = true;
            if (ShowPasswordHint)
            {
                if (!MaskPassword)
                {
                    // When no phonetic form can be generated, a fixed message is shown instead.
                    // The view keeps its current width and only its preferred height changes.
                    phoneticTextView.Value = PasswordGeneratorHelper.GetPhoneticRepresentationOfString(StringUtils.NullToEmpty(Password), out string phoneticPassword) ? phoneticPassword : UIResources.lblThePhoneticRepresentationCannotBeGenerated;
                    View.PreferredSize = new CGSize(View.Frame.Width, WindowHeightWithPhoneticPassword);
                }
                else
                {
                    phoneticTextView.Value = string.Empty;
                    View.PreferredSize = new CGSize(View.Frame.Width, WindowHeightWithoutPhoneticPassword);
                }
            }
            else
            {
                // With hints off, the phonetic text is cleared and the short height applies
                // whether or not the password is masked.
                phoneticTextView.Value = string.Empty;
                View.PreferredSize = new CGSize(View.Frame.Width, WindowHeightWithoutPhoneticPassword);
            }
            phoneticTextView.Editable = false;
        }

        void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and nulled only if it is connected, so repeated calls do
            // nothing further.
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (phoneticTextView != null)
            {
                phoneticTextView.Dispose();
                phoneticTextView = null;
            }
        }
    }
}
