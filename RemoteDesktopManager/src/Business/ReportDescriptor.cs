/*
 * Holds the output of running a report: the produced content, the parameters used, and the
 * descriptor that produced it.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ReportParameterInfo
    {
        public ReportParameterInfo()
        {
            
        }
    }

    public class ReportResult
    {
        public String Content { get; private set; }
        public ReportParameterInfo Parameters { get; private set; }
        public ReportDescriptor Report { get; private set; }
        /// <summary>
        /// Read from Report on each access rather than stored, so it tracks the descriptor's
        /// current title and throws if Report is null.
        /// </summary>
        public String Title => Report.Title;

        public ReportResult(ReportDescriptor report, String content, ReportParameterInfo parameters)
        {
            this.Report = report;
            this.Content = content;
            this.Parameters = parameters;
        }
    }

}
