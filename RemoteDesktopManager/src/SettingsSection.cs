/*
 * Lists the sections of the settings, grouped by the comments into default settings, connection
 * settings, read-only entry information and miscellaneous sections.
 */
namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// No member has an explicit value, so values count from 0 in declaration order (General = 0,
    /// TemplateSettings = 1), and inserting a member shifts every later value.
    /// </summary>
    public enum SettingsSection
    {
        //Default Settings
        General,
        TemplateSettings,
        Description,
        Documentation,
        UserInterface,
        CustomFields,
        VPNSSHGateway,
        Permissions,
        PasswordManagement,
        SecuritySettings,
        SessionRecording,
        //Connection Settings
        RootSettings,
        Asset,
        JumpHost,
        Events,
        OneTimePassword,
        SubConnection,
        Logs,
        //Read Only Information
        EntryInformation,
        //Misc
        Variables,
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
        WakeOnLAN
    }
}
