using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The reports' templates: each is a Handlebars template the core holds as a resource
    /// (Daldevel.RemoteDesktopManager.Resources.Reports.NAME.hbs, read by its manifest name). The reports whose models
    /// have the same fields share one (the passport and warranty expiry reports; the shared and user activity logs).
    /// The templates the report list's reports read are written (with the security report's partials, by their names);
    /// the other names (the administration dashboard's among them) lead to no resource.
    /// </summary>
    public class ReportService : IReportService
    {
        private const string Prefix = "Daldevel.RemoteDesktopManager.Resources.Reports.";

        public string ServiceName => "ReportService";

        public string ConnectionExpiredEntryReportTemplate => Prefix + "ConnectionExpiredEntryReport.hbs";

        public string ConnectionExpiredPassportReportTemplate => Prefix + "ConnectionExpiredDateReport.hbs";

        public string ConnectionExpiredSoftwareReportTemplate => Prefix + "ConnectionExpiredSoftwareReport.hbs";

        public string ConnectionExpiredWarantyReportTemplate => Prefix + "ConnectionExpiredDateReport.hbs";

        public string ConnectionInformationReportTemplate => Prefix + "ConnectionInformationReport.hbs";

        public string ConnectionReportTemplate => Prefix + "ConnectionReport.hbs";

        public string ConnectionStatusReportTemplate => Prefix + "ConnectionStatusReport.hbs";

        public string ConnectionValidityReportTemplate => Prefix + "ConnectionValidityReport.hbs";

        public string CredentialEntryUsageReportTemplate => Prefix + "CredentialEntryUsageReport.hbs";

        public string DashboardTemplate => Prefix + "Dashboard.hbs";

        public string DataSourceSecurityReportTemplate => Prefix + "DataSourceSecurityReport.hbs";

        public string LastUsageLogReportTemplate => Prefix + "LastUsageLogReport.hbs";

        public string NonDefaultPermissionReportTemplate => Prefix + "NonDefaultPermissionReport.hbs";

        public string ReportToolReportTemplate => Prefix + "ReportToolReport.hbs";

        public string RoleReportTemplate => Prefix + "RoleReport.hbs";

        public string SharedConnectionLogReportTemplate => Prefix + "LogReport.hbs";

        public string SoftwareLicenseReportTemplate => Prefix + "SoftwareLicenseReport.hbs";

        public string SQLPermissionReportTemplate => Prefix + "SQLPermissionReport.hbs";

        public string TemporaryAccessRequestsReportTemplate => Prefix + "TemporaryAccessRequestsReport.hbs";

        public string UserActivityReportTemplate => Prefix + "LogReport.hbs";

        public string UserReportTemplate => Prefix + "UserReport.hbs";

        public string UserRepositoryReportTemplate => Prefix + "UserRepositoryReport.hbs";

        public string VPNEntryUsageReportTemplate => Prefix + "VPNEntryUsageReport.hbs";

        public string GetHandlebarPartialTemplateByName(string partialName) => GetResourceContent(Prefix + partialName + ".hbs");

        /// <summary>
        /// No option of this version holds a report's own styles: none.
        /// </summary>
        public string GetOptionReportCSS(Guid reportID) => string.Empty;

        public ReportDescriptor GetReportDescriptor(Guid reportID) => ReportManager.Reports.FirstOrDefault(r => r.ReportID == reportID);

        public string GetResourceContent(string resourceName) => ManifestManager.GetText(resourceName);
    }
}
