using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One knock of an entry's port knocking sequence: a port, the protocol it is knocked with, and
    /// its place in the sequence.
    /// </summary>
    [Serializable]
    public class PortKnock
    {
        public int Port { get; set; }

        public PortKnockProtocolType ProtocolType { get; set; }

        public int SortPriority { get; set; }
    }
}
