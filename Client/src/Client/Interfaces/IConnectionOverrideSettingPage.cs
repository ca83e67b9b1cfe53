/*
 * Defines a settings page that edits a connection override and loads or saves its controls through
 * the two methods below. The default Save writes the controls into the page's current
 * ConnectionOverride.
 */
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Interfaces
{
    public interface IConnectionOverrideSettingPage : ISettingPage, IEngine
    {
        Connection Connection { get; set; }

        BaseConnectionOverride ConnectionOverride { get; set; }

        bool LoadConnectionInControls(BaseConnectionOverride connectionOverride);

        bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride);

        protected bool Save()
        {
            return SaveConnectionFromControls(ConnectionOverride);
        }
    }
}
