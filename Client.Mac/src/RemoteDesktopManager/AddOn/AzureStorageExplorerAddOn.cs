using System;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The Azure storage explorer session add-on: its entries have this ID as their sub-type, and their
    /// settings are an AzureStorageExplorerConfiguration's XML in AddOn.Properties (the migration to the
    /// built-in Azure storage kind reads entries of this ID).
    /// </summary>
    public class AzureStorageExplorerAddOn : IAddOn
    {
        public Guid AddOnID { get; } = new Guid("45CF16EE-81AF-42fd-8585-BDCB69E390A8");
    }
}
