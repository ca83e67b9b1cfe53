/*
 * Declares the read-write application settings an implementation must expose, covering language,
 * entry touch behaviour, RDP connection and toolbar options, terminal options, loading and caching
 * switches, mouse acceleration, deprecated item visibility and the Wake-on-LAN target. Every
 * member is a get/set property, so the interface holds no behaviour of its own and callers read
 * and change settings only through it. Several member types come from the Options namespace
 * imported above.
 */
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Daldevel.RemoteDesktopManager.Business
{
    public interface IAppConfigOptions
    {
        string CurrentLanguage { get; set; }
        EntryTouchAction EntryTouchAction { get; set; }
        FreeRDPCodecLevel FreeRDPCodecLevel { get; set; }
        bool HideRepositorySelector { get; set; }
        /// <summary>
        /// OverrideLanguage is a flag separate from CurrentLanguage, and the interface itself does
        /// not tie the two together.
        /// </summary>
        bool OverrideLanguage { get; set; }
        DefaultBoolean RDPLogOffWhenDisconnecting { get; set; }
        bool ReOpenLastDatasource { get; set; }
        AuthentificationLevel RDPAuthenticationLevel { get; set; }
        ToolbarOrientation RDPToolbarOrientation { get; set; }
        TerminalOption Terminal { get; set; }
        bool RDPUseMinimalistToolbar { get; set; }
        bool AlwaysSaveMinimalistToolbarLastPosition { get; set; }
        DraggableMode RDPToolbarDraggableMode { get; set; }
        SspiModuleType RDPSspiModuleType { get; set; }
        RDPAuthenticationPackage RDPAuthenticationPackage { get; set; }
        RDPLogOffMacroType RDPLogOffMacroType { get; set; }
        SecretServerVersion SecretServerVersion { get; set; }
        int RDPTcpAcknowledgementTimeout { get; set; }
        bool DisableMultiThreadLoading { get; set; }
        bool DisableResilientDatabaseConnectionHandling { get; set; }
        int LongPressDelay { get; set; }
        bool DisableOfflineMultiThread { get; set; }
        bool DisableTimedCaches { get; set; }
        bool UseMouseAcceleration { get; set; }
        int MouseAccelerationSpeed { get; set; }
        bool ShowDeprecatedDataSource { get; set; }
        bool ShowDeprecatedEntry { get; set; }
        /// <summary>
        /// The broadcast address is held as a string, and its port is kept separately in
        /// WakeOnLanPort.
        /// </summary>
        string WakeOnLANBroadcastIPAddress { get; set; }
        int WakeOnLanPort { get; set; }
    }
}
