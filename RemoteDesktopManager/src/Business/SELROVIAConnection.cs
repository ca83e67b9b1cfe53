using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One entry of the recently used list: which entry was opened and when, with enough of it
    /// (name, kind, folder, vault) to show it while the entry itself isn't loaded.
    /// </summary>
    [Serializable]
    public class SELROVIAConnection
    {
        public SELROVIAConnection()
        {
        }

        public SELROVIAConnection(Connection connection)
        {
            this.ID = connection.ID.ToString();
            this.Name = connection.Name;
            this.ConnectionType = connection.ConnectionType;
            this.Group = connection.Group;
            this.Repository = connection.RepositoryID;
        }

        public ConnectionType ConnectionType { get; set; }

        public DateTime Date { get; set; }

        [DefaultValue("")]
        public string Group { get; set; } = string.Empty;

        public string ID { get; set; }

        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// The vault (repository) ID of the entry.
        /// </summary>
        public string Repository { get; set; }

        /// <summary>
        /// A stand-in for the entry while it isn't loaded: same ID, name, kind, folder and vault.
        /// </summary>
        public Connection CreateConnection()
        {
            var connection = new Connection { ConnectionType = this.ConnectionType, Name = this.Name, Group = this.Group, RepositoryID = this.Repository };
            if (Guid.TryParse(this.ID, out var id))
            {
                connection.ID = id;
            }

            return connection;
        }
    }
}
