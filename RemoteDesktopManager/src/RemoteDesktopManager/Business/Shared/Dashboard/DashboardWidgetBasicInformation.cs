using System;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    /// <summary>
    /// A dashboard widget as the customize list shows it: its kind, title, whether this data source
    /// supports it, and when it is shown.
    /// </summary>
    public class DashboardWidgetBasicInformation
    {
        public Guid ID { get; set; }

        public DashboardWidgetType DashboardWidgetType { get; set; }

        /// <summary>The widget kind as the user reads it.</summary>
        public string DashboardWidgetTypeString => Kernel.LocalizationService.GetEnumText(DashboardWidgetType);

        public bool IsSupported { get; set; }

        public string Title { get; set; }

        public DashboardWidgetVisibility Visibility { get; set; }
    }
}
