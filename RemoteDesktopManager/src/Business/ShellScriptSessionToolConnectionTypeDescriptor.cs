/*
 * Describes the shell script session tool type under the Programming category, with Bash as its
 * extra keyword. It does not override CreateRunner, so the base behavior applies.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ShellScriptSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public ShellScriptSessionToolConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.SessionToolConnectionType_ShellScript, SessionToolConnectionType.ShellScript, Daldevel.RemoteDesktopManager.Managers.SvgNames.ShellScript)
        {
            // These assignments run after the base constructor, so the type works as a host
            // session tool but cannot run standalone.
            SupportHostSessionTool = true;
            CanExecuteStandalone = false;
        }

        public override MacroScriptToolCategory Category => MacroScriptToolCategory.Programming;
        
        public override string[] Keywords => new[] { "Bash" };
    }
}
