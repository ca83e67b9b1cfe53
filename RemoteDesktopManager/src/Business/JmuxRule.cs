using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A target ("host:port") that a gateway tunnel's listeners without their own target may reach.
    /// </summary>
    [Serializable]
    public class JmuxRule
    {
        [DefaultValue("")]
        public string TargetFilter { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Description { get; set; } = string.Empty;
    }
}
