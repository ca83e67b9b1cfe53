/*
 * Declares the contract for the option service, which combines individual settings, option groups
 * and load, save, backup and reset operations behind one interface. Most properties are read-only,
 * but a few have setters, so callers can change those values, including the OptionsLoaded flag,
 * directly through the interface.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IOptionService : IService
    {
        bool AllowTabArrangement { get; }
        bool AllowTabUndocking { get; }
        bool CheckForUpdateIncludeBeta { get; }
        AutoUpdateType CheckForUpdateType { get; }
        int CommandLineCodePage { get; }
        /// <summary>
        /// The setter replaces the whole array, while the getter hands back an array whose elements
        /// callers can also assign.
        /// </summary>
        string[] ConnectionStatusReportSelectedStatusIDs { get; set; }
        ConnectionCopyParameters CopyOptionParameters { get; set; }
        bool CopyOptionResolveVariables { get; set; }
        FtpApplication DefaultFtpApplication { get; }
        WebBrowserApplication DefaultLogMeInApplication { get; }
        bool DefaultOpenEmbedded { get; }
        VNCType DefaultVNCApplication { get; }
        VNCSelectDisplayMode DefaultVNCSelectDisplayMode { get; }
        WebBrowserApplication DefaultWebBrowserApplication { get; }

        bool DisableAppleScript { get; }
        bool DisableMultiThreadLoading { get; set; }
        bool DisableExecuteTypingMacroBalloon { get; }
        bool DisableRibbonMac { get; }
        bool DisableFooterMac { get; }
        DuoCapability DuoAutoCapability { get; set; }
        FreeRDPCodecLevel FreeRDPCodecLevel { get; }
        FreeRDPGatewayTransport FreeRDPGatewayTransport { get; }
        string GoogleAuthenticatorAccountNameOverride { get; }
        string HttpBrowserLinkerApplicationKey { get; }
        int LogMeInProcessTime { get; }
        int SELROVIAPasswordPatternMaxItem { get; }
        int NotificationExpiringDays { get; }
        /// <summary>
        /// Unlike NotificationExpiringDays and NotificationExpiringWarrantyDays, this value and the
        /// software renewal days below have setters, so callers can change them through the
        /// interface.
        /// </summary>
        int NotificationExpiringPassportDays { get; set; }
        int NotificationExpiringSoftwareRenewalDays { get; set; }
        int NotificationExpiringWarrantyDays { get; }
        OfflineSecurity OfflineSecurity { get; }
        OptionEncryption OptionEncryption { get; }
        OptionExtension OptionExtension { get; }
        IOption Options { get; }
        OptionSensitive OptionSensitive { get; }
        /// <summary>
        /// The setter lets code outside the implementation mark the options as loaded or not
        /// loaded.
        /// </summary>
        bool OptionsLoaded { get; set; }
        PingConnectionMethod PingConnectionMethod { get; set; }
        int PingTimeout { get; set; }
        LinuxUITheme Theme { get; set; }
        string RDPApplicationPathOverride { get; }
        HostValue SelectHostByOption { get; set; }
        int ServicesSearchTimeout { get; }
        bool ShowTabsOnUndockedWindows { get; }
        /// <summary>
        /// A plain EventHandler is taken, so the registered callback receives only a sender and
        /// EventArgs.
        /// </summary>
        void AddBeforeSaveAllOptionExtension(EventHandler beforeSaveAllOptionExtension);
        void BackupCurrentOptionFileName();
        void ClearLocalLicenseToken();
        void SetDataSourceToDefault(System.Guid datasourceID);
        bool IsDebugLevel(DebugLevel level);
        void LoadDefaultOption();
        void LoadOptions();
        /// <summary>
        /// Reads the sensitive options again from their file.
        /// </summary>
        void LoadSensitiveOptions();
        void SaveOptionsEncryption();
        void SaveOptionExtension();
        /// <summary>
        /// forceSave is false when omitted, so SaveOptions() and SaveOptions(false) make the same
        /// call.
        /// </summary>
        void SaveOptions(bool forceSave = false);
        void SaveOptionsSensitive();
    }
}
