using System;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The file explorer session add-on: its entries have this ID as their sub-type, and their settings are a
    /// WindowsExplorerConfiguration's XML in AddOn.Properties (the migration to the built-in file explorer kind
    /// reads entries of this ID).
    /// </summary>
    public class WindowsExplorerAddOn : IAddOn
    {
        public Guid AddOnID { get; } = new Guid("2B657353-30DC-411a-891D-8874E457F35F");
    }
}
