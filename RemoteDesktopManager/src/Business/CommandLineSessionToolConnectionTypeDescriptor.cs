namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Command line tool descriptor, run by a CommandLineSessionToolRunner; the front end's settings editors register
    /// for it. The tree has no display name for it, so the name is the type's.
    /// </summary>
    public class CommandLineSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public CommandLineSessionToolConnectionTypeDescriptor() : base(nameof(SessionToolConnectionType.CommandLine), SessionToolConnectionType.CommandLine, Daldevel.RemoteDesktopManager.Managers.SvgNames.CommandLine) { }

        public override BaseSessionToolRunner CreateRunner()
        {
            return new CommandLineSessionToolRunner();
        }
    }
}
