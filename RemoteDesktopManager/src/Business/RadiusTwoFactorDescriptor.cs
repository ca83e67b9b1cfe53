/*
 * Describes the RADIUS two-factor option: the constructor sets its display name and type from
 * resources, Configure always returns true without doing any work, and server-mode initialization
 * tags the caller's info as RADIUS under the supplied user name.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RadiusTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        public RadiusTwoFactorDescriptor() : base()
        {
            this.Name = Daldevel.RemoteDesktopManager.Properties.BusinessResources.TwoFactorAuthenticationType_Radius;
            this.AuthenticationType = TwoFactorAuthenticationType.Radius;
        }

        public override bool Configure(TwoFactorInfo info, ISecurityManager manager, Guid userID)
        {
            return true;
        }

        public override void InitializeServerMode(string userName, TwoFactorInfo info, ISecurityManager manager)
        {
            // A null or empty user name returns early, so neither the info object nor
            // CanConfigureLater changes.
            if (string.IsNullOrEmpty(userName))
                return;

            CanConfigureLater = true;
            info.AuthenticationType = TwoFactorAuthenticationType.Radius;
            info.AccountName = userName;
        }
    }
}
