/*
 * Runs a macOS dialog that edits an EmailInfo for sending a database schema message.
 * LoadInControls wraps the info in an observable model and binds the host's OK button to its
 * Email. OnBeforeOKClick blocks OK until the email is present and valid. SaveFromControls writes
 * the edited fields back and returns the info. Company and name share CompanyName, split on a
 * slash at load and rejoined at save. LoadInControls must run before the other model methods, as
 * the model is null until then.
 */
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RDMOSendDBSchemaMessageViewController")]
	public class RDMOSendDBSchemaMessageViewController : BaseViewController
	{
		[Export ("initWithCoder:")]
		public RDMOSendDBSchemaMessageViewController (NSCoder coder) : base (coder)
		{
		}

		/// <exclude />
		public RDMOSendDBSchemaMessageViewController (IntPtr handle) : base (handle)
		{
		}

		public RDMOSendDBSchemaMessageViewController () : base ("RDMOSendDBSchemaMessage", global::Foundation.NSBundle.MainBundle)
		{
		}

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		void DisposeBindings ()
		{
			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}
		}

		public RDMOSendDBSchemaMessageView View
		{
			get
			{
				return (RDMOSendDBSchemaMessageView)base.View;
			}
		}

		/// <summary>
		/// Wrapping the assignment in WillChangeValue/DidChangeValue lets bindings on the
		/// "emailInfo" key see a replaced model.
		/// </summary>
		[Export("emailInfo")]
		EmailInfoModel emailInfoModel
		{
			get
			{
				return _emailInfoModel;
			}
			set
			{
				WillChangeValue("emailInfo");
				_emailInfoModel = value;
				DidChangeValue("emailInfo");
			}
		}
		EmailInfoModel _emailInfoModel;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Title = UIResources.FrmRDMOSendDBSchemaMessage_WizardTitle;

			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = UIResources.butSend;
			}
		}

		public bool CanSaveFromControls()
		{
			if (string.IsNullOrEmpty(emailInfoModel.Email))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheEmailIsRequired);
				return false;
			}

			if (!Managers.ValidationHelper.IsValidEmail(emailInfoModel.Email))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheEmailIsInvalid);
				return false;
			}

			return true;
		}

		public void LoadInControls(EmailInfo info, string body = null)
		{
			emailInfoModel = new EmailInfoModel(info);

			if (DialogHost != null)
			{
				// The transformer enables OK only while Email is non-empty; the format check waits
				// for CanSaveFromControls.
				DialogHost.OKButton.Bind(new NSString("isEnabled"), emailInfoModel, "Email", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}

			// A slash at index 0 is left unsplit; the limit of 2 splits "Acme/Jane/Doe" into
			// "Acme" and "Jane/Doe".
			if(emailInfoModel.CompanyName.IndexOf('/') > 0)
			{
				string[] companySplit = emailInfoModel.CompanyName.Split(new char[] { '/' }, 2);
				emailInfoModel.CompanyName = companySplit[0];
				emailInfoModel.Name = companySplit[1];
			}

			if (!string.IsNullOrEmpty(body))
			{
				emailInfoModel.Message = body;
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
			// Email is trimmed only here, after validation has checked the untrimmed value.
			emailInfoModel.Email = StringUtils.NullToEmpty(emailInfoModel.Email).Trim();

			// Company "Acme" and name "Jane" become "Acme/Jane"; a lone name moves into
			// CompanyName.
			if (!string.IsNullOrEmpty(emailInfoModel.CompanyName) && !string.IsNullOrEmpty(emailInfoModel.Name))
			{
				emailInfoModel.CompanyName = (emailInfoModel.CompanyName + "/" + emailInfoModel.Name).Trim();
			}
			else if (!string.IsNullOrEmpty(emailInfoModel.CompanyName) && string.IsNullOrEmpty(emailInfoModel.Name))
			{
				emailInfoModel.CompanyName = emailInfoModel.CompanyName.Trim();
			}
			else if (string.IsNullOrEmpty(emailInfoModel.CompanyName) && !string.IsNullOrEmpty(emailInfoModel.Name))
			{
				emailInfoModel.CompanyName = emailInfoModel.Name.Trim();
			}

			emailInfoModel.Message = GetMessage(emailInfoModel.Message);

			return emailInfoModel.EmailInfo;
		}

		private static string GetMessage(string message)
		{
			// Empty or null messages stay empty, without the font prefix.
			if (string.IsNullOrEmpty(message))
			{
				return string.Empty;
			}
			return "<font face=Arial>" + StringUtils.ReplaceEnterForWeb(message);
		}
	}
}
