/*
 * Stores a single machine name on top of BaseConnection; Clone makes a shallow memberwise copy, so
 * any reference fields stay shared.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    public class VirtualBoxConnection : BaseConnection
    {
        public VirtualBoxConnection()
        {
        }

        public string MachineName { get; set; }

        public VirtualBoxConnection Clone()
        {
            VirtualBoxConnection clone = this.MemberwiseClone() as VirtualBoxConnection;
            return clone;
        }
    }
}
