/*
 * Dialog step that sets up SMS two-factor authentication for a user. The user picks a carrier,
 * requests a code by SMS, then types it. CanSave is recomputed whenever the code or the
 * configure-later flag changes, and it drives the dialog's OK button through a binding.
 * OnBeforeOKClick checks the code against Secret using the server's interval and stores the
 * account name, unless configure-later is visible and checked. Properties exported to Objective-C
 * raise KVO notices so nib bindings follow them.
 */
using AppKit;
using Client;
using Client.Common;
using DataViewer.Extensions;
using Daldevel.Mac.UI;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.StorageProviders;
using Daldevel.RemoteDesktopManager.Views.DataSources;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SmsAuthenticatorConfigurationViewController")]
	public class SmsAuthenticatorConfigurationViewController : BaseViewController
	{
		/// <summary>
		/// Built in code rather than in the nib and handed to the dialog through
		/// AdditionalDialogControls; it is hidden unless configuring later is allowed.
		/// </summary>
		private readonly NSButton skipButton = new NSButton();

		private string account;
		private bool canSave;
		private bool canConfigureLater;
		private string carrier;
		private Guid userID;
		private string validationCode;
		private readonly bool isTwilioActivated;
		private string secret;

		private ISecurityManager manager;

		public SmsAuthenticatorConfigurationViewController(IntPtr handle) : base(handle)
		{ }

		[Export("initWithCoder:")]
		public SmsAuthenticatorConfigurationViewController(NSCoder coder) : base(coder)
		{ }

		/// <summary>
		/// Chains to the two-flag constructor, which loads the nib and sets the skip checkbox's
		/// visibility; the canConfigureLater field stays false until the checkbox, bound to
		/// canConfigureLater, changes it.
		/// </summary>
		public SmsAuthenticatorConfigurationViewController(string accountName,Guid userID, bool canConfigureLater = false, bool isTwilioActivated = false, ISecurityManager manager = null) : this(canConfigureLater, isTwilioActivated)
		{
			Account = accountName;
			this.isTwilioActivated = isTwilioActivated;
			this.Manager = manager;
			this.userID = userID;
		}

		public SmsAuthenticatorConfigurationViewController(bool canConfigureLater, bool isTwilioActivated) : base("SmsAuthenticatorConfigurationView", NSBundle.MainBundle)
		{
			skipButton.Hidden = !canConfigureLater;
			this.isTwilioActivated = isTwilioActivated;
		}

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		[Outlet]
		private NSTextField txtAccount { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}

			if (txtAccount != null)
			{
				txtAccount.Dispose();
				txtAccount = null;
			}
		}

		public override IEnumerable<NSControl> AdditionalDialogControls => new[] { skipButton };

		[Export("canConfigureLater")]
		public bool CanConfigureLater
		{
			get => canConfigureLater;
			private set
			{
				WillChangeValue("canConfigureLater");
				canConfigureLater = value;
				// Saving is allowed when configuring later or once a code is typed: with the flag
				// off, an empty code gives false and a code such as "123456" gives true.
				CanSave = canConfigureLater || !String.IsNullOrEmpty(ValidationCode);
				DidChangeValue("canConfigureLater");
			}
		}

		public string Secret
		{
			get => secret;
			set => secret = value;
		}

		[Export("validationCode")]
		public string ValidationCode
		{
			get => validationCode;
			private set
			{
				WillChangeValue("validationCode");
				validationCode = value;
				CanSave = CanConfigureLater || !String.IsNullOrEmpty(ValidationCode);
				DidChangeValue("validationCode");
			}
		}

		public SmsAuthenticatorConfigurationView View => (SmsAuthenticatorConfigurationView)base.View;

		[Export("account")]
		private string Account
		{
			get => account;
			set
			{
				WillChangeValue("account");
				account = value;
				DidChangeValue("account");
			}
		}

		[Export("canSave")]
		private bool CanSave
		{
			get => canSave;
			set
			{
				WillChangeValue("canSave");
				canSave = value;
				DidChangeValue("canSave");
			}
		}

		[Export("carrier")]
		private string Carrier
		{
			get => carrier;
			set
			{
				WillChangeValue("carrier");
				carrier = value;
				DidChangeValue("carrier");
			}
		}

		[Export("carriers")]
		private string[] Carriers
		{
			// Calls SmsManager.InitializeCarrierList on every read before copying the list into a
			// new array.
			get
			{
				SmsManager.InitializeCarrierList();
				return (SmsManager.CarrierList).ToArray();
			}
		}

		[Export("isTwilioActivated")]
		private bool IsTwilioActivated => isTwilioActivated;

		private ISecurityManager Manager { get => manager; set => manager = value; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.RibbonSmsLarge;
			hvHeaderView.Title = UIResources.FrmSmsAuthenticatorConfiguration_WizardTitle;

			// Without a dialog host the OK button is neither retitled nor bound to canSave.
			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = UIResources.butSave;
				DialogHost.OKButton.Bind("enabled".ToNSString(), this, "canSave", ObjectHelper.NSDictionaryEmpty);
			}

			skipButton.SetButtonType(NSButtonType.Switch);
			skipButton.Title = UIResources.lblConfigureLaterByUser;
			skipButton.Bind("value".ToNSString(), this, "canConfigureLater", ObjectHelper.NSDictionaryEmpty);

			// The first carrier becomes the default selection; with no carriers, Carrier stays
			// null.
			if (!ArrayUtils.IsNullOrEmpty(Carriers))
			{
				Carrier = Carriers[0];
			}

			// A cell phone already known to the SMS descriptor replaces the account passed to the
			// constructor; if neither is set, the user is warned and the account field turns red.
			if (!String.IsNullOrEmpty(SmsTwoFactorDescriptor.CellPhone))
			{
				Account = SmsTwoFactorDescriptor.CellPhone;
			}

			if (String.IsNullOrEmpty(Account))
			{
				Kernel.UIService.ShowWarningMessage(MsgResources.Sms2FAMobileNotSet);
				txtAccount.BackgroundColor = NSColor.Red;
			}
		}

		/// <summary>Validation code checkup is handled here due to OnBeforeOKClick being triggered only when OK button is clicked.</summary>
		/// <returns>Submits and closes window if code is valid. Returns false and prompt user for validation elsewise</returns>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// The code check is skipped only when the skip checkbox is visible and checked.
			if (!skipButton.Hidden)
				if (CanConfigureLater)
					return true;

			// Checks the typed code against Secret using the server-provided interval; on success
			// the stripped account name is stored in the two-factor user info before the dialog
			// closes.
			if (GoogleAuthenticatorManager.IsValid(Secret, ValidationCode, getTwoFactorEmailInterval()))
			{
				SmsTwoFactorDescriptor.TwoFactorUserinfo.AccountName = getAccountName();
				return true;
			}
			else
			{
				Kernel.UIService.ShowMessage(MsgResources.UnableToValidateYourEmailAuthenticator);
				return false;
			}
		}

		/// <summary>
		/// Get account name from the raw account string
		/// </summary>
		/// <returns>Element of a phone number</returns>
		private string getAccountName()
		{
			// Removes each occurrence of RegexConstant.PhoneNumberAccount from the account text;
			// without Twilio the carrier is appended, so account "5551234" with carrier "C" gives
			// "5551234C".
			var accountName = account.Replace(RegexConstant.PhoneNumberAccount, String.Empty);
			if (!isTwilioActivated)
			{
				return accountName + carrier;
			}

			return accountName;
		}

		private int getTwoFactorEmailInterval()
		{
			// Expects the current data source to be an RDMSConnectionDataSource; the cast throws
			// otherwise.
			return ((RDMSConnectionDataSource)ConnectionManager.DataSource).Client.GetTwoFactorEmailInterval();
		}

		/// <summary>
		/// Action when clicking on send sms with a validation code button
		/// </summary>
		/// <param name="sender">sender object.</param>
		[Action("butSendSmsValidationCodeClick:")]
		void ButSendSmsValidationCodeClick(NSObject sender)
		{
			// The code sent is generated from the user info's Key and the server interval, and it
			// is stored on the user info before the SMS goes out.
			SmsTwoFactorDescriptor.TwoFactorUserinfo.AccountName = getAccountName();
			SmsTwoFactorDescriptor.TwoFactorUserinfo.ValidationCode = GoogleAuthenticatorManager.GetPassword(SmsTwoFactorDescriptor.TwoFactorUserinfo.Key, getTwoFactorEmailInterval());

			var response = SmsTwoFactorDescriptor.SendConfigurationTwoFactorSms(SmsTwoFactorDescriptor.TwoFactorUserinfo, userID, Manager);
			// A missing Sid with a RestException shows that error and stops. A missing Sid without
			// one falls through to the ErrorMessage check, and success is reported only when that
			// message is also empty.
			if (response.Sid == null)
			{
				//catches when twilio returns with no SID for unknown reason and when restException has info.
				if (response.RestException != null)
				{
					Kernel.UIService.ShowErrorMessage("Twilio Error : " + response.RestException.Message);
					return;
				}
			}
			if (!String.IsNullOrEmpty(response.ErrorMessage))

			{
				Kernel.UIService.ShowErrorMessage("Twilio Error : " + response.ErrorMessage);
				//catches when twilio returns with error message
				return;
			}
			Kernel.UIService.ShowMessage(MsgResources.SmsSent);
		}
	}
}
