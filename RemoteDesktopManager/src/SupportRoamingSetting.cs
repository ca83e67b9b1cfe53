using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The user settings a data source can keep on the server (bit flags).
    /// </summary>
    [Flags]
    public enum SupportRoamingSetting
    {
        None = 0,
        Folder = 1,
        Repository = 2,
        Preferences = 4,
        Favorites = 8,
        RoamingSetting = 16,
        ForceToFile = 32,
        AllSettings = Folder | Repository | Preferences | Favorites | RoamingSetting,
    }
}
