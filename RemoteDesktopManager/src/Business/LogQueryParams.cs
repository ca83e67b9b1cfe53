using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The filter, order and page of a PAM log query.</summary>
    public class LogQueryParams
    {
        public Guid? PamVaultId { get; set; }

        public Guid? CredentialID { get; set; }

        public string CredentialName { get; set; }

        public Guid? UserID { get; set; }

        public string Username { get; set; }

        public int? MessageType { get; set; }

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        public bool FilterPamSystem { get; set; }

        public bool IncludeTotalCount { get; set; }

        public string OrderField { get; set; }

        public bool Asc { get; set; }

        public int FirstRow { get; set; }

        public int RowCount { get; set; } = 50;
    }
}
