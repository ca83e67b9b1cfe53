/*
 * Describes the entry security analyzer report as an administrator-category security report with a
 * fixed identifier. It is shown only when the current engine's security layer reports support for
 * the analyzer.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class EntrySecurityAnalyzerReportDescriptor : ReportDescriptor
    {
        /// <summary>
        /// Public constant, so other code can compare report IDs against the same value that the
        /// constructor parses into the Guid.
        /// </summary>
        public const string REPORT_ID = "E3CF99F5-1027-47A5-9760-3EDDF4D196A6";
        
        public EntrySecurityAnalyzerReportDescriptor()
        {
            this.ReportID = new Guid(REPORT_ID);
            this.ReportType = ReportType.SecurityReport;
            this.Name = BusinessResources.ReportType_PasswordAnalyzer;
            this.SvgName = SvgNames.EntrySecurityAnalyzer;
            this.Category = ReportCategory.Administrator;
        }
        public override bool IsVisible()
        {
            return CurrentEngine.Security.SupportEntrySecurityAnalyzer();
        }
    }
}
