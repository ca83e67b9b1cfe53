using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define which compression to use for the desktop connection
    /// </summary>
    public enum CompressionLevel
    {        
        /// <summary>
        /// Default is -1 so RDP4 starts at 0.
        /// </summary>
        [Description("Default")]
        Default = -1,

        [Description("RDP 4.0")]
        RDP4,

        [Description("RDP 5.0")]
        RDP5,

        [Description("RDP 6.0")]
        RDP6,

        [Description("RDP 6.1")]
        RDP61,

        [Description("RDP 8.0")]
        RDP8,
        Optimal,
    }
}
