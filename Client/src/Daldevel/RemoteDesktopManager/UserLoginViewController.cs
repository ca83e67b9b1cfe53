/*
 * Credentials prompt with user name and password fields under a header. UserName and Password
 * raise change notifications, because the dialog's OK button has its "enabled" bindings on them.
 * Focus is assigned after nib loading through a deferred selector call: to the user name field
 * when no name is filled in, otherwise to the password field. Domain is a plain exported property
 * that this controller neither binds nor validates.
 */
using System;

using AppKit;
using Foundation;
using ObjCRuntime;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("UserLoginView")]
	public class UserLoginView : Client.BaseView
	{
        public UserLoginView(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public UserLoginView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("UserLoginViewController")]
    public class UserLoginViewController : BasePasswordViewController
    {
        private string _domainName;
        /// <summary>
        /// Starting both values empty means the not-null-or-empty transformers disable OK until
        /// both fields have text.
        /// </summary>
        private string _password = string.Empty;
        private string _username = string.Empty;

        #region Constructors

        public UserLoginViewController(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public UserLoginViewController(NSCoder coder) : base(coder) { }

		public UserLoginViewController() : base("UserLoginView") { }

        #endregion

        #region Outlets

        [Outlet]
        private Client.HeaderView headerView { get; set; }

        [Outlet]
        private NSSecureTextField txtPassword { get; set; }

        [Outlet]
        private NSTextField txtUserName { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (txtPassword != null)
            {
                txtPassword.Dispose();
                txtPassword = null;
            }

            if (txtUserName != null)
            {
                txtUserName.Dispose();
                txtUserName = null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// No change notification is raised here, unlike Password and UserName, and no control in
        /// this controller binds to "domain".
        /// </summary>
        [Export("domain")]
        public string Domain
        {
            get { return _domainName; }
            set { _domainName = value; }
        }

        [Export("password")]
        public string Password
        {
            get { return _password; }
            // The notifications let the bound OK button re-evaluate its enabled state on every
            // change.
            set
            {
                WillChangeValue("password");
                _password = value;
                DidChangeValue("password");
            }
        }

        [Export("userName")]
        public string UserName
        {
            get { return _username; }
            set
            {
                WillChangeValue("userName");
                _username = value;
                DidChangeValue("userName");
            }
        }

        public new UserLoginView View { get { return (UserLoginView)base.View; } }

		#endregion

		#region Magic Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            headerView.Title = UIResources.FrmUserLogin_WizardTitle;
			headerView.Image = ImageResources.RibbonCredentialsLarge;

            // The "enabled" and "enabled2" bindings each use a not-null-or-empty transformer and
            // are combined, so the OK button depends on both user name and password being filled
            // in.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Bind("enabled", this, "userName", NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), Client.AppkitConstants.NSValueTransformerBindingOption));
                DialogHost.OKButton.Bind("enabled2", this, "password", NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), Client.AppkitConstants.NSValueTransformerBindingOption));
            }

            // A zero delay queues the call for a later run-loop pass instead of running it inside
            // AwakeFromNib. The selector string must match the Export name on SetFirstResponder.
            PerformSelector(new Selector("setFirstResponder"), null, 0);
		}

        [Export("setFirstResponder")]
        public void SetFirstResponder()
        {
            // Whitespace-only names count as empty, so a user name of "   " still sends focus to
            // the user name field.
            if (String.IsNullOrWhiteSpace(UserName))
            {
                txtUserName.BecomeFirstResponder();
            }
            else
            {
                var b = txtPassword.BecomeFirstResponder();
            }
        }

        #endregion

	}
}
