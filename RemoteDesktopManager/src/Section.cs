/*
 * Enum of section names with no explicit values, so the members take 0 through 38 in declaration
 * order and default(Section) is General.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum Section
    {
        General,
        TemplateSettings,
        Description,
        UserInterface,
        CustomFields,
        VPNSSHGateway,
        Permissions,
        PasswordManagement,
        SecuritySettings,
        SessionRecording,
        RootSettings,
        Asset,
        JumpHost,
        Events,
        OneTimePassword,
        SubConnection,
        Logs,
        EntryInformation,
        Advanced,
        Tools,
        ControlUp,
        IntelAMT,
        IsOnline,
        RemoteDesktopCommander,
        RemoteManagement,
        HomePage,
        RemoteTools,
        Spiceworks,
        WakeOnLAN,
        Tags,
        View,
        VpnTunnelGateway,
        Security,
        Local,
        UI,
        Tunnels,
        Margin,
        PageSize,
        /// <summary>
        /// As the last member, _id takes 38; inserting or reordering members shifts the integer
        /// values of every member after that point.
        /// </summary>
        _id,
    }
}
