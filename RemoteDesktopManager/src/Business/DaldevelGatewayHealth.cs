using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The outcome of checking a gateway: whether it answered, under which name, and when.</summary>
    public class DaldevelGatewayHealth
    {
        public Guid ID { get; set; }

        public Guid GatewayID { get; set; }

        public string Hostname { get; set; }

        public bool Up { get; set; }

        public string Message { get; set; }

        public DateTime TimeChecked { get; set; }
    }
}
