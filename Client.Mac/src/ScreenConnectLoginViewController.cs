/*
 * Login dialog controller for a ScreenConnect session. It exposes the login name, one-time
 * password and password as key-value-observable properties through exported keys. The constructor
 * records whether only the one-time password is asked for, and this is readable through the
 * exported oneTimePasswordOnly key. AwakeFromNib sets the header image and title and relabels the
 * host's OK button with the connect text when a dialog host exists.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ScreenConnectLoginViewController")]
    public class ScreenConnectLoginViewController : BasePasswordViewController
    {
        #region Fields

        private string _loginName;
        private string _oneTimePassword;
        private string _password;
        /// <summary>
        /// Fixed at construction. The handle and coder constructors leave it false.
        /// </summary>
        private readonly bool _oneTimePasswordOnly;

        #endregion

        #region Constructors

        public ScreenConnectLoginViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ScreenConnectLoginViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the ScreenConnectLogin nib; oneTimePasswordOnly defaults to false.
        /// </summary>
        public ScreenConnectLoginViewController(bool oneTimePasswordOnly = false) : base("ScreenConnectLogin")
        {
            _oneTimePasswordOnly = oneTimePasswordOnly;
        }

        #endregion

        #region Properties

        [Outlet]
        HeaderView hvHeaderView { get; set; }


        [Export("loginName")]
        public string LoginName
        {
            get { return _loginName; }
            set
            {
                // Change notifications around each setter keep observers in step. OneTimePassword
                // and Password have private setters, so outside code can set only LoginName.
                WillChangeValue("loginName");
                _loginName = value;
                DidChangeValue("loginName");
            }
        }

        [Export("oneTimePassword")]
        public string OneTimePassword
        {
            get { return _oneTimePassword; }
            private set
            {
                WillChangeValue("oneTimePassword");
                _oneTimePassword = value;
                DidChangeValue("oneTimePassword");
            }
        }

        [Export("password")]
        public string Password
        {
            get { return _password; }
            private set
            {
                WillChangeValue("password");
                _password = value;
                DidChangeValue("password");
            }
        }

        /// <summary>
        /// Read-only exported key with no setter, so its value never changes after construction.
        /// </summary>
        [Export("oneTimePasswordOnly")]
        bool oneTimePasswordOnly => _oneTimePasswordOnly;

        public new ScreenConnectLoginView View
        {
            get { return (ScreenConnectLoginView)base.View; }
        }

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.SessionScreenConnectLarge;
            hvHeaderView.Title = UIResources.FrmScreenConnectLogin_WizardTitle;

            // The OK button is relabeled only when a dialog host is present.
            if (base.DialogHost != null)
                base.DialogHost.OKButton.Title = UIResources.butConnect;
        }

        void ReleaseDesignerOutlets()
        {
            // Nulling after Dispose keeps a second call from disposing the header again.
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        #endregion
    }
}
