/*
 * Returns the inherited descriptor cast to the Active Directory console descriptor type, or null
 * when it is another type.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ActiveDirectoryConsoleConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        public ActiveDirectoryConsoleConnectionTypeDescriptor ADConsoleDescriptor => this.Descriptor as ActiveDirectoryConsoleConnectionTypeDescriptor;
    }
}
