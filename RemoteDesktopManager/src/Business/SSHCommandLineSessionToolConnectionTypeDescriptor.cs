/*
 * Describes the SSH command-line session tool type and returns a new
 * SSHCommandLineSessionToolRunner for each CreateRunner call.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class SSHCommandLineSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public SSHCommandLineSessionToolConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.SessionToolConnectionType_SSHCommandLine, SessionToolConnectionType.SSHCommandLine, Daldevel.RemoteDesktopManager.Managers.SvgNames.SSHCommandLine)
        {
            // This runs after the base constructor, so this type does not offer to open the target
            // connection automatically.
            SupportAutomaticallyOpenTargetConnection = false;
        }

        public override BaseSessionToolRunner CreateRunner()
        {
            return new SSHCommandLineSessionToolRunner();
        }
    }
}
