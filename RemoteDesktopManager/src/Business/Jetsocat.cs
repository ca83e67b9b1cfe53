using System;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A running gateway tunnel process and the listeners it opened for a session.
    /// </summary>
    public class Jetsocat
    {
        private readonly Process process;

        public Jetsocat(JetsocatListener[] listeners)
        {
            this.Listeners = listeners ?? Array.Empty<JetsocatListener>();
        }

        public Jetsocat(Process process, JetsocatListener[] listeners, Guid sessionID, Guid gatewayID) : this(listeners)
        {
            this.process = process;
            this.SessionID = sessionID;
            this.GatewayID = gatewayID;
        }

        public Guid GatewayID { get; }

        public JetsocatListener[] Listeners { get; }

        /// <summary>
        /// The tunnel process's ID; 0 when no process runs it.
        /// </summary>
        public int Pid => this.process?.Id ?? 0;

        public Guid SessionID { get; }

        public void Kill()
        {
            if (this.process != null && !this.process.HasExited)
            {
                this.process.Kill(true);
            }
        }
    }
}
