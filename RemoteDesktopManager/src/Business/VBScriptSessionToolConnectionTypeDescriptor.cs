/*
 * Describes the VBScript session tool type under the Programming category. It yields no runner,
 * and its constructor limits it to host use and marks it deprecated.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class VBScriptSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override BaseSessionToolRunner CreateRunner()
        {
            return null;
        }

        public VBScriptSessionToolConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.SessionToolConnectionType_VBScript, SessionToolConnectionType.VBScript, Daldevel.RemoteDesktopManager.Managers.SvgNames.VBScript)
        {
            CanExecuteStandalone = false;
            SupportHostSessionTool = true;
            // IsDeprecated is set along with the two execution flags after the base constructor
            // runs, so it overrides any value the base assigned.
            IsDeprecated = true;
        }

        public override MacroScriptToolCategory Category => MacroScriptToolCategory.Programming;
    }
}
