using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class GroupConnection
    {
        public DataConnectionString ToDataConnectionString() => this.WorkingConnectionString();

        public void SetConnectionString(DataConnectionString connectionString) => this.SetDataConnectionString(connectionString);

        // Read and written by the macOS editors (Client.Scaffolds models).
        public string ConnectionStringAdvancedParameters { get; set; }
    }
}
