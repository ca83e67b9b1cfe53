/*
 * Shows a connection's user name, domain and password in a dialog, with checkboxes for masking the
 * password and for showing a phonetic hint. The constructor resolves the password when the current
 * data source requires it and builds a styled copy once, with one style per kind of character.
 * Both checkboxes are bound to the MaskPassword and ShowPasswordHint properties. Each setter
 * raises key-value change notices, may save options and calls FormatPassword, which fills the
 * phonetic view and picks the dialog height. PasswordTabIdentifier is derived from both flags for
 * the nib's bindings, and the copy actions put single values on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Scaffolds;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ViewPasswordViewController")]
    public class ViewPasswordViewController : BaseViewController
    {
        /// <summary>
        /// Preferred dialog heights; the taller one is used only when the phonetic hint is shown.
        /// </summary>
        private const float   HEIGHT_WITHOUT_HINTS = 240;
        private const float HEIGHT_WITH_HINT = 350;

        private readonly NSAttributedString _attributedPassword;
        private readonly ConnectionModel _connection;
        private readonly string _domain;
        private readonly string _password;
        /// <summary>
        /// Never null, because the constructor falls back to a new instance. It is passed to each
        /// copy action's Touch call.
        /// </summary>
        private readonly OpenSessionComment _prompt;
        private readonly string _userName;

        /// <summary>
        /// Created here rather than in the nib and exposed through AdditionalDialogControls.
        /// </summary>
        private readonly NSButton _btnMask = new NSButton();
        private readonly NSButton _btnHints = new NSButton();

        public ViewPasswordViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ViewPasswordViewController(NSCoder coder)
            : base(coder)
        {
        }

        public ViewPasswordViewController(Connection connection, string userName, string domain, string password, OpenSessionComment prompt) 
            : base("ViewPasswordViewController", Foundation.NSBundle.MainBundle)
        {
            _connection = new ConnectionModel(connection);
            _prompt = prompt ?? new OpenSessionComment();
            _userName = userName;
            _domain = domain;

            // When the data source demands it, the given password is passed through
            // ResolveSensitiveOrPassword together with the connection; otherwise it is used as
            // given.
            this._password = DataSourceManager.GetCurrentDataSource().MustResolveSensitiveProperties ? ActionManager.ResolveSensitiveOrPassword(connection, password) : password;

            // Built once here, so the styled password does not change while the dialog is open.
            _attributedPassword = GetAttributedPassword(this._password);
        }

        [Outlet] private HeaderView hvHeaderView { get; set; }
        /// <summary>
        /// Shows the phonetic form of the password; only FormatPassword fills it.
        /// </summary>
        [Outlet] private NSTextView phoneticTextView { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (this.hvHeaderView != null)
            {
                this.hvHeaderView.Dispose();
                this.hvHeaderView = null;
            }

            if (this.phoneticTextView != null)
            {
                this.phoneticTextView.Dispose();
                this.phoneticTextView = null;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeaderView.Image = ImageResources.RibbonViewPasswordLarge;
            this.hvHeaderView.Title = UIResources.FrmViewPassword_WizardTitle;

            this._btnMask.SetButtonType(NSButtonType.Switch);
            this._btnMask.Title = UIResources.lblMaskThePassword;
            // Restores the saved mask state only when saving is enabled; otherwise the field
            // default of true applies. Going through the setter also saves the state back and
            // formats the password.
            if (OptionManager.Options.SaveViewPasswordMaskPasswordState)
            {
                this.MaskPassword = OptionManager.OptionExtension.FrmViewPasswordMaskPassword;
            }
            // Binding after the restore makes the checkbox show the restored value; the user's
            // clicks come back through the setter.
            this._btnMask.Bind("value", this, nameof(this.MaskPassword),null);

            this._btnHints.SetButtonType(NSButtonType.Switch);
            this._btnHints.Title = UIResources.lblShowPasswordHints;
            this._btnHints.Bind("value", this, nameof(this.ShowPasswordHint), null);

            // Formats once more so the hint and height match the hint flag even when the mask
            // state was not restored.
            this.FormatPassword();

            if (this.IsDialog)
            {
                this.DialogHost.CancelButton.Hidden = true;
            }
        }


        /// <summary>
        /// Splits the password into runs of consecutive characters of the same kind and styles each
        /// run: lowercase in the plain text colour, uppercase underlined, digits red and everything
        /// else blue. For example, "abC12!" gives the runs "ab", "C", "12" and "!". An empty
        /// password gives an empty string.
        /// </summary>
        private static NSAttributedString GetAttributedPassword(string password)
        {
            var builder = new List<(StringBuilder, NSDictionary)>();

            CharacterType lastCharacterType = CharacterType.Other;
            foreach (char t in password)
            {
                var type = GetCharacterType(t);
                
                // The count check is needed because lastCharacterType starts as Other, so a
                // password beginning with a symbol would otherwise have no run to append to.
                if (lastCharacterType != type || builder.Count < 1)
                {
                    lastCharacterType = type;
                    NSDictionary dictionnary;
                    switch (lastCharacterType)
                    {
                        case CharacterType.LowerCaseLetter:
                            dictionnary = NSDictionary.FromObjectsAndKeys(new NSObject[] { NSFont.SystemFontOfSize(NSFont.SystemFontSize), NSColor.Text}, 
                                new NSObject[] { AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName });
                            break;
                        case CharacterType.UpperCaseLetter:
                            dictionnary = NSDictionary.FromObjectsAndKeys(new NSObject[] { NSFont.SystemFontOfSize(NSFont.SystemFontSize), NSColor.Text, NSNumber.FromInt64(1) }, 
                                new NSObject[] { AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName, AppkitConstants.NSUnderlineStyleAttributeName });
                            break;
                        case CharacterType.Digit:
                            dictionnary = NSDictionary.FromObjectsAndKeys(new NSObject[] { NSFont.SystemFontOfSize(NSFont.SystemFontSize), NSColor.SystemRedColor }, 
                                new NSObject[] { AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName });
                            break;
                        default:
                            dictionnary = NSDictionary.FromObjectsAndKeys(new NSObject[] { NSFont.SystemFontOfSize(NSFont.SystemFontSize), NSColor.SystemBlueColor }, 
                                new NSObject[] { AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName });
                            break;
                    }

                    builder.Add((new StringBuilder(), dictionnary));
                }

                // Each character joins the newest run, which was just opened if its kind changed.
                builder.Last().Item1.Append(t);
            }

            var attributedString = new NSMutableAttributedString();
            foreach ((var val, var dic) in builder)
            {
                attributedString.Append(new NSAttributedString(val.ToString(), dic));
            }

            return attributedString;
        }

        /// <summary>
        /// Letters are checked first, so any letter that is not upper case, including letters
        /// without case, counts as lowercase.
        /// </summary>
        private static CharacterType GetCharacterType(char c)
        {
            if (char.IsLetter(c))
            {
                return char.IsUpper(c) ? CharacterType.UpperCaseLetter : CharacterType.LowerCaseLetter;
            }
            if (char.IsDigit(c))
            {
                return  CharacterType.Digit;
            }

            return CharacterType.Other;
        }

        /// <summary>
        /// Called on load and from both flag setters. The phonetic text appears only when hints are
        /// on and the password is not masked. In every other case the view is emptied and the
        /// shorter height is used. The width stays the view's current frame width.
        /// </summary>
        private void FormatPassword()
        {
            // The view is editable only while its value is replaced and is read-only again at the
            // end.
            this.phoneticTextView.Editable = true;
            if (this.ShowPasswordHint)
            {
                if (!this.MaskPassword)
                {
                    // If no phonetic form can be produced, a message saying so is shown instead.
                    this.phoneticTextView.Value=PasswordGeneratorHelper.GetPhoneticRepresentationOfString(this.Password, out string textResult)
                                ? textResult
                                : UIResources.lblThePhoneticRepresentationCannotBeGenerated;
                    this.View.PreferredSize = new CoreGraphics.CGSize(this.View.Frame.Width, HEIGHT_WITH_HINT);
                }
                else
                {
                    this.phoneticTextView.Value = string.Empty;
                    this.View.PreferredSize = new CoreGraphics.CGSize(this.View.Frame.Width, HEIGHT_WITHOUT_HINTS);
                }
            }
            else
            {
                this.phoneticTextView.Value = string.Empty;
                this.View.PreferredSize = new CoreGraphics.CGSize(this.View.Frame.Width, HEIGHT_WITHOUT_HINTS);
            }
            
            this.phoneticTextView.Editable = false;
        }

        /// <summary>
        /// Kinds used to group password characters into styled runs.
        /// </summary>
        private enum CharacterType
        {
            LowerCaseLetter,
            UpperCaseLetter,
            Digit,
            Other
        }

        new public ViewPasswordView View => (ViewPasswordView)base.View;

        /// <summary>
        /// Adds the mask and hint checkboxes to the dialog's own controls.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { this._btnMask, this._btnHints };

        [Export("attributedPassword")]
        public NSAttributedString AttributedPassword => this._attributedPassword;

        [Export("connection")]
        private ConnectionModel Connection => this._connection;

        [Export("domain")]
        private string Domain => this._domain;

        [Export("MaskPassword")]
        private bool MaskPassword
        {
           get => _maskPassword;
            set
            {
                this.WillChangeValue(nameof(this.MaskPassword));
                this._maskPassword = value;
                this.DidChangeValue(nameof(this.MaskPassword));

                if (OptionManager.Options.SaveViewPasswordMaskPasswordState)
                {
                    OptionManager.OptionExtension.FrmViewPasswordMaskPassword = this._maskPassword;
                    OptionManager.SaveOptionExtension();
                }

                this.FormatPassword();
            }
        }

        /// <summary>
        /// Defaults to masked when no saved state is restored.
        /// </summary>
        private bool _maskPassword = true;

        [Export("ShowPasswordHint")]
        private bool ShowPasswordHint
        {
            get => OptionManager.OptionExtension.FrmViewPasswordShowPasswordHints;
            set
            {
                this.WillChangeValue(nameof(this.ShowPasswordHint));
                OptionManager.OptionExtension.FrmViewPasswordShowPasswordHints = value;
                this.DidChangeValue(nameof(this.ShowPasswordHint));

                OptionManager.SaveOptionExtension();
                this.FormatPassword();
            }
        }


        [Export("password")]
        private string Password => this._password;

        [Export("passwordTabIdentifier")]
        private string PasswordTabIdentifier => this.MaskPassword
                ? UIResources.FrmInformation_PasswordHtml
                : (this.ShowPasswordHint ? UIResources.FrmInformation_PhoneticHtml : UIResources.FrmInformation_TextHtml);

        [Export("username")]
        private string Username => this._userName;

        /// <summary>
        /// Tells key-value observing that passwordTabIdentifier depends on both flags, so changing
        /// either one notifies its observers.
        /// </summary>
        [Export("keyPathsForValuesAffectingPasswordTabIdentifier")]
        public static NSSet KeyPathsForValuesAffectingPasswordTabIdentifier()
        {
            return new NSSet(new[] { nameof(MaskPassword), nameof(ShowPasswordHint) });
        }

       /// <summary>
       /// The three copy actions share one pattern. Each copies its value with CopySecure, and only
       /// if that succeeds shows a status tooltip and calls the matching Touch method with the
       /// wrapped connection and the prompt. A failed copy does nothing.
       /// </summary>
       [Action("copyDomain:")]
        private void CopyDomain(NSObject sender)
        {
            if (ClipboardManager.CopySecure(this.Domain, false))
            {
                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, ImageResources.RibbonCopyDomainLarge);
                DataEntryConnectionTypeService.TouchCopyDomain(this.Connection.Connection, this._prompt, string.Empty);
            }
        }

        [Action("copyPassword:")]
        private void CopyPassword(NSObject sender)
        {
            if (ClipboardManager.CopySecure(this.Password, false))
            {
                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
                DataEntryConnectionTypeService.TouchCopyPassword(this.Connection.Connection, this._prompt, string.Empty);
            }
        }

        [Action("copyUsername:")]
        private void CopyUsername(NSObject sender)
        {
            if (ClipboardManager.CopySecure(this.Username, false))
            {
                UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
                DataEntryConnectionTypeService.TouchCopyUserName(this.Connection.Connection, this._prompt, string.Empty, null);
            }
        }
    }
}
