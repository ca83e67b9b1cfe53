using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define how the connection will be displayed
    /// </summary>
    [SharedModel]
    public enum ConnectionDisplayMode
    {
        /// <summary>
        /// Default comes after External and Embedded, so it is not zero.
        /// </summary>
        [Description("External")]
        External,

        [Description("Embedded")]
        Embedded,

        [Description("Default")]
        Default,

        Unknown,

        [Description("Undocked")]
        Undocked
    }
}
