namespace Client.Views.SystemSettings;

using System;
using Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Base for system-settings pages. Save returns whether anything was stored, and here nothing is.
/// </summary>
public class BaseSystemSettingsView : Gtk.Container
{
    protected BaseSystemSettingsView(IntPtr raw) : base(raw)
    {
    }

    public virtual bool Save(DataSourceSettings dataSourceSettings)
    {
        return false;
    }
}
