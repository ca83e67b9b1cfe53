/*
 * Drives the dialog for sending an error message, editing an EmailInfo through an EmailInfoModel
 * wrapper. LoadInControls creates the model, ties the Send button to a non-empty email and splits
 * a "company/name" value into two fields; it must run before validation or saving, which read that
 * model. OnBeforeOKClick returns false unless CanSaveFromControls accepts the email, and
 * SaveFromControls trims the fields, formats the message and returns the underlying EmailInfo.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Image;
using Client;
using Client.Scaffolds;
using Daldevel.Utils;
using Daldevel.Utils.Mac;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMOSendErrorMessageViewController")]
    public class RDMOSendErrorMessageViewController : BaseViewController
    {
        [Outlet] private HeaderView hvHeaderView;

        private EmailInfoModel _emailInfo;

        public RDMOSendErrorMessageViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public RDMOSendErrorMessageViewController(NSCoder coder) : base(coder)
        {

        }

        public RDMOSendErrorMessageViewController() : base("RDMOSendErrorMessageView", NSBundle.MainBundle)
        {

        }

        public RDMOSendErrorMessageView View => (RDMOSendErrorMessageView)base.View;

        #region Properties

        [Export("emailInfo")]
        EmailInfoModel emailInfo
        {
            get
            {
                return this._emailInfo;
            }
            set
            {
                WillChangeValue("emailInfo");
                _emailInfo = value;
                DidChangeValue("emailInfo");
            }
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Title = UIResources.FrmRDMOSendErrorMessage_WizardTitle;

            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butSend;
            }
        }

        public bool CanSaveFromControls()
        {
            // Emptiness is checked before format so a blank email gets the "required" message;
            // each failure shows its message and returns false.
            if(string.IsNullOrEmpty(_emailInfo.Email))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheEmailIsRequired);
                return false;
            }

            if(!ValidationHelper.IsValidEmail(_emailInfo.Email))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheEmailIsInvalid);
                return false;
            }

            return true;
        }

        public void LoadInControls(EmailInfo info)
        {
            emailInfo = new EmailInfoModel(info);

            if(DialogHost != null)
            {
                // Send is enabled only while the model's Email is neither null nor empty; the
                // format check happens on OK.
                DialogHost.OKButton.Bind("enabled", _emailInfo, "Email", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

            // Splits on the first slash only, and only when it is past the first character:
            // "A/B/C" gives "A" and "B/C", while "/B" stays whole.
            if (!string.IsNullOrEmpty(_emailInfo.CompanyName) && _emailInfo.CompanyName.IndexOf('/') > 0)
            {
                var result = _emailInfo.CompanyName.Split(new[] { '/' }, 2);
                _emailInfo.CompanyName = result[0];
                _emailInfo.Name = result[1];
            }
        }

        public override bool OnBeforeOKClick()
        {
            if (!CanSaveFromControls())
            {
                return false;
            }

            return true;
        }

        public EmailInfo SaveFromControls()
        {
            _emailInfo.Email = StringUtils.NullToEmpty(_emailInfo.Email).Trim();
            // Company and name are only trimmed, with null turned into empty, and stay separate;
            // unlike the schema dialog they are not rejoined with "/".
            _emailInfo.CompanyName = StringUtils.NullToEmpty(_emailInfo.CompanyName).Trim();
            _emailInfo.Name = StringUtils.NullToEmpty(_emailInfo.Name).Trim();
            _emailInfo.Message = FormatAndReplaceEnterForWeb(_emailInfo.Message);

            return _emailInfo.EmailInfo;
        }

        private static string FormatAndReplaceEnterForWeb(string message)
        {
            // A null or empty message returns empty with no '#' prefix; otherwise the fixed prefix
            // goes in front of StringUtils.ReplaceEnterForWeb's result.
            if (string.IsNullOrEmpty(message))
            {
                return string.Empty;
            }

            return $"###################" + StringUtils.ReplaceEnterForWeb(message);
        }
    }
}
