using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Helpers;

public static partial class UIHelper
{
    /// <summary>
    /// The form without an engine fills the list from the data source's engine.
    /// </summary>
    public static void LoadCredentialSessions(ComboBox combo, Connection[] connections = null, bool addPromptOnConnection = true)
    {
        LoadCredentialSessions(EngineCurrencyManager.DataSourceEngine, combo, connections, addPromptOnConnection);
    }
}
