namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes social security number entries; the front end's settings editors register for it. The tree has no display name for
    /// it, so the name is the type's.
    /// </summary>
    public class DataEntrySocialSecurityNumberConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntrySocialSecurityNumberConnectionTypeDescriptor() : base(nameof(DataEntryConnectionType.SocialSecurityNumber), DataEntryConnectionType.SocialSecurityNumber, nameof(DataEntryConnectionType.SocialSecurityNumber))
        {
        }
    }
}
