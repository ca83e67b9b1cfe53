using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using HandlebarsDotNet;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The data source's shared connection log: every user's connection activity, rendered with the
    /// report service's shared connection log template.
    /// </summary>
    public class SharedConnectionLogReportDescriptor : LogReportDescriptor
    {
        private readonly LogFilter logFilter = new LogFilter();

        public SharedConnectionLogReportDescriptor()
        {
            ReportID = new Guid("{0C1A7E52-3B8D-4F2A-9E61-5D47A2B8C913}");
            ReportType = ReportType.SharedConnectionLog;
            Name = BusinessResources.ReportType_SharedConnectionLog;
            SvgName = SvgNames.SharedLog;
            Category = ReportCategory.Activity;
            CssName = "ReportAutoWrapCss";
            IsSecuritySupported = true;
        }

        /// <summary>
        /// Needs a ready, online connection to a data source that keeps last usage logs.
        /// </summary>
        public override bool IsVisible()
        {
            return ConnectionManager.IsReady && !CurrentEngine.IsOffline && CurrentEngine.DataSource.SupportLastUsageLogs;
        }

        protected override object GetData(ReportParameterInfo parameter)
        {
            var logs = GetLogs(this.logFilter);

            return logs == null ? null : new SortableBindingList<ConnectionActivityLogReportItem>(logs.ToConnectionActivityLogReportItems());
        }

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            // Null means the log could not be read; an empty result is returned instead of a page.
            if (data == null)
            {
                return new ReportResult(this, null, parameter);
            }

            var records = (SortableBindingList<ConnectionActivityLogReportItem>)data;
            var compiler = Handlebars.Create();
            HtmlAssetManager.RegisterExternalCss(compiler, "cssText", GetCssText(GetHtmlStyle(), ReportID, true));
            compiler.RegisterTemplate("image", GetSvgIcon());
            var template = compiler.Compile(ReportService.GetResourceContent(ReportManager.SharedConnectionLogReportTemplate));

            var rows = (from row in records
                        select new[]
                               {
                                   $"\\{row.GetLogPropertyToString("GroupName")}",
                                   row.GetLogPropertyToString("ConnectionName"),
                                   row.GetLogPropertyToString("Message"),
                                   row.GetLogPropertyToString("StartDateTime", this.logFilter.DateKind),
                                   row.GetLogPropertyToString("EndDateTime", this.logFilter.DateKind),
                                   row.GetLogPropertyToString("Duration"),
                                   row.GetLogPropertyToString("LoggedUserName"),
                                   row.GetLogPropertyToString("MachineName"),
                                   row.GetLogPropertyToString("ConnectionTypeName")
                               }).ToArray();

            // The headers in status must match the row cells in order.
            var html = template(new
            {
                title = Title,
                header = UIResources.gbReport,
                note = ApplicationManager.Descriptor.ApplicationTag,
                status = new[]
                         {UIResources.lblFolder, UIResources.lblConnection, UIResources.lblMessage, UIResources.gbLogDate, UIResources.gbEndDate,
                             UIResources.lblDuration, UIResources.lblUser, UIResources.lblMachine, UIResources.lblConnectionType},
                data = rows,
                nodata = UIResources.lblNoDataToDisplay
            });

            return new ReportResult(this, html, parameter);
        }
    }
}
