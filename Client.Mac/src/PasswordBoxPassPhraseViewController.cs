/*
 * Dialog controller that prompts for the password box account name and password. Both values are
 * KVO-compliant exported properties, so nib bindings can read and write them. The dialog host's OK
 * button is enabled only while a password has been entered.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PasswordBoxPassPhraseViewController")]
	public class PasswordBoxPassPhraseViewController : BaseViewController
	{
		#region Fields

		/// <summary>
		/// Backing fields start as empty strings, so the getters never return null until a binding
		/// or caller assigns null.
		/// </summary>
		string _accountName = string.Empty;
		string _password = string.Empty;
		[Outlet]
		HeaderView headerView { get; set; }
		#endregion

		public PasswordBoxPassPhraseViewController(IntPtr handle)
            : base(handle) 
		{
		}

		[Export("initWithCoder:")]
        public PasswordBoxPassPhraseViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the nib named by Dialogs.EnterCredentialsPasswordBoxView from the main bundle.
		/// </summary>
		public PasswordBoxPassPhraseViewController()
            : base((string)Daldevel.RemoteDesktopManager.Business.Dialogs.EnterCredentialsPasswordBoxView, NSBundle.MainBundle)
		{
		}
		#region Properties
		#region AccountName Property

		[Export("accountName")]
		public string AccountName
		{
			get { return _accountName; }
			set
			{
				// Will/Did change notifications wrap the assignment, so bound controls and the OK
				// button binding see every change made from code.
				this.WillChangeValue(nameof(AccountName));
				_accountName = value;
				this.DidChangeValue(nameof(AccountName));
			}
		}

		#endregion

		#region Password Property

		[Export("password")]
		public string Password
		{
			get { return _password; }
			set
			{
				this.WillChangeValue(nameof(Password));
				_password = value;
				this.DidChangeValue(nameof(Password));
			}
		}

		#endregion

		public new PasswordBoxPassPhraseView View
		{
			get { return (PasswordBoxPassPhraseView) base.View; }
		}

		#endregion

		#region "EventHandlers"

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = Resources.LabelPasswordBoxAccountName;
			this.headerView.Image = ImageResources.CredentialPasswordBoxLarge;

			// With no dialog host there is no OK button to bind.
			if (this.DialogHost != null)
			{
				// StringNotNullOrEmptyValueTransformer turns Password into a boolean, so OK is
				// enabled only for a non-empty password. An empty or null password disables it.
				this.DialogHost.OKButton.Bind(new NSString(NSObjectExtensions.BindingNames.Enabled), this, new NSString(nameof(Password)), NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}
	}
}
