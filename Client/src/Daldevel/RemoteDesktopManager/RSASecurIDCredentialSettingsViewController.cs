/*
 * Edits the RSA SecurID credential of an entry. The PIN field is bound directly to the model's
 * credentials object, so edits land there as they are typed. OnBeforeOKClick requires a username
 * unless the user's account settings are used, and blanks the entry-level values when they are.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Client.Enums;
using static Client.Resources;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RSASecurIDCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof(RSASecurIDCredentialResolverConnectionTypeDescriptor))]
    public class RSASecurIDCredentialSettingsViewController : BaseSettingsViewController
    {
        [Outlet]
        private RDMPasswordView pvPin { get; set; }

        public RSASecurIDCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RSASecurIDCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public RSASecurIDCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, AppKitConstants.NibName, NSBundle.MainBundle)
        {
        }

        public new RSASecurIDCredentialSettingsView View => (RSASecurIDCredentialSettingsView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Both bindings target ConnectionModel.Credentials rather than this controller, so
            // each keystroke writes straight into the credentials.
            this.pvPin.TextField.Bind(AppKitConstants.Value, ConnectionModel.Credentials, ConnectionModelRSASecurIDUserPin, new NSDictionary(AppKitConstants.ContinuouslyUpdatesValue, true));
            // Hidden is bound through the negate transformer, so the PIN view shows only while the
            // bound value is true.
            this.pvPin.Bind(AppKitConstants.Hidden, ConnectionModel.Credentials, ConnectionModelRSASecurIDUserPasswordView, new NSDictionary(AppKitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));

            this.pvPin.ShowToggleButton = true;
            this.pvPin.ShowOptionButton = false;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // A username is required only when the entry does not use the account settings; the
            // PIN is never checked.
            if (!this.ConnectionModel.Credentials.RSASecurIDUseMyAccountSettings)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.RSASecurIDUsername))
                {
                    var ret = UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);

                    return false;
                }
            }

            // With account settings in use, the entry-level username and PIN are blanked rather
            // than kept alongside them.
            if (ConnectionModel.Credentials.RSASecurIDUseMyAccountSettings)
            {
                ConnectionModel.Credentials.RSASecurIDUsername = string.Empty;
                ConnectionModel.Credentials.RSASecurIDPin = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Disposes the PIN view outlet and clears the reference; a later call finds null and does
        /// nothing.
        /// </summary>
        private void __UIBinding()
        {
            if (this.pvPin != null)
            {
                this.pvPin.Dispose();
                this.pvPin = null;
            }
        }
    }
}
