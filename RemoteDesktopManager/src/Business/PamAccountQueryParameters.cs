using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The page, filter and order of a PAM account list.</summary>
    public class PamAccountQueryParameters
    {
        public Guid? VaultId { get; set; }

        public string Filter { get; set; }

        public int[] CredentialTypes { get; set; }

        public int PageNumber { get; set; } = 1;

        public int PageSize { get; set; } = 50;

        public string SortField { get; set; }

        public string SortOrder { get; set; }
    }
}
