/*
 * Backs a dialog that collects a contact email, company, name and message for a support request,
 * holding them in a key-value observed EmailInfoModel. LoadInControls wraps the caller's
 * EmailInfo, starts observing it and splits a combined company field into company and name. Each
 * observed change re-runs SetControlStates, which enables the Send button only while an email is
 * entered. On OK, the email is validated, and SaveFromControls then merges company and name back
 * into one field and wraps the message before returning the underlying EmailInfo.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using ValidationHelper = Daldevel.RemoteDesktopManager.Managers.ValidationHelper;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMOSendSupportMessageViewController")]
    public class RDMOSendSupportMessageViewController : BaseViewController
    {
        /// <summary>
        /// Backing store for EmailInfo; it stays null until LoadInControls runs.
        /// </summary>
        private EmailInfoModel emailInfo;

        public RDMOSendSupportMessageViewController(IntPtr handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public RDMOSendSupportMessageViewController(NSCoder coder) : base(coder)
        {
        }
        
        public RDMOSendSupportMessageViewController() : base("RDMOSendSupportMessageViewController", NSBundle.MainBundle)
        {
        }
        
        #region IBOutlet
        [Outlet]
        HeaderView hvHeaderView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }
        #endregion

        public new RDMOSendSupportMessageView View
        {
            get { return (RDMOSendSupportMessageView)base.View; }
        }

        private bool includeInfo;

        /// <summary>
        /// The user has to explicitly check the IncludeInfo checkbox to enable sending diagnostic.
        /// This is a quick reminder.
        /// </summary>
        [Export("includeInfo")]
        public bool IncludeInfo
        {
            get { return includeInfo; }
            set
            {
                // The will/did change pair notifies key-value observers, so bindings on
                // includeInfo refresh.
                WillChangeValue("includeInfo");
                includeInfo = value;
                DidChangeValue("includeInfo");
            }
        }

        private bool sendDataSourceInfo = true;

        [Export("sendDataSourceInfo")]
        public bool SendDataSourceInfo
        {
            // The stored choice is masked by IncludeInfo, so unchecking IncludeInfo makes this
            // read false without losing the stored value.
            get { return sendDataSourceInfo && IncludeInfo; }
            private set
            {
                WillChangeValue("sendDataSourceInfo");
                sendDataSourceInfo = value;
                DidChangeValue("sendDataSourceInfo");
            }
        }

        private bool sendDiagnostic = true;

        [Export("sendDiagnostic")]
        public bool SendDiagnostic
        {
            // Masked by IncludeInfo in the same way as SendDataSourceInfo.
            get { return sendDiagnostic && IncludeInfo; }
            private set
            {
                WillChangeValue("sendDiagnostic");
                sendDiagnostic = value;
                DidChangeValue("sendDiagnostic");
            }
        }

        [Export("emailInfo")]
        private EmailInfoModel EmailInfo
        {
            get { return emailInfo; }
            set
            {
                WillChangeValue("emailInfo");
                emailInfo = value;
                DidChangeValue("emailInfo");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeaderView.Title = UIResources.FrmRDMOSendSupportMessage_WizardTitle;
            // The host's OK button is retitled so that it acts as Send.
            DialogHost.OKButton.Title = UIResources.butSend;
            SetControlStates();
        }

        public bool CanSaveFromControls()
        {
            
            // The empty check comes first so that a blank address gets its own message instead of
            // the invalid-format one.
            if (string.IsNullOrEmpty(EmailInfo.Email))
            {
                WindowHelper.DisplayDialogMessage(MsgResources.TheEmailIsRequired);
                return false;
            }

            if (!ValidationHelper.IsValidEmail(EmailInfo.Email))
            {
                WindowHelper.DisplayDialogMessage(MsgResources.TheEmailIsInvalid);
                return false;
            }
            
            return true;
        }

        public void LoadInControls(EmailInfo info)
        {
            // The previous model's observer is removed before it is replaced, so a repeated load
            // does not leave the old model calling back into this controller.
            if (EmailInfo != null)
            {
                EmailInfo.RemoveObserver(this, "propertyChanged", IntPtr.Zero);
            }
            EmailInfo = new EmailInfoModel(info);
            ObservingHandler.StartObserving(EmailInfo, "propertyChanged", NSKeyValueObservingOptions.New, OnPropertyChanged);
            // The split happens only when a slash occurs past the first character, and it uses
            // just the first slash: "Acme / Jane" gives company "Acme " and name " Jane", with the
            // spaces trimmed later in SaveFromControls.
            if (EmailInfo.CompanyName.IndexOf('/') > 0)
            {
                var test = EmailInfo.CompanyName.Split(new [] { '/' }, 2);
                EmailInfo.CompanyName = test[0];
                EmailInfo.Name = test[1];
            }
        }

        public override bool OnBeforeOKClick()
        {
            // Returns the validation result, and any failed check has already shown its message.
            if (!CanSaveFromControls())
            {
                return false;
            }
            return true;
        }

        public EmailInfo SaveFromControls()
        {
            // Rejoins the fields split in LoadInControls: "Acme" and "Jane" become "Acme / Jane",
            // a lone company is trimmed, a lone name becomes the company, and when both are empty
            // the field is left as it is.
            if (!string.IsNullOrEmpty(EmailInfo.CompanyName) && !string.IsNullOrEmpty(EmailInfo.Name))
            {
                EmailInfo.CompanyName = EmailInfo.CompanyName.Trim() + " / " + EmailInfo.Name.Trim();
            }
            else if (!string.IsNullOrEmpty(EmailInfo.CompanyName) && string.IsNullOrEmpty(EmailInfo.Name))
            {
                EmailInfo.CompanyName = EmailInfo.CompanyName.Trim();
            }
            else if (string.IsNullOrEmpty(EmailInfo.CompanyName) && !string.IsNullOrEmpty(EmailInfo.Name))
            {
                EmailInfo.CompanyName = EmailInfo.Name.Trim();
            }


            // The message is rewritten in place, so calling this twice wraps it twice.
            EmailInfo.Message = WrapMessage(EmailInfo.Message);

            // Hands back the plain EmailInfo held by the model, not the observable wrapper.
            return EmailInfo.EmailInfo;
        }

        private static string WrapMessage(string message)
        {
            // An empty or null message becomes an empty string and gets no pre prefix.
            if (string.IsNullOrEmpty(message))
            {
                return string.Empty;
            }

            // The text is passed through StringUtils.ReplaceEnterForWeb, and an opening pre tag is
            // placed before it.
            return @"<pre>" + StringUtils.ReplaceEnterForWeb(message);
        }

        public void SetControlStates()
        {
            // This runs from AwakeFromNib and again on every propertyChanged notification from the
            // model, so the Send button follows the email field as it is edited.
            DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(EmailInfo.Email);
        }

        private void OnPropertyChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            SetControlStates();
        }
    }
}
