/*
 * Models an IP address record whose Address text may include a CIDR mask, along with its family.
 */
namespace Daldevel.RemoteDesktopManager.Business.NetBox
{
    public class IPAddress
    {
        public string Address { get; set; } = string.Empty;
        public string AddressWithoutMask => Address.Split('/')[0];
        public NestedObject? AssignedObject { get; set; }
        public IPFamily? Family { get; set; }
        public int Id { get; set; }
        public StatusObject? Status { get; set; }
    }

    public class IPFamily
    {
        public string Label { get; set; } = string.Empty;
        public int Value { get; set; }
    }
}
