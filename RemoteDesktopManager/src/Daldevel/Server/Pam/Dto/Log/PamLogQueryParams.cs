using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto.Log
{
    /// <summary>The server's PAM log query.</summary>
    public class PamLogQueryParams
    {
        public Guid? PamVaultId { get; set; }

        public Guid? CredentialID { get; set; }

        public string CredentialName { get; set; }

        public Guid?[] UserIDs { get; set; }

        public string Username { get; set; }

        public int? MessageType { get; set; }

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        public bool FilterPamSystem { get; set; }

        public bool IncludeTotalCount { get; set; }

        public bool IncludeConnectionLogs { get; set; }

        public string OrderField { get; set; }

        public bool Asc { get; set; }

        public int FirstRow { get; set; }

        public int RowCount { get; set; }
    }
}
