using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Helpers;

public static partial class UIHelper
{
    /// <summary>
    /// The credentials of the data source's engine, led by the "prompt on connection" entry.
    /// </summary>
    public static List<Connection> GetAvailableCredentials()
    {
        return GetAvailableCredentials(EngineCurrencyManager.DataSourceEngine).ToList();
    }

    /// <summary>
    /// The credentials of the user's private vault, led by the "prompt on connection" entry.
    /// </summary>
    public static List<Connection> GetAvailablePersonalCredentials()
    {
        return GetAvailableCredentials(PrivateConnectionManager.Engine).ToList();
    }
}
