using System;
using System.ComponentModel;
using Daldevel.Server.Managers.Pam.Enums;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The checkout policy a PAM provider follows: the default one, its parent's, or the policy of that id.</summary>
    [Serializable]
    public class PamCheckoutPolicyInfo
    {
        public CheckoutPolicyMode PolicyMode { get; set; }

        [DefaultValue("")]
        public string PolicyID { get; set; } = string.Empty;
    }
}
