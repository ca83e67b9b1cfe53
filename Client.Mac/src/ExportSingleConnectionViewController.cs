/*
 * Collects and checks the password for exporting a single connection, and picks the header and
 * notice texts from the export type. The two password text fields are bound both ways to Password
 * and ConfirmationPassword. Their setters raise key-value change notices, so the quality view
 * follows every keystroke. OnBeforeOKClick checks both strings before it defers to the base class.
 * The export type is fixed at construction, and the handle and coder constructors leave it at the
 * enum's default value.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

using MacControl = AppKit.NSControl;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, which is how the XIB
    /// refers to it.
    /// </summary>
    [Register("ExportSingleConnectionViewController")]
    public class ExportSingleConnectionViewController : BaseViewController
    {
        /// <summary>
        /// Drives HeaderText and NoticeTranslation, and is assigned only by the export-type
        /// constructor.
        /// </summary>
        private readonly ConnectionExportType _connectionExportType;
        private string _confirmationPassword;
        private string _password;

        // Called when created from unmanaged code
        public ExportSingleConnectionViewController(IntPtr handle)
            : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ExportSingleConnectionViewController(NSCoder coder)
            : base(coder)
        {
        }
        
        /// <summary>
        /// Loads the view from the nib of the same name in the main bundle.
        /// </summary>
        public ExportSingleConnectionViewController(ConnectionExportType connectionExportType)
            : base("ExportSingleConnectionViewController", NSBundle.MainBundle)
        {
            _connectionExportType = connectionExportType;
        }

        [Outlet]
        private RDMPasswordView confirmationPasswordView { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private PasswordQualityView passwordQualityView { get; set; }

        [Outlet]
        private RDMPasswordView passwordView { get; set; }
        
        /// <summary>
        /// Each outlet still set is disposed and cleared, so a repeated call finds all four null
        /// and does nothing.
        /// </summary>
        private void DisposeOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (confirmationPasswordView != null)
            {
                confirmationPasswordView.Dispose();
                confirmationPasswordView = null;
            }

            if (passwordQualityView != null)
            {
                passwordQualityView.Dispose();
                passwordQualityView = null;
            }

            if (passwordView != null)
            {
                passwordView.Dispose();
                passwordView = null;
            }
        }
        
        /// <summary>
        /// Hides the base View with a typed cast, which throws if the nib's view is of another
        /// class.
        /// </summary>
        public new ExportSingleConnectionView View => (ExportSingleConnectionView) base.View;

        /// <summary>
        /// Exported as the key-value key "password", so the field and quality-view bindings in
        /// AwakeFromNib can read and write it.
        /// </summary>
        [Export("password")]
        public string Password
        {
            get => _password;
            set
            {
                // The will/did pair around the store tells observers bound to "password", such as
                // the quality view, to refresh. Without it they would miss changes made through
                // this setter.
                WillChangeValue("password");
                _password = value;
                DidChangeValue("password");
            }
        }

        [Export("confirmationPassword")]
        public string ConfirmationPassword
        {
            get => _confirmationPassword;
            set
            {
                WillChangeValue("confirmationPassword");
                _confirmationPassword = value;
                DidChangeValue("confirmationPassword");
            }
        }

        /// <summary>
        /// Csv and Xml share the zip notice and Html has its own, while any other value also falls
        /// back to the zip notice.
        /// </summary>
        [Export("noticeTranslation")]
        public string NoticeTranslation
        {
            get
            {
                switch (_connectionExportType)
                {
                    case ConnectionExportType.Csv:
                        return UIResources.lblForSecurityReasons_Zip;
                    case ConnectionExportType.Html:
                        return UIResources.lblForSecurityReasons_Html;
                    case ConnectionExportType.Xml:
                        return UIResources.lblForSecurityReasons_Zip;
                }

                return UIResources.lblForSecurityReasons_Zip;
            }
        }

        /// <summary>
        /// Any value outside the three listed cases falls back to the Html title.
        /// </summary>
        [Export("headerText")]
        public string HeaderText
        {
            get
            {
                switch (_connectionExportType)
                {
                    case ConnectionExportType.Csv:
                        return UIResources.FrmExportConnections_WizardTitle_Csv;
                    case ConnectionExportType.Html:
                        return UIResources.FrmExportConnections_WizardTitle_Html;
                    case ConnectionExportType.Xml:
                        return UIResources.FrmExportConnections_WizardTitle_Xml;
                }

                return UIResources.FrmExportConnections_WizardTitle_Html;
            }
        }
        
        public override void AwakeFromNib()
        {
            // Only the main field shows the option button, while the confirmation field hides it.
            passwordView.ShowOptionButton = true;
            passwordView.ShowToggleButton = true;

            // The title follows the export type through HeaderText.
            headerView.Title = HeaderText;
            headerView.Image = ImageResources.RibbonExportLarge;

            confirmationPasswordView.ShowToggleButton = true;
            confirmationPasswordView.ShowOptionButton = false;
            
            // The continuously-updates option pushes each keystroke into Password instead of
            // waiting for editing to end, so the quality view updates while the user types.
            passwordView.TextField.Bind(@"value",
                this,
                "password",
                NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1),
                    AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            
            confirmationPasswordView.TextField.Bind(@"value",
                this,
                "confirmationPassword",
                NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1),
                    AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // The quality view observes the same "password" key, so it re-rates the text each time
            // the Password setter raises its notices.
            passwordQualityView.Bind(@"password", this, "password", ObjectHelper.NSDictionaryEmpty);
        }

        /// <summary>
        /// Checks run in a fixed order: missing password, then missing confirmation, then mismatch.
        /// The first failure shows its one message and returns false. For example, "abc" against
        /// "abd" passes both empty checks and stops at the mismatch, because != is an ordinal,
        /// case-sensitive comparison.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (string.IsNullOrEmpty(_password))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }
            
            if (string.IsNullOrEmpty(_confirmationPassword))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheConfirmPasswordIsRequired);
                return false;
            }
            
            if (_password != _confirmationPassword)
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.YourPasswordsDonTMatch);
                return false;
            }

            // Only input that passes all three checks reaches the base class's decision.
            return base.OnBeforeOKClick();
        }
    }
}
