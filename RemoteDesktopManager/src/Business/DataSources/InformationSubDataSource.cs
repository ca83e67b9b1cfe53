using System;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The data source's information panel as HTML: a general section, the kind's own details and the
    /// entries it holds. Kinds add their rows in <see cref="AddDetails"/> and hide the sections they replace.
    /// </summary>
    public class InformationSubDataSource : SubDataSource
    {
        protected virtual bool ShowGeneral => true;

        protected virtual bool ShowSessions => true;

        /// <summary>The database the data source reads, for database kinds.</summary>
        protected virtual string Database => (Parent as DatabaseConnectionDataSource)?.Database;

        /// <summary>The server the data source reads, for database kinds.</summary>
        protected virtual string Server => (Parent as SQLServerConnectionDataSource)?.Server;

        /// <summary>The version of the data source's database schema.</summary>
        protected int Version => Parent?.DatabaseVersion ?? 0;

        public string GetHtml()
        {
            var sb = new StringBuilder();
            if (Parent == null)
                return string.Empty;

            var offlineMode = Parent.OfflineMode;
            var offlineFilePath = OfflineManager.OfflineFileName(Parent);
            var department = Parent.Context?.User?.UserEntity?.UserProfile?.Department;

            if (ShowGeneral)
            {
                DataSourceInformationManager.AddHeader(sb, UIResources.mnuMyDataSourceInfo, "HeaderTitle");
                DataSourceInformationManager.BeginTable(sb);
                DataSourceInformationManager.AddRow(sb, UIResources.lblName, Parent.Name);
                DataSourceInformationManager.AddRow(sb, UIResources.gbDataSourceType, GetDescriptionNormalized(Parent.DataSourceType));
                DataSourceInformationManager.AddRow(sb, UIResources.lblDataSourceID, Parent.IDString?.ToUpperInvariant());
                if (!string.IsNullOrEmpty(Server))
                    DataSourceInformationManager.AddRow(sb, UIResources.lblServerUrl, Server);
                if (!string.IsNullOrEmpty(Database))
                    DataSourceInformationManager.AddRow(sb, UIResources.lblDatabase, Database);
                DataSourceInformationManager.AddRow(sb, UIResources.lblOfflineMode, GetDescriptionNormalized(offlineMode));
                DataSourceInformationManager.EndTable(sb);
            }

            AddDetails(sb, offlineMode, offlineFilePath, department);

            if (ShowSessions && Parent.Engine != null)
            {
                DataSourceInformationManager.BeginTable(sb);
                DataSourceInformationManager.AddRow(sb, UIResources.lblEntries, Parent.Engine.Stats.ItemCount.ToString(System.Globalization.CultureInfo.CurrentCulture));
                DataSourceInformationManager.EndTable(sb);
            }

            return sb.ToString();
        }

        protected virtual void AddDetails(StringBuilder sb, OfflineMode offlineMode, string offlineFilePath, string department)
        {
        }

        /// <summary>The value's display text, on one line.</summary>
        protected static string GetDescriptionNormalized<T>(T value) where T : Enum
        {
            var text = LocalizationManager.GetEnumText(value) ?? value.ToString();
            return text.Replace("\r", string.Empty).Replace("\n", " ");
        }
    }
}
