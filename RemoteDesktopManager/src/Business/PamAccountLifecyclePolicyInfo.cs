using System;
using System.ComponentModel;
using Daldevel.Server.Managers.Pam.Enums;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The account lifecycle policy an entry follows: the default one, or the policy of that id.</summary>
    [Serializable]
    public class PamAccountLifecyclePolicyInfo
    {
        public AccountLifecyclePolicyMode PolicyMode { get; set; }

        [DefaultValue("")]
        public string PolicyID { get; set; } = string.Empty;
    }
}
