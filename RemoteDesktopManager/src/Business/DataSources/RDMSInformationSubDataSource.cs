/*
 * Builds the details section of an information view for a data source reached through a web API
 * client, appending rows to a shared StringBuilder. AddDetails reads everything from Parent as an
 * RDMSConnectionDataSource and writes nothing unless that cast succeeds and an engine is present.
 * It writes a header and then a table: identity rows, version and login rows when login data
 * exists, and a breakdown of offline settings.
 */
using System.Globalization;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class RDMSInformationSubDataSource : InformationSubDataSource
	{
		protected override void AddDetails(StringBuilder sb, OfflineMode offlineMode, string offlineFilePath, string department)
		{
			var connectionDataSource = Parent as RDMSConnectionDataSource;
			var engine = connectionDataSource?.Engine;
			// Returning here comes before the header, so the builder is left untouched when Parent
			// is another type or has no engine.
			if (engine == null) return;

			var dataSourceInfo = connectionDataSource.Client.GetDataSourceInfo();

			DataSourceInformationManager.AddHeader(sb, UIResources.mnuMyDataSourceInfo, "HeaderTitle");
			// Every AddRow call below must stay between this BeginTable and the EndTable at the
			// end.
			DataSourceInformationManager.BeginTable(sb, null, "Container", "title", null);
			DataSourceInformationManager.AddRow(sb, UIResources.lblName, dataSourceInfo.Name);
			DataSourceInformationManager.AddRow(sb, UIResources.lblDescription, dataSourceInfo.Description);
			DataSourceInformationManager.AddRow(sb, UIResources.lblServerUrl, connectionDataSource.Server);
			DataSourceInformationManager.AddRow(sb, UIResources.gbDataSourceType, LocalizationManager.GetEnumText(connectionDataSource.DataSourceType));
			DataSourceInformationManager.AddRow(sb, UIResources.lblDataSourceID, connectionDataSource.IDString.ToUpperInvariant());
			DataSourceInformationManager.AddRow(sb, UIResources.lblDatabaseID, connectionDataSource.DBID.ToUpperInvariant());
			DataSourceInformationManager.AddRow(sb, UIResources.lblServiceType, "WebApi");

			// Version rows need LoginInfo. The invariant culture keeps the database version free
			// of locale formatting, so a DatabaseVersion of 5 shows as "v1.5".
			if (connectionDataSource.LoginInfo != null)
			{
				DataSourceInformationManager.AddRow(sb, UIResources.lblServer, connectionDataSource.ServerInfo.Version);
				DataSourceInformationManager.AddRow(sb, UIResources.lblDatabase, "v1." + connectionDataSource.LoginInfo.DatabaseVersion.ToString(CultureInfo.InvariantCulture));
			}

			if (connectionDataSource.LoginInfo?.User != null)
				DataSourceInformationManager.AddRow(sb, UIResources.lblLoginType, connectionDataSource.LoginInfo.User.UserSecurity.ServerUserTypeString);

			// This row carries the effective offline mode, the formatted size of the offline file
			// and its path.
			DataSourceInformationManager.AddRow(sb, UIResources.lblOfflineMode, LocalizationManager.GetEnumText(offlineMode), FormatManager.FormatFileSize(OfflineManager.OfflineFileSize(Parent)), offlineFilePath);

			// Prefixing both label and value with four non-breaking spaces makes the following
			// rows render as nested under the offline mode row.
			var indent = "&nbsp;&nbsp;&nbsp;&nbsp;";
			DataSourceInformationManager.AddRow(sb, indent + UIResources.lblGroupPolicySettings, indent + LocalizationManager.GetEnumText(PolicyManager.Policy.OfflineMode));
			DataSourceInformationManager.AddRow(sb, indent + UIResources.lblDataSourceSettings, indent + LocalizationManager.GetEnumText(Context.DataSourceSettings.OfflineMode));
			DataSourceInformationManager.AddRow(sb, indent + UIResources.lblUserSettings, indent + LocalizationManager.GetEnumText(Context.CustomSecurity.OfflineMode));

			// For UsePolicy or Unspecified, the caching mode is shown in place of the offline
			// mode.
			if (Parent.OfflineMode == OfflineMode.UsePolicy || Parent.OfflineMode == OfflineMode.Unspecified)
				DataSourceInformationManager.AddRow(sb, indent + UIResources.lblDataSourceConfig, indent + LocalizationManager.GetEnumText(Parent.CachingMode));
			else
				DataSourceInformationManager.AddRow(sb, indent + UIResources.lblDataSourceConfig, indent + LocalizationManager.GetEnumText(Parent.OfflineMode));

			// A missing repository counts as allowing offline. Only an existing repository whose
			// IsAllowedOffline is false shows as disabled.
			var isAllowOffline = engine.Repository == null || engine.Repository.IsAllowedOffline ? UIResources.lblAllowOffline : BusinessResources.OfflineMode_Disabled;
			DataSourceInformationManager.AddRow(sb, indent + UIResources.lblVault, indent + isAllowOffline);
			DataSourceInformationManager.AddRow(sb, UIResources.lblVault, RepositoryManager.RepositoryName);
			DataSourceInformationManager.EndTable(sb);
		}
	}
}
