/*
 * Describes the JavaScript session tool type under the Programming category. It returns no runner
 * and changes two base flags in its constructor.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class JavaScriptSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override BaseSessionToolRunner CreateRunner()
        {
            return null;
        }

        public JavaScriptSessionToolConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.SessionToolConnectionType_JavaScript, SessionToolConnectionType.JavaScript, Daldevel.RemoteDesktopManager.Managers.SvgNames.JavaScript)
        {
            // These assignments run after the base constructor, so they replace whatever the base
            // set: the type can serve as a host session tool but cannot run standalone.
            SupportHostSessionTool = true;
            CanExecuteStandalone = false;
        }

        public override MacroScriptToolCategory Category => MacroScriptToolCategory.Programming;
    }
}
