/*
 * Declares platform values from Default at 0 to CrossPlatform at 8. A zero field reads as Default.
 */
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum ApplicationPlatform
    {
        Default,
        Windows,
        Web,
        Mac,
        Android,
        IOS,
        Linux,
        Unkown,
        CrossPlatform,
    }
}
