/*
 * Base Gtk container for system settings pages. It wraps a native widget handle, can hold a
 * ConnectionEngine, and has a virtual Save that returns false unless a subclass overrides it.
 */
namespace Client.Views.SystemSettings;

using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

public class BaseSystemSettingsView : Gtk.Container
{
    protected BaseSystemSettingsView(IntPtr raw) : base(raw)
    {
    }

    /// <summary>
    /// Only this overload sets Engine; the raw-handle-only constructor leaves it null.
    /// </summary>
    protected BaseSystemSettingsView(ConnectionEngine engine, IntPtr raw) : base(raw)
    {
        Engine = engine;
    }

    public ConnectionEngine Engine { get; private set; }

    public virtual bool Save(DataSourceSettings dataSourceSettings)
    {
        return false;
    }
}
