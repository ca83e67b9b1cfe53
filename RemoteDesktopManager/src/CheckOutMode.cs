/*
 * Shared-model check-out modes, numbered implicitly from Default (0) to Local (26).
 */
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum CheckOutMode
    {
        Default,
        /// <summary>
        /// Only NotSupported (1) carries a Description; the other members have none.
        /// </summary>
        [Description("Not supported")]
        NotSupported,
        Automatic,
        Manual,
        Inherited,
        Optional,
        CopyOnNew,
        InheritCheckIn,
        InheritNone,
        InheritCheckInWithException,
        InheritCustom,
        ManualCheckIn,
        ManualCheckInWithException,
        Inherit,
        Locked,
        Disabled,
        NoCheckout,
        Prompt,
        Forbidden,
        Force,
        JustConnecting,
        OneTimeUse,
        CopyOrShowWithCheckOut,
        Exclusive,
        Disposable,
        InUse,
        Local,
    }
}
