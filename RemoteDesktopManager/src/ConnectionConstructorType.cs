using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define the type of construction pattern (delayed or upfront) 
    /// </summary>
    public enum ConnectionConstructorType
    {
        /// <summary>
        /// Descriptions are resource keys.
        /// </summary>
        [Description("Common_Default")]
        Default,

        [Description("Main_Menu_Session_ConstructorType_Delayed")]
        Delayed,

        [Description("Main_Menu_Session_ConstructorType_Upfront")]
        Upfront
    }
}
