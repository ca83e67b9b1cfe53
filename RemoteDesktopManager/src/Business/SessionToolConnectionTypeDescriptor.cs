/*
 * Declares two session tool descriptors. The Wasp PowerShell tool defaults to session visibility,
 * supports host session tools, reports the PowerShell category and is flagged both deprecated and
 * removed. The WMI tool defaults to session visibility, and its CreateRunner returns null, so it
 * supplies no runner.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class WaspSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public WaspSessionToolConnectionTypeDescriptor() :
            base(BusinessResources.SessionToolConnectionType_WASPPowerShell, SessionToolConnectionType.Wasp,
                SvgNames.Wasp)
        {
            this.DefaultVisibility = MacroScriptToolVisibility.Session;
            this.SupportHostSessionTool = true;

            this.IsDeprecated = true;
            this.IsRemoved = true;
        }

        public override MacroScriptToolCategory Category => MacroScriptToolCategory.PowerShell;
    }

    public class WMISessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override BaseSessionToolRunner CreateRunner()
        {
            return null;
        }

        public WMISessionToolConnectionTypeDescriptor() :
            base(BusinessResources.SessionToolConnectionType_WMI, SessionToolConnectionType.WMI,
                SvgNames.WMI)
        {
            this.DefaultVisibility = MacroScriptToolVisibility.Session;
        }
    }
}
