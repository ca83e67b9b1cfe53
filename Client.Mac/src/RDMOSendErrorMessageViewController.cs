/*
 * Runs a dialog where the user fills in an email address, company, name and message before
 * sending. LoadInControls wraps the given EmailInfo in a bindable model and ties the OK button to
 * its CanSend. OnBeforeOKClick validates the address. SaveFromControls trims the fields, turns the
 * message into HTML and returns the wrapped EmailInfo. LoadInControls has to run first, since the
 * other methods read the model it creates.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Core.Graphics;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMOSendErrorMessageViewController")]
    public class RDMOSendErrorMessageViewController : BaseViewController
    {
        #region Constructor

        public RDMOSendErrorMessageViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMOSendErrorMessageViewController(NSCoder coder) : base(coder)
        {
        }

        public RDMOSendErrorMessageViewController() : base("RDMOSendErrorMessageViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Controls

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        #endregion

        #region Readonly Properties

        public new RDMOSendErrorMessageView View => (RDMOSendErrorMessageView)base.View;

        #endregion

        #region Binding Property

        [Export("emailInfo")]
        private EmailInfoModel EmailInfo
        {
            get
            {
                return _emailInfo;
            }
            set
            {
                WillChangeValue("emailInfo");
                _emailInfo = value;
                DidChangeValue("emailInfo");
            }
        }
        private EmailInfoModel _emailInfo;

        #endregion

        #region Base Class Override

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmRDMOSendErrorMessage_WizardTitle;

            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butSend;
            }
        }

        #endregion

        #region Methods

        public bool CanSaveFromControls()
        {
            // Each failed check shows its own validation message and returns false, so an empty
            // address is reported as missing and never reaches the format check.
            if (String.IsNullOrEmpty(_emailInfo.Email))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheEmailIsRequired);
                return false;
            }

            if (!ValidationHelper.IsValidEmail(_emailInfo.Email))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheEmailIsInvalid);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads all fields from infos
        /// </summary>
        public void LoadInControls(EmailInfo info)
        {
            EmailInfo = new EmailInfoModel(info);

            if (DialogHost != null)
            {
                // The transformer enables OK only while CanSend is neither null nor empty.
                DialogHost.OKButton.Bind("enabled", EmailInfo, "CanSend", NSDictionary.FromObjectAndKey (new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

            // Splits only when a slash follows at least one character: "Acme/Jane Doe" gives
            // company "Acme" and name "Jane Doe"; with the limit of 2, "A/B/C" gives "A" and
            // "B/C".
            if (EmailInfo.CompanyName.IndexOf ('/') > 0)
            {
                var arrString = EmailInfo.CompanyName.Split(new char[] { '/' }, 2);
                EmailInfo.CompanyName = arrString[0];
                EmailInfo.Name = arrString[1];
            }
        }

        public override bool OnBeforeOKClick()
        {
            // Returning false keeps the dialog open after the validation message.
            if (!CanSaveFromControls()) { return false; }
            return true;
        }

        /// <summary>
        /// Saves all fields in infos
        /// </summary>
        public EmailInfo SaveFromControls()
        {
            EmailInfo.Email = StringUtils.NullToEmpty(EmailInfo.Email).Trim();
            EmailInfo.CompanyName = StringUtils.NullToEmpty(EmailInfo.CompanyName).Trim();
            EmailInfo.Name = StringUtils.NullToEmpty(EmailInfo.Name).Trim();
            // Runs after trimming so the returned EmailInfo carries the HTML form of the message.
            EmailInfo.Message = CreateMessage(EmailInfo.Message);

            return EmailInfo.EmailInfo;
        }

        private static string CreateMessage(string message)
        {
            if (String.IsNullOrEmpty(message))
            {
                return String.Empty;
            }
            // An empty message stays empty; otherwise it is prefixed with a styled paragraph tag
            // after ReplaceEnterForWeb converts its line breaks.
            return "<p style=\"font: 11.0px Helvetica; color: #333333\">" + StringUtils.ReplaceEnterForWeb(message);
        }
        #endregion
    }
}
