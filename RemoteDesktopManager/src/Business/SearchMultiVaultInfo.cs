/*
 * Pairs the repository IDs to search with the multi-vault search parameters to apply.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SearchMultiVaultInfo
    {
        public Guid[] RepositoryIDs { get; set; }

        public MultiVaultSearchItemParameters SearchParameters { get; set; }
    }
}
