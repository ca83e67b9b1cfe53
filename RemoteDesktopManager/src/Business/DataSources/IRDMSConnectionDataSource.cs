/*
 * Interface for a data source that reaches a server through a web API client and holds the server
 * address, credentials, repository ID and authentication flags. It also looks up data source
 * settings and credential entry details.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public interface IRDMSConnectionDataSource
    {
        RDMSWebApiClient Client { get; }
        WebServerInfo ServerInfo { get; }
        string Server { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        string RepositoryID { get; set; }
        bool UseAzureADAuthentication { get; set; }
        bool UseWindowsAuthentication { get; set; }

        bool CanShowOffline { get; set; }

        /// <summary>
        /// Takes the repository ID as an argument instead of reading the RepositoryID property.
        /// </summary>
        DataSourceSettings GetDataSourceSettings(string repositoryID);

        CredentialEntryDetails GetCredentialEntryDetails(System.Guid connectionId);
    }
}
