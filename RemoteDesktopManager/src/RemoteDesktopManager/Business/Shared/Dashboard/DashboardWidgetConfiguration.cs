using System;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    /// <summary>How one widget of a dashboard layout is shown.</summary>
    public class DashboardWidgetConfiguration
    {
        public Guid ID { get; set; }

        public DashboardWidgetVisibility Visibility { get; set; }
    }
}
