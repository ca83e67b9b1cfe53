using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gateway to report templates and embedded resources.
    /// </summary>
    static class ReportManager
    {
        /// <summary>
        /// The user picks a report, which is then run (a cancelled choice runs none).
        /// </summary>
        internal static void SelectReport(ConnectionEngine engine = null)
        {
            Kernel.UIService.ShowSelectReport(engine)?.Execute(false, engine);
        }

        /// <summary>
        /// One descriptor of each report the program holds (every concrete ReportDescriptor with a
        /// public parameterless constructor), made anew on each access.
        /// </summary>
        internal static ReportDescriptor[] Reports => typeof(ReportDescriptor).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(ReportDescriptor)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
            .Select(t => (ReportDescriptor)Activator.CreateInstance(t))
            .ToArray();

        /// <summary>
        /// Each template property reads from the service on every access.
        /// </summary>
        internal static string ConnectionExpiredEntryReportTemplate => Kernel.ReportService.ConnectionExpiredEntryReportTemplate;

        internal static string ConnectionExpiredPassportReportTemplate => Kernel.ReportService.ConnectionExpiredPassportReportTemplate;

        internal static string ConnectionExpiredWarantyReportTemplate => Kernel.ReportService.ConnectionExpiredWarantyReportTemplate;

        internal static string ConnectionStatusReportTemplate => Kernel.ReportService.ConnectionStatusReportTemplate;

        internal static string DashboardTemplate => Kernel.ReportService.DashboardTemplate;

        /// <summary>Whether the current data source supports reports.</summary>
        internal static bool IsSupported => ConnectionManager.DataSource?.SupportReports ?? false;

        internal static string DataSourceSecurityReportTemplate => Kernel.ReportService.DataSourceSecurityReportTemplate;

        internal static string SharedConnectionLogReportTemplate => Kernel.ReportService.SharedConnectionLogReportTemplate;

        /// <summary>
        /// Looks up a Handlebars partial template by its name.
        /// </summary>
        internal static string GetHandlebarPartialTemplateByName(string partialName) => Kernel.ReportService.GetHandlebarPartialTemplateByName(partialName);

        /// <summary>
        /// Returns the content of a resource looked up by name.
        /// </summary>
        internal static string GetResourceContent(string resourceName) => Kernel.ReportService.GetResourceContent(resourceName);
    }
}
