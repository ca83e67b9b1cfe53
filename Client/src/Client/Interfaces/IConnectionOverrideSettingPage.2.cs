/*
 * Describes a settings page that edits a per-connection override, loading it into and saving it
 * from its controls.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Interfaces;

public interface IConnectionOverrideSettingPage : ISettingPage
{
    Connection Connection { get; set; }

    BaseConnectionOverride ConnectionOverride { get; set; }

    bool LoadConnectionInControls(BaseConnectionOverride connectionOverride);

    bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride);

    /// <summary>
    /// By default, saves the current ConnectionOverride.
    /// </summary>
    protected bool Save()
    {
        return SaveConnectionFromControls(ConnectionOverride);
    }
}
