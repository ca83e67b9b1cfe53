using System;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A copy of an entry kept beside a list of entry IDs (a favourite folder), so that the entry can be
    /// shown again when its data source doesn't hold it: its ID, the kind of repository it came from and
    /// the entry itself as XML.
    /// </summary>
    [Serializable]
    public abstract class BaseItemPayload
    {
        [XmlAttribute]
        public string ID { get; set; }

        public Connection.RepositoryType Repository { get; set; }

        public string Data { get; set; }

        /// <summary>Takes the entry's current state; true when that changed the payload.</summary>
        public bool SetFromConnection(Connection connection)
        {
            var id = connection.ID.ToString();
            var repository = connection.IsPrivate ? Connection.RepositoryType.Private : Connection.RepositoryType.Default;
            var data = SerializationManager.SaveObjectToString(connection);
            if (ID == id && Repository == repository && Data == data)
            {
                return false;
            }
            ID = id;
            Repository = repository;
            Data = data;
            return true;
        }

        /// <summary>The entry as it was taken, or null when the payload holds none.</summary>
        public Connection ToConnection()
        {
            return string.IsNullOrEmpty(Data) ? null : SerializationManager.LoadObjectFromString<Connection>(Data);
        }
    }
}
