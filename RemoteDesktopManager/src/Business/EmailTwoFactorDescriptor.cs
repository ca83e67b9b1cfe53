using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Two-factor by a code the server sends to the user's email address; the address is the
    /// account name, which the configuring dialog sets from the user's account.
    /// </summary>
    public class EmailTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        public EmailTwoFactorDescriptor() : base()
        {
            this.Name = BusinessResources.TwoFactorAuthenticationType_Email;
            this.AuthenticationType = TwoFactorAuthenticationType.Email;
        }

        public override void InitializeServerMode(string userName, TwoFactorInfo info, ISecurityManager manager)
        {
            // A null or empty user leaves info and CanConfigureLater unchanged.
            if (string.IsNullOrEmpty(userName))
                return;

            CanConfigureLater = true;
            info.AuthenticationType = TwoFactorAuthenticationType.Email;
        }
    }
}
