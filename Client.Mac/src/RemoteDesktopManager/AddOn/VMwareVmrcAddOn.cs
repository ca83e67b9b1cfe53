using System;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The VMware remote console session add-on: its entries have this ID as their sub-type, and their settings are a
    /// VmrcConfiguration's XML in AddOn.Properties (the migration to the built-in VMRC kind reads entries of this ID).
    /// </summary>
    public class VMwareVmrcAddOn : IAddOn
    {
        public Guid AddOnID { get; } = new Guid("0a58565b-e319-44ad-96ae-eeaf851ded46");
    }
}
