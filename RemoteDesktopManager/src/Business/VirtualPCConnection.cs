/*
 * Stores a machine name plus fullscreen and single-PC flags on top of BaseConnection; SinglePC
 * starts true, and Clone returns a shallow memberwise copy that shares any reference fields.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    public class VirtualPCConnection : BaseConnection
    {
        public VirtualPCConnection()
        {
            this.SinglePC = true;
        }
        
        public bool Fullscreen { get; set; }

        public string MachineName { get; set; }

        public bool SinglePC { get; set; }

        public VirtualPCConnection Clone()
        {
            VirtualPCConnection clone = this.MemberwiseClone() as VirtualPCConnection;
            return clone;
        }
    }
}
