/*
 * Input to a batch action: a connection list that starts empty, plus a CurrentConnection slot.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BatchActionParameter
    {
        private List<Connection> connections = new List<Connection>();
        public List<Connection> Connections
        { 
            get => connections;
            // The setter accepts null and replaces the default list.
            set => connections = value;
        }

        public Connection CurrentConnection { get; set; }
    }
}
