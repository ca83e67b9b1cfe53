using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The inventory report options: which sections a new report shows (Mode) and whether it asks first.
    /// </summary>
    [Serializable]
    public class InventoryOption
    {
        public InventoryOptionMode Mode { get; set; }

        public bool PromptForOptions { get; set; }

        public bool ShowLocalAccounts { get; set; }

        public bool ShowLogicalDrive { get; set; }

        public bool ShowNetworkAdapter { get; set; }

        public bool ShowPrinters { get; set; }

        public bool ShowProducts { get; set; }

        public bool ShowServices { get; set; }

        public bool ShowShares { get; set; }

        public bool ShowStartUp { get; set; }

        public bool ShowSystemInformation { get; set; }

        public bool ShowWindowsHotfix { get; set; }
    }
}
