using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The private vault service Kernel hands out: the user's private vault and its entries, kept by PrivateConnectionManager.
    /// </summary>
    public class PrivateConnectionService : IPrivateConnectionService
    {
        public string ServiceName => "PrivateConnectionService";

        public Connection[] Connections => PrivateConnectionManager.Connections;

        public Connection[] ConnectionWithSubConnections => PrivateConnectionManager.ConnectionWithSubConnections;

        public ConnectionEngine Engine => PrivateConnectionManager.Engine;

        public bool IsCurrent => PrivateConnectionManager.IsCurrent;

        public bool IsReady => PrivateConnectionManager.IsReady;

        public BaseConnectionDataSource PrivateDataSource => PrivateConnectionManager.PrivateDataSource;

        public PrivateSearchStringResult FindConnectionIDByName(PrivateVaultSearchParameter parameters) => PrivateConnectionManager.FindConnectionIDByName(parameters);

        public BaseConnectionDataSource GetPrivateDataSource(BaseConnectionDataSource dataSource) => PrivateConnectionManager.GetPrivateDataSource(dataSource);

        public bool IsSupported(BaseConnectionDataSource dataSource = null) => PrivateConnectionManager.IsSupported(dataSource);

        public void Refresh(BaseConnectionDataSource dataSource = null) => PrivateConnectionManager.Refresh(dataSource);

        public void SaveConnectionContent(string content) => PrivateConnectionManager.SaveConnectionContent(content);

        public string SelectConnectionFromList(List<string> connectionIDs) => PrivateConnectionManager.SelectConnectionFromList(connectionIDs);
    }
}
