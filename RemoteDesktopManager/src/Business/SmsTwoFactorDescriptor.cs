using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Two-factor by a code the server sends by text message to the user's cell phone.
    /// </summary>
    public class SmsTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        public SmsTwoFactorDescriptor() : base()
        {
            this.Name = BusinessResources.TwoFactorAuthenticationType_Sms;
            this.AuthenticationType = TwoFactorAuthenticationType.Sms;
        }

        /// <summary>
        /// The cell phone of the user being configured; set before InitializeServerMode, which
        /// records it as the account name.
        /// </summary>
        public static string CellPhone { get; set; }

        public override void InitializeServerMode(string userName, TwoFactorInfo info, ISecurityManager manager)
        {
            if (string.IsNullOrEmpty(userName))
                return;

            CanConfigureLater = true;
            info.AuthenticationType = TwoFactorAuthenticationType.Sms;
            info.AccountName = CellPhone;
        }
    }
}
