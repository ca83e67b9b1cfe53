/*
 * Controller for a CyberArk AIM prompt that collects a reason. It fills the header with the AIM
 * image and title and exposes the typed text under the key "reason". The setter raises change
 * notifications, so bound controls and observers stay in sync, and the caller reads the value back
 * through Reason.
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
    [Register("CyberArkAimReasonViewController")]
    public class CyberArkAimReasonViewController : BaseViewController
    {
        #region Variables declaration

        private string m_reason;

        [Outlet]
        Client.HeaderView hvHeaderView { get; set; }

        #endregion
        #region Constructors

        public CyberArkAimReasonViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkAimReasonViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "CyberArkAimReasonView" nib from the main bundle.
        /// </summary>
        public CyberArkAimReasonViewController() : base("CyberArkAimReasonView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// The change notifications use the same "reason" key as the export, so bindings to that
        /// key are told about each write.
        /// </summary>
        [Export("reason")]
        public string Reason
        {
            get { return m_reason; }
            set
            {
                WillChangeValue("reason");
                m_reason = value;
                DidChangeValue("reason");
            }
        }

        public new CyberArkAimReasonView View
        {
            get { return (CyberArkAimReasonView)base.View; }
        }

        #endregion

        #region Base Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The header uses the AIM image and connection type title, the same as the password
            // prompt.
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
