using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes passport entries; the front end's settings editors register for it. The tree has no display name for
    /// it, so the name is the type's.
    /// </summary>
    public class DataEntryPassportConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryPassportConnectionTypeDescriptor() : base(nameof(DataEntryConnectionType.Passport), DataEntryConnectionType.Passport, SvgNames.Passport)
        {
        }
    }
}
