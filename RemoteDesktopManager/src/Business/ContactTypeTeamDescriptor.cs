using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Adds nothing beyond the team contact's name, type and icon passed to the base.
    /// </summary>
    public class ContactTypeTeamDescriptor : ContactTypeDescriptor
    {
        public ContactTypeTeamDescriptor() : base(BusinessResources.ContactConnectionType_Team, ContactConnectionType.Team, SvgNames.Team)
        {
        }
    }
}
