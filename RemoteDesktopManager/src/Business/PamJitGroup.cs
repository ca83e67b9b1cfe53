using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A directory group a just-in-time elevation may add the account to: its name, the name shown for it,
    /// a detail line, and its ID in the directory (a SID or an object ID).
    /// </summary>
    [Serializable]
    public class PamJitGroup
    {
        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DisplayName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Detail { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ExternalId { get; set; } = string.Empty;
    }
}
