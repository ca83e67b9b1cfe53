using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define the forecolor type to use when rendering a connection in the dashboard
    /// </summary>
    public enum ConnectionForeColorStyle
    {
        Status,
        Custom,
        ChangeText,
    }

    /// <summary>
    /// Explicit numbers keep stored availability values stable.
    /// </summary>
    public enum ConnectionIsAvailable
    {
        Undefined = 0,
        Online = 1,
        Offline = 2,
        Unavailable = 3,
        Disabled,
        NotChecked,
    }

}
