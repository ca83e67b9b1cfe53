/*
 * Holds the host and mode for a Remote Assistance connection as a serializable BaseConnection,
 * with a copy helper.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class RemoteAssistanceConnection : BaseConnection
    {
        public RemoteAssistanceConnection()
            : base()
        {
        }

        public string Host { get; set; }
        public RemoteAssistanceType Mode { get; set; }

        /// <summary>
        /// Shallow MemberwiseClone; Host and Mode carry over unchanged.
        /// </summary>
        public RemoteAssistanceConnection CloneRemoteAssistance()
        {
            RemoteAssistanceConnection conn = this.MemberwiseClone() as RemoteAssistanceConnection;
            return conn;
        }
    }
}
