using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A data source's recently used entries, the latest first.
    /// </summary>
    [Serializable]
    public class SELROVIAItem
    {
        public Guid DataSourceID { get; set; }

        [XmlIgnore]
        public List<SELROVIAConnection> SELROVIAConnections { get; } = new List<SELROVIAConnection>();

        public SELROVIAConnection[] SELROVIAConnectionArray
        {
            get => this.SELROVIAConnections.ToArray();
            set
            {
                this.SELROVIAConnections.Clear();
                if (value != null)
                {
                    this.SELROVIAConnections.AddRange(value);
                }
            }
        }

        public void Add(Connection connection)
        {
            this.SELROVIAConnections.Insert(0, new SELROVIAConnection(connection) { Date = DateTime.Now });
        }

        public void Clear()
        {
            this.SELROVIAConnections.Clear();
        }

        public void Remove(string id)
        {
            this.SELROVIAConnections.RemoveAll(c => c.ID == id);
        }
    }
}
