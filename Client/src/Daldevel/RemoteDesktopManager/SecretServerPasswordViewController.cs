/*
 * Collects a Secret Server password, and a RADIUS password when enabled, for a credential whose
 * organization, domain and user name come from the constructor. Each exported property reads or
 * writes the shared SecretServerCredential and raises key-value change notifications, so Cocoa
 * bindings stay in sync with it. AwakeFromNib binds the two password fields to the password and
 * radiusPassword properties, retitles the dialog host's OK button as Open and binds its enabled
 * state to openEnabled. The password setter also announces an openEnabled change, so typing into
 * the password field enables or disables the OK button.
 */
using System;
using AppKit;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecretServerPasswordViewController")]
    public class SecretServerPasswordViewController : BasePasswordViewController
    {
        [Export("initWithCoder:")]
        public SecretServerPasswordViewController(NSCoder coder) : base(coder)
        {
        }


        public SecretServerPasswordViewController(IntPtr handle)
            : base(handle)
        {
        }


        private readonly SecretServerCredential m_SecretServerCredential;
        private readonly bool m_EnableRadius;


        /// <summary>
        /// The exported properties all dereference the credential, and only this constructor
        /// creates it, so they need an instance built this way.
        /// </summary>
        public SecretServerPasswordViewController(string organization, string domain, string username, bool useRadius) : base("SecretServerPasswordViewController")
        {
            this.m_SecretServerCredential = new SecretServerCredential(organization, domain, username, string.Empty, string.Empty);
            this.m_EnableRadius = useRadius;
        }


        #region IBOutlets

        [Outlet]
        private Client.HeaderView headerView;


        [Outlet]
        private Client.Controls.RDMPasswordView pvPassword;


        [Outlet]
        private Client.Controls.RDMPasswordView pvRadiusPassword;


        /// <summary>
        /// Disposes each outlet and clears its field, so a second call skips outlets already
        /// released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }

            if (this.pvRadiusPassword != null)
            {
                this.pvRadiusPassword.Dispose();
                this.pvRadiusPassword = null;
            }

            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }
        }

        #endregion


        /// <summary>
        /// Casts the loaded view; a view of any other type throws InvalidCastException.
        /// </summary>
        new public SecretServerPasswordView View
        {
            [Preserve]
            get { return (SecretServerPasswordView)base.View; }
        }


        public SecretServerCredential Credential
        {
            [Preserve]
            get { return this.m_SecretServerCredential; }
        }


        [Export("domain")]
        public string Domain
        {
            [Preserve]
            get { return this.m_SecretServerCredential.Domain; }
            [Preserve]
            set
            {
                WillChangeValue("domain");
                this.m_SecretServerCredential.Domain = value;
                DidChangeValue("domain");
            }
        }


        [Export("openEnabled")]
        public bool OpenEnabled
        {
            // True only when the password is non-null and non-empty: null or "" gives false, while
            // "a" gives true.
            [Preserve]
            get { return !string.IsNullOrEmpty(this.Password); }
        }


        [Export("organization")]
        public string Organization
        {
            [Preserve]
            get { return this.m_SecretServerCredential.Organization; }
            [Preserve]
            set
            {
                WillChangeValue("organization");
                this.m_SecretServerCredential.Organization = value;
                DidChangeValue("organization");
            }
        }


        [Export("useRadius")]
        public bool UseRadius
        {
            // Fixed at construction with no setter, so it never raises change notifications.
            [Preserve]
            get { return this.m_EnableRadius; }
        }


        [Export("radiusPassword")]
        public string RadiusPassword
        {
            [Preserve]
            get { return this.m_SecretServerCredential.RadiusPassword; }
            [Preserve]
            set
            {
                WillChangeValue("radiusPassword");
                this.m_SecretServerCredential.RadiusPassword = value;
                DidChangeValue("radiusPassword");
            }
        }


        [Export("password")]
        public string Password
        {
            [Preserve]
            get { return this.m_SecretServerCredential.Password; }
            [Preserve]
            set
            {
                WillChangeValue("password");
                // openEnabled is derived from the password, so its change notifications are nested
                // inside the password's; without them the bound OK button would keep its old
                // enabled state.
                WillChangeValue("openEnabled");
                this.m_SecretServerCredential.Password = value;
                DidChangeValue("openEnabled");
                DidChangeValue("password");
            }
        }


        [Export("userName")]
        public string UserName
        {
            [Preserve]
            get { return this.m_SecretServerCredential.UserName; }
            [Preserve]
            set
            {
                WillChangeValue("userName");
                this.m_SecretServerCredential.UserName = value;
                DidChangeValue("userName");
            }
        }


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.headerView.Title = UIResources.FrmSecretServerPassword_WizardTitle;
            this.headerView.Image = ImageResources.CredentialSecretServerLarge;


            this.pvPassword.ShowOptionButton = false;
            this.pvPassword.ShowToggleButton = false;

            // Continuous updates push every keystroke into Password, so the OK button is enabled
            // as soon as the first character is typed.
            this.pvPassword.TextField.Bind("stringValue", this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            this.pvRadiusPassword.ShowOptionButton = false;
            this.pvRadiusPassword.ShowToggleButton = false;

            // Bound without the continuous option, so the RADIUS password reaches the credential
            // only when the field commits its value.
            this.pvRadiusPassword.TextField.Bind("stringValue", this, "radiusPassword", ObjectHelper.NSDictionaryEmpty);

            this.DialogHost.OKButton.Title = UIResources.butOpen;
            // Ties the OK button's enabled state to openEnabled, which follows Password.
            this.DialogHost.OKButton.Bind("enabled", this, "openEnabled", ObjectHelper.NSDictionaryEmpty);
        }
    }
}
