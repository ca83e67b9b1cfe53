/*
 * Holds one password-safe account record with its system, domain, port and request details. Its
 * getters turn a missing request status into an empty string, and they map the raw request access
 * type to a display label only once a status is present.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BeyondTrustPasswordSafeConsoleAccount
    {
        /// <summary>
        /// Backing field shared by RequestStatus and RequestAccessTypeString; while it is null or
        /// empty, the label getter returns an empty string.
        /// </summary>
        private string requestStatus;

        public string Account { get; set; }

        public string AccountID { get; set; }

        public string DefaultAccessType { get; set; }

        public int DefaultReleaseDuration { get; set; }

        public string Domain { get; set; }

        public bool ISA { get; set; }

        public string Platform { get; set; }

        public int Port { get; set; }

        public string RequestAccessType { get; set; }

        /// <summary>
        /// Matches case-insensitively in the order rdp, ssh, view, and the first hit wins: "RDPSSH"
        /// gives "Proxy (RDP)", "ViewPassword" gives "Direct (View password)", and anything else
        /// gives an empty string.
        /// </summary>
        public string RequestAccessTypeString { 
            get
            {
                if (string.IsNullOrEmpty(requestStatus) || RequestAccessType == null)
                {
                    return string.Empty;
                }

                if (RequestAccessType.Contains("rdp", StringComparison.OrdinalIgnoreCase))
                { 
                    return "Proxy (RDP)";
                }
                else if (RequestAccessType.Contains("ssh", StringComparison.OrdinalIgnoreCase))
                {
                    return "Proxy (SSH)";
                }
                else if (RequestAccessType.Contains("view", StringComparison.OrdinalIgnoreCase))
                {
                    return "Direct (View password)";
                }

                return string.Empty;
            }
            // Stores the raw value in RequestAccessType, so reading this property back returns the
            // label, not what was assigned.
            set
            {
                RequestAccessType = value;
            }
        }

        public string RequestId { get; set; }

        public string RequestStatus
        {
            get
            {
                // Null is reported as an empty string, so callers need no null check.
                if (string.IsNullOrEmpty(requestStatus))
                {
                    return string.Empty;
                }

                return requestStatus;
            }
            set
            {
                requestStatus = value;
            }
        }

        public BeyondTrustPasswordSafeConsoleManagedSystem System { get; set; }

        public string SystemID { get; set; }

        public string SystemName { get; set; }

        public override string ToString()
        {
            return Account;
        }
    }
}
