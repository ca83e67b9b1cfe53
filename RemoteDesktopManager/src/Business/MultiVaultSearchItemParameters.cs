/*
 * Groups a named, described set of multi-vault search criteria with options for which vaults to
 * search, duplicate hiding, export type and sub-connection handling.
 */
using System.ComponentModel;

// ReSharper disable once CheckNamespace

namespace Daldevel.RemoteDesktopManager.Business
{
    public class MultiVaultSearchItemParameters
    {
        public MultiVaultSearchItemParameters()
        {
            // Data starts as an empty array rather than null, so callers can enumerate it without
            // a check; IncludePrivateVault starts true to match its DefaultValue.
            Data = new MultiVaultSearchItemData[0];
            Description = string.Empty;
            Name = string.Empty;
            IncludePrivateVault = true;
        }

        public MultiVaultSearchItemData[] Data { get; set; }

        public string Description { set; get; }

        public ConnectionExportType ExportType { get; set; }

        public bool HideDuplicates { get; set; }

        [DefaultValue(true)]
        public bool IncludePrivateVault { get; set; }

        /// <summary>Searches the system vault too (where the data source lets it be edited).</summary>
        public bool IncludeSystemVault { get; set; }

        public string Name { get; set; }

        public SearchItemSubConnectionMode SubConnectionMode { get; set; }
    }
}
