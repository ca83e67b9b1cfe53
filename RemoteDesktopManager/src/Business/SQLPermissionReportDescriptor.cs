/*
 * Builds an HTML report of the SQL permissions held by one user. GetData asks the current data
 * source's security layer for the permissions of UserName. Generate turns the returned entity into
 * two sorted tables, one of object grants and one of role memberships, and renders them with a
 * Handlebars template. FullName and UserName must be set before the report runs, because the title
 * and the query both read them.
 */
using System;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using HandlebarsDotNet;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SQLPermissionReportDescriptor : LogReportDescriptor
    {
        public SQLPermissionReportDescriptor()
        {
            // The same ReportID is passed to GetCssText in Generate when the report's styles are
            // built.
            ReportID = new Guid("{65690bfb-3f4a-4804-b2e4-87cb95e472f7}");
            ReportType = ReportType.SQLPermissions;
            Name = BusinessResources.ReportType_SQLPermission;
            SvgName = SvgNames.SQLPermission;
            Category = ReportCategory.Database;
            CssName = "ReportAutoWrapCss";
            IsSecuritySupported = false;
        }

        public override bool IsVisible()
        {
            // Always false, so the report never passes a visibility check and depends on FullName
            // and UserName being set by whoever runs it.
            return false;
        }

        public string FullName { get; set; }

        /// <summary>
        /// With FullName "Sales Admin" and UserName "sadmin", the title reads the
        /// gbSQLPermissionReport text followed by " - Sales Admin (sadmin)".
        /// </summary>
        public override string Title => $"{UIResources.gbSQLPermissionReport} - {FullName} ({UserName})";

        public string UserName { get; set; }

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {

            // Null data and data that is not an SQLPermissionEntity both give a result with no
            // content instead of an exception.
            if (data == null)
            {
                return new ReportResult(this, null, parameter);
            }

            var result = data as SQLPermissionEntity;
            if (result == null)
            {
                return new ReportResult(this, null, parameter);
            }


            var sql = new SortableBindingList<SQLPermissionGrantEntity>(result.Grants);
            var rat = new SortableBindingList<SQLPermissionRoleEntity>(result.Roles);

            StringBuilder stringBuilder = new StringBuilder();
            var compiler = Handlebars.Create();


            // CSS, font and the SVG icon are registered on this compiler instance under fixed
            // names before the template is compiled, so that the template can refer to them.
            HtmlAssetManager.RegisterExternalCss(compiler, "cssText", GetCssText(GetHtmlStyle(), ReportID, true));
            string format2 = HtmlAssetManager.GetOpenSansCssFont(true);
            HtmlAssetManager.RegisterExternalFont(compiler, "fontText", format2);
 
            compiler.RegisterTemplate("image", GetSvgIcon());
            var s = ReportManager.GetResourceContent(ReportService.SQLPermissionReportTemplate);
            var result1 = compiler.Compile(s);



            // Grants are ordered by object, then permission, then state, so all rows for one
            // object sit together. Each row then becomes six strings in the same order as the
            // header1 labels.
            var headerSortedList = (from t in sql
                                    orderby t.DatabaseObject, t.Permission, t.State
                                    select t).ToArray();

            var datasql = (from row in headerSortedList
                           select new[]
                                                {
                                                        row.Username,
                                                        row.DatabaseObject,
                                                        row.Permission,
                                                        row.State,
                                                        row.Statement,
                                                        row.ReverseStatement
                                                }).ToArray();

            var list = rat;
            var headerSortedList6 = (from t in list
                                     orderby t.Role
                                     select t).ToArray();

            // Each role row becomes two cells, role then user name, matching the order of the
            // status labels.
            var datarat = (from row in headerSortedList6
                           select new[]
                                                {
                                                                        row.Role,
                                                                        row.Username
                                                }).ToArray();

            // The property names of this anonymous object are what the compiled template binds to.
            // roleVisible is false when Roles is null or empty.
            var data2 = new
            {
                title = Title,
                header = UIResources.gbReport,
                note = ApplicationManager.Descriptor.ApplicationTag,


                roleVisible = !ArrayUtils.IsNullOrEmpty(result.Roles),
                imageIcon = ImageResources.GetSvgRaw(SvgNames.SQLPermission, Managers.ImagePaletteType.Red),

                status = new[]
                          {UIResources.lblRole, UIResources.lblUserName},

                roddata = datarat,


                iconcheck = ImageResources.GetSvgRaw(SvgNames.SQLPermission, Managers.ImagePaletteType.Red),
                header1 = new[]
                          {
                              UIResources.lblUserName, UIResources.lblObject, UIResources.lblPermission,
                              UIResources.lblState, UIResources.lblGrantDeny, UIResources.lblRevoke
                          },
                data = datasql,

                nodata =  UIResources.lblNoDataToDisplay
            };

            // Applying the compiled template to data2 produces the whole HTML page, which becomes
            // the report content.
            var html = result1(data2);
            stringBuilder.Append(html);
         
            return new ReportResult(this, stringBuilder.ToString(), parameter);
        }

        protected override object GetData(ReportParameterInfo parameter)
        {
            // A null result from this query reaches Generate as data and produces an empty report.
            return ConnectionManager.DataSource.Security.GetSQLPermissionsForUser(UserName);
        }
    }
}
