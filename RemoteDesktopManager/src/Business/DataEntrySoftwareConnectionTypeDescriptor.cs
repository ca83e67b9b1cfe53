using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes software entries; the front end's settings editors register for it. The tree has no
    /// display name for it, so the name is the type's.
    /// </summary>
    public class DataEntrySoftwareConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntrySoftwareConnectionTypeDescriptor() : base(nameof(DataEntryConnectionType.Software), DataEntryConnectionType.Software, SvgNames.Software)
        {
        }
    }
}
