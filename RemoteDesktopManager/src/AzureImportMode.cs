using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How the ADD on need to import to connection sesion
    /// </summary>
    public enum AzureImportMode
    {
        /// <summary>
        /// Descriptions are resource keys for the displayed text.
        /// </summary>
        [Description("General_CreateNewSubscription")]
        NewSubscription,
        [Description("Common_ExistingConsoleSubscriptions")]
        ExistingConsoleSubscriptions
    }
}
