/*
 * Describes the Cisco host PAM credential type by handing the base descriptor its resource display
 * name, the CiscoHost connection type and the Cisco icon name.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class CiscoHostPamDescriptor : PamTypeDescriptor
    {
        public CiscoHostPamDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.PamCredentialType_CiscoHost
                                            , PamConnectionType.CiscoHost
                                            , Managers.SvgNames.Cisco)
        {
        }
    }
}
