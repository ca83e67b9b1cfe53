using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The option service Kernel hands out: it holds the options, their extension, sensitive and encryption parts,
    /// reads them as XML from the options file the file service names (the three parts beside it, the extension under
    /// the application descriptor's name) and saves each where it was read. Until they are read, the options are the
    /// defaults.
    /// </summary>
    public class OptionService : IOptionService
    {
        private EventHandler beforeSaveAllOptionExtension;

        private Option options = new Option();

        public string ServiceName => "OptionService";

        public bool AllowTabArrangement => options.AllowTabArrangement;

        public bool AllowTabUndocking => options.AllowTabUndocking;

        public bool CheckForUpdateIncludeBeta => options.CheckForUpdateIncludeBeta;

        public AutoUpdateType CheckForUpdateType => options.CheckForUpdateType;

        public int CommandLineCodePage => options.CommandLineCodePage;

        /// <summary>
        /// The statuses last chosen for the connection status report, kept while the application runs.
        /// </summary>
        public string[] ConnectionStatusReportSelectedStatusIDs { get; set; }

        public ConnectionCopyParameters CopyOptionParameters
        {
            get => options.CopyOptionParameters;
            set => options.CopyOptionParameters = value;
        }

        public bool CopyOptionResolveVariables
        {
            get => options.CopyOptionResolveVariables;
            set => options.CopyOptionResolveVariables = value;
        }

        public FtpApplication DefaultFtpApplication => options.DefaultFtpApplication;

        public WebBrowserApplication DefaultLogMeInApplication => options.DefaultLogMeInApplication;

        public bool DefaultOpenEmbedded => options.DefaultOpenEmbedded;

        public VNCType DefaultVNCApplication => options.DefaultVNCApplication;

        public VNCSelectDisplayMode DefaultVNCSelectDisplayMode => options.DefaultVNCSelectDisplayMode;

        public WebBrowserApplication DefaultWebBrowserApplication => options.DefaultWebBrowserApplication;

        public bool DisableAppleScript => options.DisableAppleScript;

        public bool DisableMultiThreadLoading
        {
            get => options.DisableMultiThreadLoading;
            set => options.DisableMultiThreadLoading = value;
        }

        public bool DisableExecuteTypingMacroBalloon => options.DisableExecuteTypingMacroBalloon;

        public bool DisableRibbonMac => options.DisableRibbonMac;

        public bool DisableFooterMac => options.DisableFooterMac;

        public DuoCapability DuoAutoCapability
        {
            get => options.DuoAutoCapability;
            set => options.DuoAutoCapability = value;
        }

        public FreeRDPCodecLevel FreeRDPCodecLevel => options.FreeRDPCodecLevel;

        public FreeRDPGatewayTransport FreeRDPGatewayTransport => options.FreeRDPGatewayTransport;

        public string GoogleAuthenticatorAccountNameOverride => options.GoogleAuthenticatorAccountNameOverride;

        public string HttpBrowserLinkerApplicationKey => OptionExtension.HttpBrowserLinkerApplicationKey;

        public int LogMeInProcessTime => options.LogMeInProcessTime;

        public int SELROVIAPasswordPatternMaxItem => options.SELROVIAPasswordPatternMaxItem;

        public int NotificationExpiringDays => options.NotificationExpiringDays;

        public int NotificationExpiringPassportDays
        {
            get => options.NotificationExpiringPassportDays;
            set => options.NotificationExpiringPassportDays = value;
        }

        public int NotificationExpiringSoftwareRenewalDays
        {
            get => options.NotificationExpiringSoftwareRenewalDays;
            set => options.NotificationExpiringSoftwareRenewalDays = value;
        }

        public int NotificationExpiringWarrantyDays => options.NotificationExpiringWarrantyDays;

        public OfflineSecurity OfflineSecurity => OptionSensitive.OfflineSecurity;

        public OptionEncryption OptionEncryption { get; private set; } = new OptionEncryption();

        public OptionExtension OptionExtension { get; private set; } = new OptionExtension();

        public IOption Options => options;

        public OptionSensitive OptionSensitive { get; private set; } = new OptionSensitive();

        public bool OptionsLoaded { get; set; }

        public PingConnectionMethod PingConnectionMethod
        {
            get => options.PingConnectionMethod;
            set => options.PingConnectionMethod = value;
        }

        public int PingTimeout
        {
            get => options.PingTimeout;
            set => options.PingTimeout = value;
        }

        public LinuxUITheme Theme
        {
            get => options.LinuxTheme;
            set => options.LinuxTheme = value;
        }

        public string RDPApplicationPathOverride => options.RDPApplicationPathOverride;

        /// <summary>
        /// How the computer selector last looked hosts up, kept while the application runs.
        /// </summary>
        public HostValue SelectHostByOption { get; set; }

        public int ServicesSearchTimeout => options.ServicesSearchTimeout;

        public bool ShowTabsOnUndockedWindows => options.ShowTabsOnUndockedWindows;

        private static string OptionFileName => FileManager.CurrentOptionFileName;

        private static string EncryptionFileName => Path.ChangeExtension(OptionFileName, ".Encryption.cfg");

        private static string ExtensionFileName => Path.Combine(Path.GetDirectoryName(OptionFileName) ?? string.Empty, ApplicationManager.Descriptor.OptionExtensionFileName);

        private static string SensitiveFileName => Path.ChangeExtension(OptionFileName, ".Sensitive.cfg");

        public void AddBeforeSaveAllOptionExtension(EventHandler beforeSaveAllOptionExtension) => this.beforeSaveAllOptionExtension += beforeSaveAllOptionExtension;

        /// <summary>
        /// Copies the options file beside itself (name.bak) before it is replaced.
        /// </summary>
        public void BackupCurrentOptionFileName()
        {
            if (File.Exists(OptionFileName))
            {
                File.Copy(OptionFileName, OptionFileName + ".bak", true);
            }
        }

        /// <summary>
        /// This version's options keep no licence token, so there is none to clear.
        /// </summary>
        public void ClearLocalLicenseToken()
        {
        }

        /// <summary>
        /// Marks the data source with this ID as the default one, and no other.
        /// </summary>
        public void SetDataSourceToDefault(Guid datasourceID)
        {
            foreach (var dataSource in OptionSensitive.DataSources)
            {
                dataSource.IsDefault = dataSource.ID == datasourceID;
            }

            SaveOptionsSensitive();
        }

        public bool IsDebugLevel(DebugLevel level) => options.IsDebugLevel(level);

        /// <summary>
        /// The default configuration file's options replace the current ones, and are saved in their place.
        /// </summary>
        public void LoadDefaultOption()
        {
            options = SerializationManager.LoadObjectFromFile<Option>(FileManager.DefaultConfigurationFileName, true);
            SaveOptions(true);
        }

        public void LoadOptions()
        {
            options = SerializationManager.LoadObjectFromFile<Option>(OptionFileName, true);
            OptionExtension = SerializationManager.LoadObjectFromFile<OptionExtension>(ExtensionFileName, true);
            OptionEncryption = SerializationManager.LoadObjectFromFile<OptionEncryption>(EncryptionFileName, true);
            OptionSensitive = SerializationManager.LoadObjectFromFile<OptionSensitive>(SensitiveFileName, true);
            OptionSensitive.IsLoaded = true;
            OptionSensitive.InitializeOptionsSensitive();
            OptionsLoaded = true;
        }

        public void LoadSensitiveOptions()
        {
            OptionSensitive = SerializationManager.LoadObjectFromFile<OptionSensitive>(SensitiveFileName, true);
            OptionSensitive.IsLoaded = true;
        }

        public void SaveOptionsEncryption() => Save(EncryptionFileName, OptionEncryption);

        /// <summary>
        /// The handlers added by AddBeforeSaveAllOptionExtension put their state in the extension first.
        /// </summary>
        public void SaveOptionExtension()
        {
            beforeSaveAllOptionExtension?.Invoke(this, EventArgs.Empty);
            Save(ExtensionFileName, OptionExtension);
        }

        public void SaveOptions(bool forceSave = false)
        {
            Save(OptionFileName, Options, forceSave);
        }

        public void SaveOptionsSensitive() => Save(SensitiveFileName, OptionSensitive);

        /// <summary>
        /// Nothing is written before the options are read (the defaults would replace the saved ones), unless forced.
        /// </summary>
        private void Save(string fileName, object value, bool force = false)
        {
            if (!OptionsLoaded && !force)
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(fileName) ?? ".");
            SerializationManager.SaveObjectToFile(fileName, value);
        }
    }
}
