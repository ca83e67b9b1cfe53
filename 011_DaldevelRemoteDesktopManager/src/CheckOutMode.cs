using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum CheckOutMode
    {
        Default,
        [Description("Not supported")]
        NotSupported,
        Automatic,
        Manual,
        Inherited,
        Optional,
    }
}
