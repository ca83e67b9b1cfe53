namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The SimpleHelp session add-on. Its settings are Core.SimpleHelpConfiguration's XML in the entry's
    /// AddOn.Properties; AddOnSimpleHelpSettingsViewController is marked as its editor by this type.
    /// </summary>
    public class SimpleHelpAddOn
    {
    }
}
