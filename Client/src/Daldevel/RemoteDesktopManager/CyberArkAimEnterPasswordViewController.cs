/*
 * Controller for a CyberArk AIM password prompt: it loads its nib, fills the header with the AIM
 * image and title, and exposes the entered password under the key "password". The setter raises
 * change notifications, so bindings to that key see each new value, and the caller reads the
 * result through Password.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CyberArkAimEnterPasswordViewController")]
    public class CyberArkAimEnterPasswordViewController : BaseViewController
    {
        #region Variables declaration

        private string m_password;

        [Outlet]
        Client.HeaderView hvHeaderView { get; set; }

        #endregion
        #region Constructors

        public CyberArkAimEnterPasswordViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkAimEnterPasswordViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "CyberArkAimEnterPasswordView" nib from the main bundle.
        /// </summary>
        public CyberArkAimEnterPasswordViewController() : base("CyberArkAimEnterPasswordView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Each write is wrapped in WillChangeValue and DidChangeValue for "password", so bound
        /// controls and observers see the new value.
        /// </summary>
        [Export("password")]
        public string Password
        {
            get { return m_password; }
            set
            {
                WillChangeValue("password");
                m_password = value;
                DidChangeValue("password");
            }
        }

        public new CyberArkAimEnterPasswordView View
        {
            get { return (CyberArkAimEnterPasswordView)base.View; }
        }

        #endregion

        #region Base Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The header is filled only after base.AwakeFromNib has connected the outlet.
            this.hvHeaderView.Image = ImageResources.CredentialCyberArkAimLarge;
            this.hvHeaderView.Title = BusinessResources.CredentialResolverConnectionType_CyberArkAim;
        }
        #endregion
        #region Methods

        /// <summary>
        /// Disposes the header outlet and sets it to null, so a later call skips it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }
        #endregion
    }
}
