using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>The page, filter and order of a server PAM vault query.</summary>
    public class BrarovanPamTeamFolderQueryParameters
    {
        public string Filter { get; set; }

        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        public string SortField { get; set; }

        public string SortOrder { get; set; }
    }
}
