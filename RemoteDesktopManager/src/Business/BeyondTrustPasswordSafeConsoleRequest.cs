using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A password request of the signed-in user, as Password Safe lists it; ids are kept as text.
    /// </summary>
    public class BeyondTrustPasswordSafeConsoleRequest
    {
        public string AccessType { get; set; }

        public string AccountId { get; set; }

        public string AccountName { get; set; }

        public string AccountNameFull { get; set; }

        public DateTime? ApprovedDate { get; set; }

        public DateTime? CanceledDate { get; set; }

        public DateTime? ExpiresDate { get; set; }

        public string Reason { get; set; }

        public DateTime? RequestReleaseDate { get; set; }

        public string RequestId { get; set; }

        public string Status { get; set; }

        public string SystemId { get; set; }

        public string SystemName { get; set; }
    }
}
