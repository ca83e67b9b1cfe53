/*
 * A settings page bound to a Connection that can also save into another Connection.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Interfaces
{
    public interface IConnectionSettingPage : ISettingPage
    {
        Connection Connection { get; set; }

        bool SaveInConnection(Connection connectionToSave);
    }
}
