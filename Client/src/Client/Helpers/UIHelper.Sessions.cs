using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Helpers;

public static partial class UIHelper
{
    /// <summary>
    /// The form without an engine lists the data source engine's contacts, then the global ones; with no
    /// filter every contact type is listed.
    /// </summary>
    public static void LoadContactSessions(ComboBox combo, Connection[] connections = null, ContactConnectionType? filter = null)
    {
        var engine = EngineCurrencyManager.DataSourceEngine;
        if (filter.HasValue)
        {
            LoadContactSessions(combo, engine, connections, filter.Value);
            return;
        }

        if (!(combo?.Model is ListStore store))
            return;

        store.Clear();
        foreach (var c in (connections ?? engine.Contacts).Concat(EngineCurrencyManager.GlobalEngine.GlobalContacts ?? Array.Empty<Connection>()))
        {
            store.AppendValues(c.GetNameFull(engine), c);
        }
    }

    /// <summary>
    /// The form without an engine names the entries as the data source engine does.
    /// </summary>
    public static void LoadRDPSessions(ComboBox combo, Connection[] connections = null)
    {
        LoadRDPSessions(EngineCurrencyManager.DataSourceEngine, combo, connections);
    }
}
