/*
 * Bundles the outcomes of a connection attempt, its VPN step and its credentials step with the
 * moment the watcher was created. Only VpnResult and LogTicketNumber can be replaced afterwards;
 * the other values stay as the constructor set them.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
    public class ConnectionWatcher
    {
        public ConnectionWatcher(ConnectionResult connectionResult, VpnResult vpnResult, CredentialsResult credentialsResult, string logTicketNumber)
        {
            this.ConnectionResult = connectionResult;
            this.VpnResult = vpnResult;
            this.CredentialsResult = credentialsResult;

            // Local time, not UTC.
            this.StartDate = DateTime.Now;
            this.LogTicketNumber = logTicketNumber;
        }

        public ConnectionResult ConnectionResult { get; private set; }

        public VpnResult VpnResult { get; set; }

        public CredentialsResult CredentialsResult { get; private set; }

        public DateTime StartDate { get; private set; }

        public string LogTicketNumber { get; set; }
    }
}
