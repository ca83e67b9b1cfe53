/*
 * Describes the password analyzer report: the constructor sets the base descriptor's identifier,
 * report type, localized name, icon name and generic category.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordAnalyzerReportDescriptor : ReportDescriptor
    {
        /// <summary>
        /// The constructor parses this with new Guid, which throws on a malformed string. Changing
        /// the value changes the report's identity.
        /// </summary>
        public const string REPORT_ID = "E3CF99F5-1027-47A5-9760-3EDDF4D196A6";

        public PasswordAnalyzerReportDescriptor()
        {
            this.ReportID = new Guid(REPORT_ID);

            this.ReportType = ReportType.PasswordAnalyzer;
            this.Name = BusinessResources.ReportType_PasswordAnalyzer;
            this.SvgName = SvgNames.PasswordAnalyser;
            this.Category = ReportCategory.Generic;
        }
    }
}
