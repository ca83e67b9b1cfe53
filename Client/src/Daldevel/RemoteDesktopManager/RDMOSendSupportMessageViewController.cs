/*
 * Runs a dialog that collects contact details and a message for support. A caller passes an
 * EmailInfo to LoadInControls, which wraps it in a bindable model, watches its Email key to enable
 * Send, and splits a combined company field into company and name. On OK, CanSaveFromControls
 * validates the address; SaveFromControls then rejoins company and name, puts a header before the
 * message and returns the underlying EmailInfo.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMOSendSupportMessageViewController")]
    public class RDMOSendSupportMessageViewController : BaseViewController
    {
		#region Fields

		EmailInfoModel emailInfo;
		bool includeInfo;
		/// <summary>
		/// Both options start on but are reported as false while IncludeInfo is off.
		/// </summary>
		bool sendDataSourceInfo = true;
		bool sendDiagnostic = true;

		#endregion

		#region Properties

		[Outlet]
		HeaderView hvHeaderView { get; set; }
        
		public new RDMOSendSupportMessageView View { get { return (RDMOSendSupportMessageView)base.View; } }

		[Export("includeInfo")]
		public bool IncludeInfo
		{
			get { return includeInfo; }
			set
			{
				WillChangeValue("includeInfo");
				includeInfo = value;
				DidChangeValue("includeInfo");
			}
		}

		[Export("sendDataSourceInfo")]
		public bool SendDataSourceInfo
		{
			// The stored choice is kept while includeInfo is off, so turning IncludeInfo back on
			// brings back the earlier value.
			get { return includeInfo ? sendDataSourceInfo : false; }
			private set
			{
				WillChangeValue("sendDataSourceInfo");
				sendDataSourceInfo = value;
				DidChangeValue("sendDataSourceInfo");
			}
		}

		[Export("sendDiagnostic")]
		public bool SendDiagnostic
		{
			get { return includeInfo ? sendDiagnostic : false; }
			private set
			{
				WillChangeValue("sendDiagnostic");
				sendDiagnostic = value;
				DidChangeValue("sendDiagnostic");
			}
		}

		[Export("emailInfo")]
		EmailInfoModel EmailInfo
		{
			get { return emailInfo; }
			set
			{
				WillChangeValue("emailInfo");
				emailInfo = value;
				DidChangeValue("emailInfo");
			}
		}
		
        #endregion

        #region Constructor

        public RDMOSendSupportMessageViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMOSendSupportMessageViewController(NSCoder coder) : base(coder)
        {
        }
        
        public RDMOSendSupportMessageViewController() : base("RDMOSendSupportMessageViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Base Class Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
			
			hvHeaderView.Title = UIResources.FrmRDMOSendSupportMessage_WizardTitle;

			DialogHost.OKButton.Title = UIResources.butSend;

            SetControlStates();
        }
        #endregion

        #region Methods

        /// <summary>
        /// An empty address is reported as required before its format is checked, so each attempt
        /// shows only one message.
        /// </summary>
        public bool CanSaveFromControls()
        {
			if (string.IsNullOrEmpty(EmailInfo.Email))
			{
				UIManager.ShowValidationMessage(MsgResources.TheEmailIsRequired);
				return false;
			}
			else if (!ValidationHelper.IsValidEmail(EmailInfo.Email))
			{
				UIManager.ShowValidationMessage(MsgResources.TheEmailIsInvalid);
				return false;
			}

            return true;
		}

		public void LoadInControls(EmailInfo info)
		{
			// Removes this controller as an observer of the previous model's Email key before the
			// model is replaced.
			if (EmailInfo != null)
				EmailInfo.RemoveObserver(this, "Email", IntPtr.Zero);

            EmailInfo = new EmailInfoModel(info);

            // Each change to Email runs SetControlStates again, so Send becomes enabled once an
            // address is typed and disabled when it is cleared.
            ObservingHandler.StartObserving(EmailInfo, "Email", NSKeyValueObservingOptions.New, (ObservingHandler.ObserveValueEventHandler)((keyPath, sender, change) =>
            {
                SetControlStates();
            }));

            // A slash after the first character marks a combined field. Splitting into at most two
            // parts turns X/Y/Z into company X and name Y/Z, while a leading slash gives IndexOf 0
            // and leaves the field as it is.
            if (EmailInfo.CompanyName.IndexOf('/') > 0)
            {
                string[] split = EmailInfo.CompanyName.Split(new char[] { '/' }, 2);

                EmailInfo.CompanyName = split[0];
                EmailInfo.Name = split[1];
            }
		}

		public override bool OnBeforeOKClick()
		{
			if (!CanSaveFromControls())
				return false;

			return true;
		}

		public EmailInfo SaveFromControls()
		{
			// Reverses the split from LoadInControls: X and Y become "X / Y", a single filled
			// field is trimmed and stored as the company, and two empty fields leave the company
			// unchanged.
			if (!string.IsNullOrEmpty(EmailInfo.CompanyName) && !string.IsNullOrEmpty(EmailInfo.Name))
				EmailInfo.CompanyName = EmailInfo.CompanyName.Trim() + " / " + EmailInfo.Name.Trim();
			else if (!string.IsNullOrEmpty(EmailInfo.CompanyName) && string.IsNullOrEmpty(EmailInfo.Name))
				EmailInfo.CompanyName = (EmailInfo.CompanyName).Trim();
			else if (string.IsNullOrEmpty(EmailInfo.CompanyName) && !string.IsNullOrEmpty(EmailInfo.Name))
				EmailInfo.CompanyName = (EmailInfo.Name).Trim();

			// The header is written into the model's own Message before the underlying EmailInfo
			// is returned.
			EmailInfo.Message = BuildEmailMessage(EmailInfo.Message);

			return EmailInfo.EmailInfo;
		}

		#endregion

		#region Event Handler
		
		public void SetControlStates()
		{
			// Only emptiness is checked here; the format is checked when OK is clicked.
			DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(emailInfo.Email);
        }

		static string BuildEmailMessage(string message)
		{
			// An empty message stays empty instead of getting a header with nothing under it.
			if (string.IsNullOrEmpty(message))
				return string.Empty;

			// Only the user's text goes through ReplaceEnterForWeb; the header line and its
			// newline are put in front of it unchanged.
			return "------- System information -------\n" + StringUtils.ReplaceEnterForWeb(message);
		}

        #endregion
    }
}
