/*
 * Supplies the business layer with the last-logs output file name held by FileManager.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class BusinessFileService : BusinessFileServiceBase
    {
        public override string LastLogsOutputFileName() => Daldevel.RemoteDesktopManager.Managers.FileManager.LastLogsOutputFileName;
    }
}
