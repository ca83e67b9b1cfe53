namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes membership entries; the front end's settings editors register for it. The tree has no display name for
    /// it, so the name is the type's.
    /// </summary>
    public class DataEntryMembershipConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryMembershipConnectionTypeDescriptor() : base(nameof(DataEntryConnectionType.Membership), DataEntryConnectionType.Membership, nameof(DataEntryConnectionType.Membership))
        {
        }
    }
}
