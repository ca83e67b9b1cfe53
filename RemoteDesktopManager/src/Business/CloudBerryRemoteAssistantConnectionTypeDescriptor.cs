/*
 * Describes the remote-assistance connection type, which can only be launched as an external
 * program and never embedded. Its constructor sets those support flags and then registers one
 * installation-path entry that names the default program folder and the executable file name.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CloudBerryRemoteAssistantConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public const string APPLICATION_FILE_NAME = "Connect.exe";
        public const string APPLICATION_NAME = "MSP360 Connect";

        public CloudBerryRemoteAssistantConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_CloudBerryRemoteAssistant, ConnectionType.CloudBerryRemoteAssistant, SvgNames.MSP360Connect)
        {
            SupportExternal = true;
            SupportLogCloseEmbedded = ConnectionLogCloseMode.OnManualExit;
            SupportEmbedded = false;

            // Runs after the support flags are set. It appends to the base class's
            // InstallationPathInfoList, so each new descriptor instance adds its own single entry.
            this.RegisterInstallationPaths();
        }

        private void RegisterInstallationPaths()
        {
            // The display label joins the two constants with the localized installation-path text,
            // which gives "<application name> (Connect.exe) <text>".
            this.InstallationPathInfoList.Add(new InstallationPathInfo(
                APPLICATION_NAME,
                ConnectionType.CloudBerryRemoteAssistant,
                "CloudBerryRemoteAssistantInstallationPath",
                @"C:\Program Files\Connect",
                APPLICATION_FILE_NAME,
                $"{APPLICATION_NAME} ({APPLICATION_FILE_NAME}) {MsgResources.InstallationPath}",
                string.Empty,
                @"https://www.msp360.com/connect/",
                SvgNames.MSP360Connect,
                false,
                true,
                false));
        }
    }
}
