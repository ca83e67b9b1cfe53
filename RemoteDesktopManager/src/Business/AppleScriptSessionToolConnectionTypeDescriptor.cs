/*
 * Describes the AppleScript session tool type under the Programming category and links it to its
 * own runner class.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class AppleScriptSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        /// <summary>
        /// Each call builds a new runner, so no runner state carries over between executions.
        /// </summary>
        public override BaseSessionToolRunner CreateRunner()
        {
            return new AppleScriptSessionToolRunner();
        }

        public AppleScriptSessionToolConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.SessionToolConnectionType_AppleScript, SessionToolConnectionType.AppleScript, Daldevel.RemoteDesktopManager.Managers.SvgNames.AppleScript) { }

        public override MacroScriptToolCategory Category => MacroScriptToolCategory.Programming;
    }
}
