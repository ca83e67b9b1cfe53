using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// Marks an option that no settings page edits; the hidden settings pane lists the options
    /// that carry it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NoUIOptionAttribute : Attribute
    {
    }
}
