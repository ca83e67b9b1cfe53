/*
 * Declares sixteen check-out comment modes, numbered 0 (Default) to 15 (Local).
 */
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum CheckOutCommentMode
    {
        [Description("Default")]
        Default,
        /// <summary>
        /// True is described as Required but holds 1, a different value from the Required member,
        /// which holds 5.
        /// </summary>
        [Description("Required")]
        True,
        [Description("Not required")]
        False,
        Inherited,
        NoCheckedOutAlert,
        Required,
        Optional,
        InheritNone,
        InheritCustom,
        VariableRequired,
        Disabled,
        Inherit,
        Unsupported,
        NotUsed,
        NoPrompt,
        Local,
    }
}
