using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The descriptor of an entry kind that an add-on provides: it carries the add-on, whose connector
    /// (the factory's ConnectorForAddOnConnectionTypeDescriptor) opens the entry.
    /// </summary>
    public class AddOnConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        public AddOnConnectionTypeDescriptor(string name, IAddOn addOn, string svgName) : base(name, ConnectionType.AddOn, svgName)
        {
            AddOn = addOn;
        }

        public IAddOn AddOn { get; }

        public override string NameID => "AddOn" + AddOn?.AddOnID.ToString("N");

        public override string TypeID => AddOn?.AddOnID.ToString() ?? string.Empty;
    }
}
