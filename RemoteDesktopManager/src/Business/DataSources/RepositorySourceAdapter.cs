/*
 * Presents one repository of a connection engine's data source as a connection data source. It
 * gives the repository its own name and a security provider key built from the data source ID and
 * the repository ID, and forwards reads, saves and deletes to the engine's data source.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RepositorySourceAdapter : IConnectionDataSource
    {
        private readonly ConnectionEngine engine;

        public RepositorySourceAdapter(ConnectionEngine engine, Guid repositoryID, string name)
        {
            this.engine = engine;
            this.Name = name;
            this.SecurityProviderKey = $"{engine.DataSource.ID}-{repositoryID}";
            this.RepositoryID = repositoryID;
        }

        public IConnectionEngine Engine => engine;

        /// <summary>
        /// Reads and writes the ID of the engine's data source, so setting it changes the
        /// underlying data source and not just this adapter.
        /// </summary>
        public Guid ID { get => engine.DataSource.ID; set => engine.DataSource.ID = value; }

        public string Name { get; set; }

        public Guid RepositoryID { get; private set; }

        public string SecurityProviderClientConfiguration { get; set; }

        public string SecurityProviderKey { get; private set; }

        public Connection[] GetConnections() => ((IConnectionDataSource)engine.DataSource).GetConnections();

        public bool? SaveConnection(Connection connection) => engine.DataSource.SaveConnection(connection, engine);

        public bool DeleteConnection(Connection connection) => engine.DataSource.DeleteConnection(connection);
    }
}
