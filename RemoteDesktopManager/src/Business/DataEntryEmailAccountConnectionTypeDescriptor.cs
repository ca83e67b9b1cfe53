using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes e-mail account entries; the front end's e-mail settings editors register for it.
    /// </summary>
    public class DataEntryEmailAccountConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryEmailAccountConnectionTypeDescriptor() : base(BusinessResources.DataEntryConnectionType_EmailAccount, DataEntryConnectionType.EmailAccount, SvgNames.Email)
        {
        }
    }
}
