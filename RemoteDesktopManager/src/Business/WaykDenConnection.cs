using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a Wayk Den entry: the address of the Den server.
    /// </summary>
    [Serializable]
    public class WaykDenConnection : BaseConnection
    {
        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;
    }
}
