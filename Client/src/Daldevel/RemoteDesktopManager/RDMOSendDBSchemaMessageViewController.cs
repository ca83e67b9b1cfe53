/*
 * Drives a dialog that collects contact details and a message for sending a database schema,
 * editing an EmailInfo through an EmailInfoModel wrapper. LoadInControls must run before the other
 * methods, since they all read the model it creates; it also ties the Send button to a non-empty
 * email and splits a "company/name" value into two fields. OnBeforeOKClick returns false unless
 * CanSaveFromControls accepts the email, and SaveFromControls then normalises the fields, rejoins
 * company and name, and returns the underlying EmailInfo.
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
    [Register("RDMOSendDBSchemaMessageViewController")]
    public class RDMOSendDBSchemaMessageViewController : BaseViewController
    {
        [Outlet] private HeaderView hvHeaderView;

        private EmailInfoModel _emailInfo;

        public RDMOSendDBSchemaMessageViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public RDMOSendDBSchemaMessageViewController(NSCoder coder) : base(coder)
        {

        }

        public RDMOSendDBSchemaMessageViewController() : base("RDMOSendDBSchemaMessageView", NSBundle.MainBundle)
        {

        }

        public RDMOSendDBSchemaMessageView View => (RDMOSendDBSchemaMessageView)base.View;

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

            hvHeaderView.Title = UIResources.FrmRDMOSendDBSchemaMessage_WizardTitle;

            // DialogHost can be null here, so the Send title is only applied when the controller
            // sits in a dialog.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butSend;
            }
        }

        public bool CanSaveFromControls()
        {
            // Emptiness is checked before format so a blank email gets the "required" message
            // rather than "invalid"; each failure shows its message and returns false.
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

        public void LoadInControls(EmailInfo info, string body = null)
        {
            // Going through the exported setter raises the change notifications, so nib fields
            // bound to emailInfo pick up the new model.
            emailInfo = new EmailInfoModel(info);

            if(DialogHost != null)
            {
                // Send is enabled only while the model's Email is neither null nor empty, via the
                // transformer; the address format is checked later in CanSaveFromControls.
                DialogHost.OKButton.Bind("enabled", _emailInfo, "Email", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

            // Needs the slash after the first character and splits on the first one only: "A/B/C"
            // gives company "A" and name "B/C", while "/B" stays whole as the company.
            if (!string.IsNullOrEmpty(_emailInfo.CompanyName) && _emailInfo.CompanyName.IndexOf('/') > 0)
            {
                var result = _emailInfo.CompanyName.Split(new[] { '/' }, 2);
                _emailInfo.CompanyName = result[0];
                _emailInfo.Name = result[1];
            }

            // A null or empty body keeps the message already carried by the EmailInfo.
            if(!string.IsNullOrEmpty(body))
            {
                _emailInfo.Message = body;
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
            // The email is stored trimmed, so the returned value can differ from the validated one
            // by surrounding spaces.
            _emailInfo.Email = StringUtils.NullToEmpty(_emailInfo.Email).Trim();

            // Reverses the split from LoadInControls: company "A" and name "B" become "A/B",
            // trimmed only at the outer ends; with just one of them, that one is trimmed and
            // stored as the company; with neither, both stay as they are.
            if (!string.IsNullOrEmpty(_emailInfo.CompanyName) && !string.IsNullOrEmpty(_emailInfo.Name))
            {
                _emailInfo.CompanyName = (_emailInfo.CompanyName + "/" + _emailInfo.Name).Trim();
            }
            else if (!string.IsNullOrEmpty(_emailInfo.CompanyName) && string.IsNullOrEmpty(_emailInfo.Name))
            {
                _emailInfo.CompanyName = _emailInfo.CompanyName.Trim();
            }
            else if (string.IsNullOrEmpty(_emailInfo.CompanyName) && !string.IsNullOrEmpty(_emailInfo.Name))
            {
                _emailInfo.CompanyName = _emailInfo.Name.Trim();
            }

            _emailInfo.Message = FormatAndReplaceEnterForWeb(_emailInfo.Message);


            return _emailInfo.EmailInfo;
        }

        private static string FormatAndReplaceEnterForWeb(string message)
        {
            // A null or empty message comes back empty, without the prefix.
            if(string.IsNullOrEmpty(message))
            {
                return string.Empty;
            }

            // Prefixes the converted message with a fixed run of '#' characters; the interpolated
            // string has no placeholders, so the prefix is a plain literal.
            return $"###################" + StringUtils.ReplaceEnterForWeb(message);
        }
    }
}
