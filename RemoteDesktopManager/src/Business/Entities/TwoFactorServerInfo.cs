/*
 * Lists the two-factor methods a server offers and the one it uses by default.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class TwoFactorServerInfo
    {
        public TwoFactorServerInfo()
        {
            TwoFactorDefault = TwoFactorAuthenticationType.None;
            // Starts as None with an empty array, so calling Add on this list throws until a new
            // list is assigned.
            TwoFactorAuthenticationTypes = new TwoFactorAuthenticationType[0];
        }

        public TwoFactorAuthenticationType TwoFactorDefault { get; set; }
        public IList<TwoFactorAuthenticationType> TwoFactorAuthenticationTypes { get; set; }
    }
}
