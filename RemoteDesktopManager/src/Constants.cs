/*
 * Groups string constants in static classes: file extensions with their leading dot, operating
 * system names and their upper-case forms, and registry key paths and value names. As const
 * fields, their values are compiled into each caller.
 */
namespace Daldevel.RemoteDesktopManager
{
    public static class ExtensionConsts
    {
        public const string ADD_ON_EXTENSION = ".dll";

        public const string AUTOHOTKEY_EXTENSION = ".ahk";

        public const string AUTOIT_EXTENSION = ".au3";

        public const string AVI_EXTENSION = ".avi";

        public const string BAT_EXTENSION = ".bat";

        public const string BMP_EXTENSION = ".bmp";

        public const string CERTIFICATE_EXTENSION = ".pfx";

        public const string CSV_EXTENSION = ".csv";

        /// <summary>
        /// Same value as OFFLINE_EXTENSION_SQLITE, so a ".db" file matches both constants.
        /// </summary>
        public const string DB_EXTENSION = ".db";

        public const string DEBUG_EXTENSION = ".debug";

        public const string DOD_EXTENSION = ".dod";

        public const string EMAIL_EXTENSION = ".msg";

        public const string EXCEL_EXTENSION = ".xlsx";

        public const string EXE_EXTENSION = ".exe";

        public const string FLV_EXTENSION = ".flv";

        public const string HTM_EXTENSION = ".htm";

        public const string HTML_EXTENSION = ".html";

        public const string ICA_EXTENSION = ".ica";

        public const string ICO_EXTENSION = ".ico";

        /// <summary>
        /// Unlike the other extensions, this value begins with a wildcard.
        /// </summary>
        public const string INVENTORY_EXTENSION = "*.inv";

        public const string JITBIT_MARCO_EXTENSION = ".mcr";

        public const string JPG_EXTENSION = ".jpg";

        public const string LOG_EXTENSION = ".log";

        public const string MKV_EXTENSION = ".mkv";

        public const string MP4_EXTENSION = ".mp4";

        public const string MPG_EXTENSION = ".mpg";

        public const string MSI_EXTENSION = ".msi";

        public const string OFFLINE_EXTENSION = ".off";

        public const string OFFLINE_EXTENSION_MCDF = ".mcdf";

        public const string OFFLINE_EXTENSION_SQLITE = ".db";

        public const string OFFLINE_SEC_EXTENSION = ".sec";

        public const string ONENOTE_EXTENSION = ".one";

        public const string OPTION_EXTENSION_FILE_NAME_BACKUP_EXTENSION = ".exb";

        public const string OPTION_FILE_NAME_BACKUP_EXTENSION = ".bak";

        public const string OPTION_FILE_NAME_BEFORE_IMPORT_BACKUP_EXTENSION = ".old";

        public const string PASSWORD_EXTENSION = ".pwd";

        public const string PBK_EXTENSION = ".pbk";

        public const string PCF_EXTENSION = ".pcf";

        public const string PDF_EXTENSION = ".pdf";

        public const string PNG_EXTENSION = ".png";

        public const string POWERPOINT_EXTENSION = ".pptx";

        public const string PS1_EXTENSION = ".ps1";

        public const string PVM_EXTENSION = ".pvm";

        public const string RDD_EXTENSION = ".rdd";

        public const string RDM_EXTENSION = ".rdm";

        public const string RDM_EXTENSION_JUMP = ".rdmj";

        public const string RDMO_EXTENSION = ".rdmo";

        public const string RDP_EXTENSION = ".rdp";

        public const string RDT_EXTENSION = ".rdt";

        public const string RTF_EXTENSION = ".rtf";

        public const string RTS_EXTENSION = ".rts";

        public const string RTSX_EXTENSION = ".rtsx";

        public const string RTSZ_EXTENSION = ".rtsz";

        public const string SECURITY_SHARE_KEY_EXTENSION = ".shk";

        public const string SQL_EXTENSION = ".sql";

        public const string TXT_EXTENSION = ".txt";

        public const string VBSCRIPT_EXTENSION = ".vbs";

        public const string VISIO_EXTENSION = ".vsdx";

        public const string VMCX_EXTENSION = ".vmcx";

        public const string VNC_EXTENSION = ".vnc";

        public const string WMV_EXTENSION = ".wmv";

        public const string XML_EXTENSION = ".xml";

        public const string ZIP_EXTENSION = ".zip";
    }

    public static class OSConsts
    {
        /// <summary>
        /// Each *Invariant constant is the upper-case form of a name, and OS X has two spellings.
        /// </summary>
        public const string Linux = "Linux";
        public const string LinuxInvariant = "LINUX";
        public const string Mac = "Mac";
        public const string MacInvariant = "MAC";
        public const string None = "None";
        public const string Unix = "Unix";
        public const string UnixInvariant = "UNIX";
        public const string Windows = "Windows";
        public const string Windows2012R2 = "Windows Server 2012 R2";
        public const string WindowsInvariant = "WINDOWS";
        public const string OSXInvariant = "OS X";
        public const string OSX2Invariant = "OSX";
    }

    /// <summary>
    /// Define RDM access
    /// </summary>
    public static class RegistryConsts
    {

        /// <summary>
        /// The same text as SECURITY_SHARE_KEY_EXTENSION, but without the dot.
        /// </summary>
        public const string REGISTRY_SHARED_PASSWORD_SECURITY_PROVIDER_VALUE = "shk";

        public const string REGISTRY_FORCE_LOGIN_VALUE = "ForceLogin";//include on [Restriction]
        public const string REGISTRY_OPTION_ALWAYS_PROMPT_FOR_PASSPHRASE = "AlwaysPromptForPassphrase";
        public const string REGISTRY_OPTION_DISABLE_ONLINE_ACCOUNT = "DisableOnlineAccount";
        public const string REGISTRY_OPTION_DISABLE_AUTO_UPDATE = "DisableAutoUpdate";
        public const string REGISTRY_OPTION_IS_DEVELOPMENT_COMPUTER = "IsDevelopmentComputer";
        public const string REGISTRY_OPTION_PATH_KEY_NAME = "OptionPath";
        /// <summary>
        /// The Windows value that denies Remote Desktop connections when it is non-zero. It lives
        /// under REGISTRY_RDP_ENABLED_PATH.
        /// </summary>
        public const string REGISTRY_RDP_ENABLED_NAME = "fDenyTSConnections";
        /// <summary>
        /// The *_PATH constants are verbatim strings, so their backslashes are literal. They are
        /// subkey paths with no hive prefix, so the caller chooses the hive.
        /// </summary>
        public const string REGISTRY_RDP_ENABLED_PATH = @"System\CurrentControlSet\Control\Terminal Server";
        public const string REGISTRY_RDP_USER_AUTHENTICATION_VALUE = "UserAuthentication";
        /// <summary>
        /// Holds the same value name as REGISTRY_REMOTEAPP_ALLOW_UNLISTED_PROGRAMS_NAME.
        /// </summary>
        public const string REGISTRY_REMOTEAPP_ALLOW_UNLISTED_NAME = "fAllowUnlistedRemotePrograms";
        public const string REGISTRY_REMOTEAPP_ALLOW_UNLISTED_PROGRAMS_NAME = "fAllowUnlistedRemotePrograms";
        public const string REGISTRY_REMOTEAPP_DISABLE_CAMERA_NAME = "fDisableCam";
        public const string REGISTRY_REMOTEAPP_ENABLED_NAME = "RDM_RemoteApp_isEnabled";
        public const string REGISTRY_REMOTEAPP_ENABLE_TIMEZONE_REDIRECT_NAME = "fEnableTimeZoneRedirection";
        public const string REGISTRY_REMOTEAPP_VIRTUALIZE_GRAPHICS_NAME = "fEnableVirtualizedGraphics";
        public const string REGISTRY_SERVER_PORT_PATH = @"SYSTEM\CurrentControlSet\Control\Terminal Server\WinStations\RDP-Tcp";
        /// <summary>
        /// The value under REGISTRY_SERVER_PORT_PATH that holds the port Remote Desktop listens on.
        /// </summary>
        public const string REGISTRY_SERVER_PORT_VALUE = "PortNumber";
        public const string REGISTRY_TERMINAL_SERVICES_PATH = @"SOFTWARE\Policies\Microsoft\Windows NT\Terminal Services";
        public const string REGISTRY_TSAPPALLOWLIST_APPLICATIONS_NAME = "Applications";
        /// <summary>
        /// Equals REGISTRY_TSAPPALLOWLIST_PATH followed by "\Applications".
        /// </summary>
        public const string REGISTRY_TSAPPALLOWLIST_APPLICATIONS_PATH = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Terminal Server\TsAppAllowList\Applications";
        public const string REGISTRY_TSAPPALLOWLIST_PATH = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Terminal Server\TsAppAllowList";
    }
}
