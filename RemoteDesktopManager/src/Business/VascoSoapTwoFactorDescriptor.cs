/*
 * Describes the VascoSoap two-factor option in the same way: the constructor sets its display name
 * and type, Configure always returns true and does nothing else, and server-mode initialization
 * records the type and account name on the supplied info.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class VascoSoapTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        public VascoSoapTwoFactorDescriptor() : base()
        {
            this.Name = Daldevel.RemoteDesktopManager.Properties.BusinessResources.TwoFactorAuthenticationType_VascoSoap;
            this.AuthenticationType = TwoFactorAuthenticationType.VascoSoap;
        }

        public override bool Configure(TwoFactorInfo info, ISecurityManager manager, Guid userID)
        {
            return true;
        }

        public override void InitializeServerMode(string userName, TwoFactorInfo info, ISecurityManager manager)
        {
            if (string.IsNullOrEmpty(userName))
                return;

            // Reached only with a non-empty user name; CanConfigureLater is set on this
            // descriptor, while the type and account name go into the caller's info object.
            CanConfigureLater = true;
            info.AuthenticationType = TwoFactorAuthenticationType.VascoSoap;
            info.AccountName = userName;
        }
    }
}
