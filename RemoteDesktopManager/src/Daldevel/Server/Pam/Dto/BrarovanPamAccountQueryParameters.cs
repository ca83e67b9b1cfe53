using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>The page, filter and order of a server PAM account query.</summary>
    public class BrarovanPamAccountQueryParameters
    {
        public Guid? VaultId { get; set; }

        public string Filter { get; set; }

        public Daldevel.Server.Managers.Pam.Enums.PamCredentialType[] CredentialTypes { get; set; }

        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        public string SortField { get; set; }

        public string SortOrder { get; set; }
    }
}
