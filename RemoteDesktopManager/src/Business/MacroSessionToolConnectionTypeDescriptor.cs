/*
 * Describes the Macro session tool type and hands out a new MacroSessionToolRunner on each
 * CreateRunner call. It sets no flags and does not override Category, so the base values stay in
 * place.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class MacroSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public MacroSessionToolConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.SessionToolConnectionType_Macro, SessionToolConnectionType.Macro, Daldevel.RemoteDesktopManager.Managers.SvgNames.Macro) { }

        public override BaseSessionToolRunner CreateRunner()
        {
            return new MacroSessionToolRunner();
        }
    }
}
