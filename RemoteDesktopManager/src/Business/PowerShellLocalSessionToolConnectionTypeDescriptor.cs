namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Local PowerShell tool descriptor, run by a PowerShellLocalSessionToolRunner; the front end's settings editor
    /// registers for it. The tree has no display name for it, so the name is the type's.
    /// </summary>
    public class PowerShellLocalSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public PowerShellLocalSessionToolConnectionTypeDescriptor() : base(nameof(SessionToolConnectionType.PowerShellLocal), SessionToolConnectionType.PowerShellLocal, Daldevel.RemoteDesktopManager.Managers.SvgNames.PowerShell) { }

        public override BaseSessionToolRunner CreateRunner()
        {
            return new PowerShellLocalSessionToolRunner();
        }
    }
}
