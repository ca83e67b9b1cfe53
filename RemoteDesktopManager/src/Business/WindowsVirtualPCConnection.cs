/*
 * Holds a machine name on top of the base connection settings and copies itself with a shallow
 * member-wise clone.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class WindowsVirtualPCConnection : BaseConnection
    {
        public WindowsVirtualPCConnection()
        {
        }

        public string MachineName { get; set; }

        public WindowsVirtualPCConnection Clone()
        {
            var connection = MemberwiseClone() as WindowsVirtualPCConnection;
            return connection;
        }
    }
}
