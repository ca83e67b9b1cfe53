/*
 * Declares the report service: a template string for each kind of report, from expired entries,
 * licences and warranties to permissions, usage logs and user activity. It also looks up Handlebar
 * partial templates by name and resource content by resource name. By report Guid, it gives a
 * report's descriptor and option CSS.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IReportService : IService
    {
        string ConnectionExpiredEntryReportTemplate { get; }

        string ConnectionExpiredPassportReportTemplate { get; }

        string ConnectionExpiredSoftwareReportTemplate { get; }

        string ConnectionExpiredWarantyReportTemplate { get; }

        string ConnectionInformationReportTemplate { get; }

        string ConnectionReportTemplate { get; }

        string ConnectionStatusReportTemplate { get; }

        string ConnectionValidityReportTemplate { get; }

        string CredentialEntryUsageReportTemplate { get; }

        string DashboardTemplate { get; }

        string DataSourceSecurityReportTemplate { get; }

        string LastUsageLogReportTemplate { get; }

        string NonDefaultPermissionReportTemplate { get; }

        string ReportToolReportTemplate { get; }

        string RoleReportTemplate { get; }

        string SharedConnectionLogReportTemplate { get; }

        string SoftwareLicenseReportTemplate { get; }

        string SQLPermissionReportTemplate { get; }

        string TemporaryAccessRequestsReportTemplate { get; }

        string UserActivityReportTemplate { get; }

        string UserReportTemplate { get; }

        string UserRepositoryReportTemplate { get; }

        string VPNEntryUsageReportTemplate { get; }

        /// <summary>
        /// Looks a partial up by name, apart from the fixed template properties above.
        /// </summary>
        string GetHandlebarPartialTemplateByName(string partialName);

        /// <summary>
        /// Keyed by the same report Guid as GetReportDescriptor; returns stylesheet text for that
        /// report's options.
        /// </summary>
        string GetOptionReportCSS(Guid reportID);

        ReportDescriptor GetReportDescriptor(Guid reportID);

        string GetResourceContent(string resourceName);
    }
}
