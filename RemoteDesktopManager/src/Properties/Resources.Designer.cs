using System.Globalization;
using System.Resources;

namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// Strongly-typed access to Resources.resx: the names and texts the business layer reads (XML names, service messages). The texts are not part of this source,
    /// so each entry's value is its own name.
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ??= new ResourceManager("Daldevel.RemoteDesktopManager.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string ConnectionLoader_AlwaysDownloadToTemp => ResourceManager.GetString(nameof(ConnectionLoader_AlwaysDownloadToTemp), Culture);
        public static string ConnectionLoader_ApplicationFile => ResourceManager.GetString(nameof(ConnectionLoader_ApplicationFile), Culture);
        public static string ConnectionLoader_Arguments => ResourceManager.GetString(nameof(ConnectionLoader_Arguments), Culture);
        public static string ConnectionLoader_AutoLog => ResourceManager.GetString(nameof(ConnectionLoader_AutoLog), Culture);
        public static string ConnectionLoader_AutoLogDirectory => ResourceManager.GetString(nameof(ConnectionLoader_AutoLogDirectory), Culture);
        public static string ConnectionLoader_AutoLogFileName => ResourceManager.GetString(nameof(ConnectionLoader_AutoLogFileName), Culture);
        public static string ConnectionLoader_AutoLogPath => ResourceManager.GetString(nameof(ConnectionLoader_AutoLogPath), Culture);
        public static string ConnectionLoader_AutomaticallyClearTempDirectoryRdpWeb => ResourceManager.GetString(nameof(ConnectionLoader_AutomaticallyClearTempDirectoryRdpWeb), Culture);
        public static string ConnectionLoader_AutomaticallyCountLayoutTable => ResourceManager.GetString(nameof(ConnectionLoader_AutomaticallyCountLayoutTable), Culture);
        public static string ConnectionLoader_AutomaticDetectionTimeout => ResourceManager.GetString(nameof(ConnectionLoader_AutomaticDetectionTimeout), Culture);
        public static string ConnectionLoader_AutomaticReconnect => ResourceManager.GetString(nameof(ConnectionLoader_AutomaticReconnect), Culture);
        public static string ConnectionLoader_BackgroundColorInt => ResourceManager.GetString(nameof(ConnectionLoader_BackgroundColorInt), Culture);
        public static string ConnectionLoader_BlockPopup => ResourceManager.GetString(nameof(ConnectionLoader_BlockPopup), Culture);
        public static string ConnectionLoader_BlockSocialMediaSites => ResourceManager.GetString(nameof(ConnectionLoader_BlockSocialMediaSites), Culture);
        public static string ConnectionLoader_Browser => ResourceManager.GetString(nameof(ConnectionLoader_Browser), Culture);
        public static string ConnectionLoader_ClickLayoutTableOfTheNthCellList => ResourceManager.GetString(nameof(ConnectionLoader_ClickLayoutTableOfTheNthCellList), Culture);
        public static string ConnectionLoader_Colors => ResourceManager.GetString(nameof(ConnectionLoader_Colors), Culture);
        public static string ConnectionLoader_ConnectionType => ResourceManager.GetString(nameof(ConnectionLoader_ConnectionType), Culture);
        public static string ConnectionLoader_Credentials => ResourceManager.GetString(nameof(ConnectionLoader_Credentials), Culture);
        public static string ConnectionLoader_Domain => ResourceManager.GetString(nameof(ConnectionLoader_Domain), Culture);
        public static string ConnectionLoader_DoNotShowNameAsHint => ResourceManager.GetString(nameof(ConnectionLoader_DoNotShowNameAsHint), Culture);
        public static string ConnectionLoader_EnablePrinterSupport => ResourceManager.GetString(nameof(ConnectionLoader_EnablePrinterSupport), Culture);
        public static string ConnectionLoader_Encoding => ResourceManager.GetString(nameof(ConnectionLoader_Encoding), Culture);
        public static string ConnectionLoader_Endpoint => ResourceManager.GetString(nameof(ConnectionLoader_Endpoint), Culture);
        public static string ConnectionLoader_ExecutionTimeout => ResourceManager.GetString(nameof(ConnectionLoader_ExecutionTimeout), Culture);
        public static string ConnectionLoader_ExecutionTimeout_Secondes => ResourceManager.GetString(nameof(ConnectionLoader_ExecutionTimeout_Secondes), Culture);
        public static string ConnectionLoader_ExeFile => ResourceManager.GetString(nameof(ConnectionLoader_ExeFile), Culture);
        public static string ConnectionLoader_FileDownloadFolder => ResourceManager.GetString(nameof(ConnectionLoader_FileDownloadFolder), Culture);
        public static string ConnectionLoader_ForceCreateNewTab => ResourceManager.GetString(nameof(ConnectionLoader_ForceCreateNewTab), Culture);
        public static string ConnectionLoader_FullScreen => ResourceManager.GetString(nameof(ConnectionLoader_FullScreen), Culture);
        public static string ConnectionLoader_Group => ResourceManager.GetString(nameof(ConnectionLoader_Group), Culture);
        public static string ConnectionLoader_Host => ResourceManager.GetString(nameof(ConnectionLoader_Host), Culture);
        public static string ConnectionLoader_Icon => ResourceManager.GetString(nameof(ConnectionLoader_Icon), Culture);
        public static string ConnectionLoader_IgnoreSslErrors => ResourceManager.GetString(nameof(ConnectionLoader_IgnoreSslErrors), Culture);
        public static string ConnectionLoader_IsConnected => ResourceManager.GetString(nameof(ConnectionLoader_IsConnected), Culture);
        public static string ConnectionLoader_IsFavorite => ResourceManager.GetString(nameof(ConnectionLoader_IsFavorite), Culture);
        public static string ConnectionLoader_IsMaximized => ResourceManager.GetString(nameof(ConnectionLoader_IsMaximized), Culture);
        public static string ConnectionLoader_IsQueryInformationPathToggled => ResourceManager.GetString(nameof(ConnectionLoader_IsQueryInformationPathToggled), Culture);
        public static string ConnectionLoader_JavaScriptApprovalList => ResourceManager.GetString(nameof(ConnectionLoader_JavaScriptApprovalList), Culture);
        public static string ConnectionLoader_LogicalRectangleHeight => ResourceManager.GetString(nameof(ConnectionLoader_LogicalRectangleHeight), Culture);
        public static string ConnectionLoader_LogicalRectangleStartX => ResourceManager.GetString(nameof(ConnectionLoader_LogicalRectangleStartX), Culture);
        public static string ConnectionLoader_LogicalRectangleStartY => ResourceManager.GetString(nameof(ConnectionLoader_LogicalRectangleStartY), Culture);
        public static string ConnectionLoader_LogicalRectangleWidth => ResourceManager.GetString(nameof(ConnectionLoader_LogicalRectangleWidth), Culture);
        public static string ConnectionLoader_LowQuality => ResourceManager.GetString(nameof(ConnectionLoader_LowQuality), Culture);
        public static string ConnectionLoader_Macro => ResourceManager.GetString(nameof(ConnectionLoader_Macro), Culture);
        public static string ConnectionLoader_MetaBuildNumber => ResourceManager.GetString(nameof(ConnectionLoader_MetaBuildNumber), Culture);
        public static string ConnectionLoader_MetaBuildVersion => ResourceManager.GetString(nameof(ConnectionLoader_MetaBuildVersion), Culture);
        public static string ConnectionLoader_MetaI18nId => ResourceManager.GetString(nameof(ConnectionLoader_MetaI18nId), Culture);
        public static string ConnectionLoader_MetaRdmVersion => ResourceManager.GetString(nameof(ConnectionLoader_MetaRdmVersion), Culture);
        public static string ConnectionLoader_Name => ResourceManager.GetString(nameof(ConnectionLoader_Name), Culture);
        public static string ConnectionLoader_OpenHyperlinksWithCtrl => ResourceManager.GetString(nameof(ConnectionLoader_OpenHyperlinksWithCtrl), Culture);
        public static string ConnectionLoader_OpenOnStartup => ResourceManager.GetString(nameof(ConnectionLoader_OpenOnStartup), Culture);
        public static string ConnectionLoader_OpenPasswordManagementUrlOptionsWhenDetected => ResourceManager.GetString(nameof(ConnectionLoader_OpenPasswordManagementUrlOptionsWhenDetected), Culture);
        public static string ConnectionLoader_Password => ResourceManager.GetString(nameof(ConnectionLoader_Password), Culture);
        public static string ConnectionLoader_Password_64 => ResourceManager.GetString(nameof(ConnectionLoader_Password_64), Culture);
        public static string ConnectionLoader_PasswordGenerationLength => ResourceManager.GetString(nameof(ConnectionLoader_PasswordGenerationLength), Culture);
        public static string ConnectionLoader_PasswordTransformation => ResourceManager.GetString(nameof(ConnectionLoader_PasswordTransformation), Culture);
        public static string ConnectionLoader_PhysicalRectangleHeight => ResourceManager.GetString(nameof(ConnectionLoader_PhysicalRectangleHeight), Culture);
        public static string ConnectionLoader_PhysicalRectangleStartX => ResourceManager.GetString(nameof(ConnectionLoader_PhysicalRectangleStartX), Culture);
        public static string ConnectionLoader_PhysicalRectangleStartY => ResourceManager.GetString(nameof(ConnectionLoader_PhysicalRectangleStartY), Culture);
        public static string ConnectionLoader_PhysicalRectangleWidth => ResourceManager.GetString(nameof(ConnectionLoader_PhysicalRectangleWidth), Culture);
        public static string ConnectionLoader_PopupApprovalList => ResourceManager.GetString(nameof(ConnectionLoader_PopupApprovalList), Culture);
        public static string ConnectionLoader_Port => ResourceManager.GetString(nameof(ConnectionLoader_Port), Culture);
        public static string ConnectionLoader_PrintAndSave => ResourceManager.GetString(nameof(ConnectionLoader_PrintAndSave), Culture);
        public static string ConnectionLoader_PromptForPrint => ResourceManager.GetString(nameof(ConnectionLoader_PromptForPrint), Culture);
        public static string ConnectionLoader_Query => ResourceManager.GetString(nameof(ConnectionLoader_Query), Culture);
        public static string ConnectionLoader_QueryArguments => ResourceManager.GetString(nameof(ConnectionLoader_QueryArguments), Culture);
        public static string ConnectionLoader_QueryInformationPath => ResourceManager.GetString(nameof(ConnectionLoader_QueryInformationPath), Culture);
        public static string ConnectionLoader_QueryVersionString => ResourceManager.GetString(nameof(ConnectionLoader_QueryVersionString), Culture);
        public static string ConnectionLoader_ReconnectionDelay => ResourceManager.GetString(nameof(ConnectionLoader_ReconnectionDelay), Culture);
        public static string ConnectionLoader_ReconnectionDelaySeconds => ResourceManager.GetString(nameof(ConnectionLoader_ReconnectionDelaySeconds), Culture);
        public static string ConnectionLoader_ReconnectionTimeout => ResourceManager.GetString(nameof(ConnectionLoader_ReconnectionTimeout), Culture);
        public static string ConnectionLoader_RedirectAudio => ResourceManager.GetString(nameof(ConnectionLoader_RedirectAudio), Culture);
        public static string ConnectionLoader_RedirectPort => ResourceManager.GetString(nameof(ConnectionLoader_RedirectPort), Culture);
        public static string ConnectionLoader_Role => ResourceManager.GetString(nameof(ConnectionLoader_Role), Culture);
        public static string ConnectionLoader_Scale => ResourceManager.GetString(nameof(ConnectionLoader_Scale), Culture);
        public static string ConnectionLoader_SCPLocalDirectory => ResourceManager.GetString(nameof(ConnectionLoader_SCPLocalDirectory), Culture);
        public static string ConnectionLoader_SCPRemoteDirectory => ResourceManager.GetString(nameof(ConnectionLoader_SCPRemoteDirectory), Culture);
        public static string ConnectionLoader_SCPUserName => ResourceManager.GetString(nameof(ConnectionLoader_SCPUserName), Culture);
        public static string ConnectionLoader_ShowCursor => ResourceManager.GetString(nameof(ConnectionLoader_ShowCursor), Culture);
        public static string ConnectionLoader_StartIn => ResourceManager.GetString(nameof(ConnectionLoader_StartIn), Culture);
        public static string ConnectionLoader_StartupProgram => ResourceManager.GetString(nameof(ConnectionLoader_StartupProgram), Culture);
        public static string ConnectionLoader_TcpTunneling => ResourceManager.GetString(nameof(ConnectionLoader_TcpTunneling), Culture);
        public static string ConnectionLoader_UserName => ResourceManager.GetString(nameof(ConnectionLoader_UserName), Culture);
        public static string ConnectionLoader_UsernameTransformation => ResourceManager.GetString(nameof(ConnectionLoader_UsernameTransformation), Culture);
        public static string ConnectionLoader_VirtualConnectionInfo => ResourceManager.GetString(nameof(ConnectionLoader_VirtualConnectionInfo), Culture);
        public static string ConnectionLoader_WarningForFileDownload => ResourceManager.GetString(nameof(ConnectionLoader_WarningForFileDownload), Culture);
        public static string ConnectionLoader_WarningForFileUpload => ResourceManager.GetString(nameof(ConnectionLoader_WarningForFileUpload), Culture);
        public static string DuoAuth => ResourceManager.GetString(nameof(DuoAuth), Culture);
        public static string DuoAuthenticationStatus => ResourceManager.GetString(nameof(DuoAuthenticationStatus), Culture);
        public static string DuoCheck => ResourceManager.GetString(nameof(DuoCheck), Culture);
        public static string DuoEnroll => ResourceManager.GetString(nameof(DuoEnroll), Culture);
        public static string DuoEnrollStatus => ResourceManager.GetString(nameof(DuoEnrollStatus), Culture);
        public static string DuoPing => ResourceManager.GetString(nameof(DuoPing), Culture);
        public static string DuoPreAuth => ResourceManager.GetString(nameof(DuoPreAuth), Culture);
        public static string Ex_ImageLarge_FileExtension => ResourceManager.GetString(nameof(Ex_ImageLarge_FileExtension), Culture);
        public static string Ex_ImageSmall_FileExtension => ResourceManager.GetString(nameof(Ex_ImageSmall_FileExtension), Culture);
        public static string KeyAccessToSecretValuesMain => ResourceManager.GetString(nameof(KeyAccessToSecretValuesMain), Culture);
        public static string ConfigurationApply => ResourceManager.GetString(nameof(ConfigurationApply), Culture);
        public static string ConfigurationDefaultFileName => ResourceManager.GetString(nameof(ConfigurationDefaultFileName), Culture);
        public static string ConfigurationDoNotApply => ResourceManager.GetString(nameof(ConfigurationDoNotApply), Culture);
        public static string ConfigurationLicenseBeusefulUsedForRdmAddon => ResourceManager.GetString(nameof(ConfigurationLicenseBeusefulUsedForRdmAddon), Culture);
        public static string FileExtensionTRP => ResourceManager.GetString(nameof(FileExtensionTRP), Culture);
        public static string VPNService_CloseVPNConnection => ResourceManager.GetString(nameof(VPNService_CloseVPNConnection), Culture);
        public static string VPNService_OpenVPNConnection => ResourceManager.GetString(nameof(VPNService_OpenVPNConnection), Culture);

        /// <summary>
        /// The constants kept with the resources (key material): each value is its own name, as above.
        /// </summary>
        public static class Constants
        {
            public static string DamewareConnectionCryptographySalt => ResourceManager.GetString(nameof(DamewareConnectionCryptographySalt), Culture);
        }
    }
}
