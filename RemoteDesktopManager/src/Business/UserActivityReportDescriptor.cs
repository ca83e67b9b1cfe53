/*
 * Builds an HTML report of one user's connection activity log. GetData first shows an options
 * dialog for LoggedUserName and keeps the returned filter in logFilter. It uses that filter to
 * load the logs, and Generate later uses it to format the start and end dates. Generate flattens
 * each log item into thirteen strings, matched to thirteen column labels, and renders them through
 * a Handlebars template. Cancelling the dialog makes GetData return null, and Generate turns that
 * into an empty result.
 */
using System;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using HandlebarsDotNet;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class UserActivityReportDescriptor : LogReportDescriptor
    {
		/// <summary>
		/// Holds the last loaded log items. Each GetData call that gets a filter replaces it.
		/// </summary>
		public SortableBindingList<ConnectionActivityLogReportItem> dataTable { get; set; }

        /// <summary>
        /// Assigned only in GetData. Generate reads its DateKind, so it must be set before Generate
        /// receives non-null data.
        /// </summary>
        private LogFilter logFilter;
       

        public UserActivityReportDescriptor()
        {
			ReportID = new Guid("{6937020D-F247-4D05-8F85-62373EAADAB8}");
			ReportType = ReportType.UserActivity;
            Name = BusinessResources.ReportType_UserActivity;
            SvgName = SvgNames.SharedLog;
            Category = ReportCategory.Activity;
            CssName = "ReportAutoWrapCss";
            IsSecuritySupported = true;
        }

       
        public override bool IsVisible()
        {
            // Requires a ready connection, an administrator, an online engine and a data source
            // whose security layer is supported.
            return ConnectionManager.IsReady && CurrentEngine.Context.IsAdministrator && !CurrentEngine.IsOffline &&
                CurrentEngine.DataSource.Security.IsSupported;
        }

        public string FullName { get; set; }

        public string LoggedUserName { get; set; }

        /// <summary>
        /// With FullName empty and LoggedUserName "jdoe", the title ends in " - jdoe". With
        /// FullName "Help Desk" it ends in " - Help Desk (jdoe)".
        /// </summary>
        public override string Title => BusinessResources.ReportType_UserActivity + " - " + (string.IsNullOrEmpty(FullName) ? LoggedUserName : FullName + " (" + LoggedUserName + ")");

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {

            if (data == null)
            {
                return new ReportResult(this, null, parameter);
            }

            // This direct cast throws InvalidCastException for any other non-null type. GetData
            // supplies exactly this list type.
            var records = (SortableBindingList<Entities.ConnectionActivityLogReportItem>)data;
            StringBuilder stringBuilder = new StringBuilder();
            var compiler = Handlebars.Create();
            HtmlAssetManager.RegisterExternalCss(compiler, "cssText", GetCssText(GetHtmlStyle(), ReportID, true));
            compiler.RegisterTemplate("image", GetSvgIcon());
            var s = ReportService.GetResourceContent(ReportService.UserActivityReportTemplate);
            var result = compiler.Compile(s);



            // Cell order must match the status labels below, one label per cell. GroupName gets a
            // leading backslash, so a folder Servers shows as \Servers. Both date columns are
            // formatted with the DateKind chosen in the dialog.
            var datatable = (from row in records
                             select new[]
                                    {
                                                 $"\\{row.GetLogPropertyToString("GroupName") }",
                                                row.GetLogPropertyToString("ConnectionName"),
                                                row.GetLogPropertyToString("Message"),
                                                row.GetLogPropertyToString("Prompt"),
                                                row.GetLogPropertyToString("ClosePrompt"),
                                                row.GetLogPropertyToString("StartDateTime", logFilter.DateKind),
                                                row.GetLogPropertyToString("EndDateTime", logFilter.DateKind),
                                                row.GetLogPropertyToString("ActiveTime"),
                                                row.GetLogPropertyToString("Duration"),
                                                row.GetLogPropertyToString("Username"),
                                                row.GetLogPropertyToString("LoggedUserName"),
                                                row.GetLogPropertyToString("MachineName"),
                                                row.GetLogPropertyToString("ConnectionTypeName")
                                    }).ToArray();

            // These property names are what the compiled template binds to. nodata carries the
            // no-data label.
            var data2 = new
            {
                title = Title,
                header = UIResources.gbReport,
                note = ApplicationManager.Descriptor.ApplicationTag,
                status = new[]
                         {UIResources.lblFolder, UIResources.lblConnection, UIResources.lblMessage, UIResources.lblOnOpenComment, UIResources.lblOnCloseComment, 
                             UIResources.gbLogDate, UIResources.gbEndDate, UIResources.lblActiveTime, UIResources.lblDuration,  UIResources.lblMachineUser, 
                             UIResources.lblUser, UIResources.lblMachine, UIResources.lblConnectionType},
                data = datatable,
                nodata = UIResources.lblNoDataToDisplay
            };
            var html = result(data2);
            stringBuilder.Append(html);
         
            return new ReportResult(this, stringBuilder.ToString(), parameter);
        }

        protected override object GetData(ReportParameterInfo parameter)
        {
            // A null return ends the run here, so logFilter and dataTable keep their previous
            // values.
            var r = UIService.ShowUserActivityReportOptions(LoggedUserName);

            if (r == null)
            {
                return null;
            }

            this.logFilter = r;

            // GetLogs applies the chosen filter. The entries are converted to report items,
            // wrapped in a sortable list, stored on dataTable and returned as the report data.
            dataTable = new SortableBindingList<ConnectionActivityLogReportItem>(GetLogs(this.logFilter).ToConnectionActivityLogReportItems());

            return this.dataTable;


        }
    }
}
