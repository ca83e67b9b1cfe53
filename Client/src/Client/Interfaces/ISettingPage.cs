/*
 * Base setting page contract, extending IEngine and adding a Save method returning bool.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Interfaces
{
    public interface ISettingPage : IEngine
    {
        bool Save();
    }
}
