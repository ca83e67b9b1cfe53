/*
 * Describes a macro recorder session tool type by tying a localized label, its enum value and its
 * icon name together under the Programming category.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class JitbitMarcoRecorderSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override BaseSessionToolRunner CreateRunner()
        {
            // This descriptor returns null rather than a runner, so it supplies no execution
            // object.
            return null;
        }

        public JitbitMarcoRecorderSessionToolConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.SessionToolConnectionType_Jitbit, SessionToolConnectionType.Jitbit, Daldevel.RemoteDesktopManager.Managers.SvgNames.JitbitMacroRecorder) { }

        public override MacroScriptToolCategory Category => MacroScriptToolCategory.Programming;
    }
}
