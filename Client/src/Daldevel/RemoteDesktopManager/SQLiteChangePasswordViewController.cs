/*
 * Dialog for setting or clearing the password of a SQLite data source. Two password fields are
 * bound with continuous updates to Password and ConfirmPassword. A quality view follows Password,
 * so the strength shown changes as the user types. OK passes only a non-blank password with no
 * forbidden characters that matches its confirmation. The extra "No password" button clears
 * Password and closes the dialog.
 */
using System;
using System.Collections.Generic;

using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Businesses;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SQLiteChangePasswordView")]
	public class SQLiteChangePasswordView : Client.BaseView
	{
        public SQLiteChangePasswordView(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public SQLiteChangePasswordView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("SQLiteChangePasswordViewController")]
    public class SQLiteChangePasswordViewController : BasePasswordViewController
	{
        private NSButton _noPasswordButton;
        private string _confirmPassword;
        private string _password;

        #region Constructors

		public SQLiteChangePasswordViewController(IntPtr handle) : base(handle) { }
		[Export("initWithCoder:")]
		public SQLiteChangePasswordViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// _noPasswordButton is created in Initialize, so this line needs Initialize to have run
		/// before the constructor body.
		/// </summary>
		public SQLiteChangePasswordViewController(bool hideNoPassword = false) : base("SQLiteChangePasswordView")
        {
            _noPasswordButton.Hidden = hideNoPassword;
        }

        #endregion

        #region Outlets

        [Outlet]
        private Client.HeaderView hvHeaderView { get; set; }

        [Outlet]
        private PasswordQualityView pqvPassword { get; set; }

        [Outlet]
        private RDMPasswordView pvConfirmPassword { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (pqvPassword != null)
            {
                pqvPassword.Dispose();
                pqvPassword = null;
            }

            if (pvConfirmPassword != null)
            {
                pvConfirmPassword.Dispose();
                pvConfirmPassword = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        #endregion

        #region Methods

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return new NSControl[] { _noPasswordButton }; }
        }

		#endregion

		#region Properties

		/// <summary>
		/// Filled through the confirmation field's binding. The setter raises no change
		/// notification, so setting it from code does not refresh the field.
		/// </summary>
		[Export("confirmPassword")]
		public string ConfirmPassword
		{
			get { return _confirmPassword; }
			set
			{
				_confirmPassword = value;
			}
		}

		/// <summary>
		/// Filled through the password field's binding. The quality view also observes this key.
		/// </summary>
		[Export("password")]
		public string Password
		{
			get { return _password; }
			set
			{
				_password = value;
			}
		}

		public new SQLiteChangePasswordView View { get { return (SQLiteChangePasswordView)base.View; } }

		#endregion

		#region Magic Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			hvHeaderView.Image = ImageResources.RibbonChangePasswordLarge;
			hvHeaderView.Title = UIResources.FrmSQLiteDataSourceManagePassword_WizardTitle;

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = false;
            // The continuous-update option pushes each keystroke into Password instead of waiting
            // for editing to end.
            pvPassword.TextField.Bind(new NSString("value"), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            pvConfirmPassword.ShowOptionButton = false;
            pvConfirmPassword.ShowToggleButton = false;
            pvConfirmPassword.TextField.Bind(new NSString("value"), this, "confirmPassword", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // Binds the quality view's own "password" binding to the same Password key.
            pqvPassword.Bind(new NSString("password"), this, "password", ObjectHelper.NSDictionaryEmpty);
		}

		/// <summary>
		/// The checks run in order. A blank or whitespace-only password blocks OK with no message;
		/// a forbidden character shows an error listing the forbidden characters; a mismatch shows
		/// a validation message. For example, "abc" against "abd" passes the first two checks and
		/// fails the third.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (String.IsNullOrWhiteSpace(Password))
				return false;

			if (!SQLiteConnectionDataSource.ValidatePassword(Password))
			{
				Kernel.UIService.ShowErrorMessage(String.Format(MsgResources.ThePasswordContainsAnInvalidCharacter, SQLiteConnectionDataSource.ForbiddenCharacters), false);
				return false;
			}

			if (Password != ConfirmPassword)
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.YourPasswordsDonTMatch);
				return false;
			}

			return true;
		}

        /// <summary>
        /// Empty strings stop the equality check from comparing null with a typed value. The button
        /// uses the Activated event rather than a target/action selector.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            Password = string.Empty;
            ConfirmPassword = string.Empty;

            _noPasswordButton = new NSButton()
            {
				Title = UIResources.butNoPassword,
                BezelStyle = NSBezelStyle.Rounded,
                Bordered = true,
                Font = NSFont.SystemFontOfSize(13)
            };

			_noPasswordButton.SetButtonType(NSButtonType.MomentaryPushIn);
			_noPasswordButton.Activated += _noPasswordButton_Activated;
        }

		/// <summary>
		/// Only Password is cleared; ConfirmPassword keeps whatever was typed.
		/// </summary>
		void _noPasswordButton_Activated(object sender, EventArgs e)
		{
			Password = string.Empty;
            if (DialogHost != null)
            {
				DialogHost.Close();
            }
		}

		#endregion
	}
}
