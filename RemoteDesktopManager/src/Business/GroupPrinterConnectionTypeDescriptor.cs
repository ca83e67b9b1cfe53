/*
 * Describes the printer folder kind on top of the computer folder descriptor, handing up its name,
 * printer folder icon and legacy printer icon, and enabling credentials and a credential
 * repository.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class GroupPrinterConnectionTypeDescriptor : GroupComputerConnectionTypeDescriptor

    {
        #region Constructors
        public GroupPrinterConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Printer, GroupConnectionType.Printer, SvgNames.FolderPrinter, SvgNames.Printer)
        {
            SupportCredentials = true;
            SupportCredentialRepository = true;
        }
        #endregion
    }
}
