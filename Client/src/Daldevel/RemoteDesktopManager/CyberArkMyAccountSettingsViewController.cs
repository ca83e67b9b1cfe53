/*
 * Edits the current user's CyberArk username and password, kept in
 * Kernel.DataSourceService.UserSettings. AwakeFromNib loads both into observable properties that
 * the nib binds to under "username" and "password". OnBeforeOKClick copies them back and saves,
 * but only if the base class accepts. No field is validated, so empty values are stored as they
 * are.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CyberArkMyAccountSettingsViewController")]
    public class CyberArkMyAccountSettingsViewController : BaseViewController
    {
        #region Variables declaration

        private string m_password;

        private string m_username;

        [Outlet]
        private Client.HeaderView hvHeaderView { get; set; }

        #endregion
        #region Constructors

        public CyberArkMyAccountSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "CyberArkMyAccountSettingsView" nib from the main bundle.
        /// </summary>
        public CyberArkMyAccountSettingsViewController() : base("CyberArkMyAccountSettingsView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Wrapping the write in change notifications under the exported key lets the bound
        /// password field show values set in code, such as the ones loaded in AwakeFromNib.
        /// </summary>
        [Export("password")]
        public string Password
        {
            get { return m_password;  }
            set
            {
                WillChangeValue("password");
                m_password = value;
                DidChangeValue("password");
            }
        }

        [Export("username")]
        public string Username
        {
            get { return m_username; }
            set
            {
                WillChangeValue("username");
                m_username = value;
                DidChangeValue("username");
            }
        }

        public new CyberArkMyAccountSettingsView View
        {
            get { return (CyberArkMyAccountSettingsView)base.View;  }
        }

        #endregion

        #region Base Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // This header uses the CyberArk image and title, not the AIM ones used by the other
            // prompts.
            this.hvHeaderView.Image = ImageResources.CredentialCyberArkLarge;
            this.hvHeaderView.Title = BusinessResources.CredentialResolverConnectionType_CyberArk;

            // The values are set through the properties rather than the fields, so the bound
            // controls show them.
            this.Username = Kernel.DataSourceService.UserSettings.CyberArkUsername;
            this.Password = Kernel.DataSourceService.UserSettings.CyberArkPassword;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            Kernel.DataSourceService.UserSettings.CyberArkUsername = this.Username;
            Kernel.DataSourceService.UserSettings.CyberArkPassword = this.Password;
            // Both values are assigned before the one save call, so they are saved together.
            Kernel.DataSourceService.SaveUserSettings();

            return true;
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
