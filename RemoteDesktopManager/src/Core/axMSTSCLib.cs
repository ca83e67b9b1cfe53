/*
 * Declares event delegates and event-argument classes for disconnect, fatal error and warning
 * events. Each argument class carries a single int code that is set by its constructor.
 */
namespace Core
{
    public class axMSTSCLib
    {
        /// <summary>
        /// The three delegates are nested in axMSTSCLib, so callers name them as
        /// axMSTSCLib.IMsTscAxEvents_OnDisconnectedEventHandler and so on.
        /// </summary>
        public delegate void IMsTscAxEvents_OnDisconnectedEventHandler(object sender, IMsTscAxEvents_OnDisconnectedEvent e);

        public delegate void IMsTscAxEvents_OnFatalErrorEventHandler(object sender, IMsTscAxEvents_OnFatalErrorEvent e);

        public delegate void IMsTscAxEvents_OnWarningEventHandler(object sender, IMsTscAxEvents_OnWarningEvent e);
    }

    /// <summary>
    /// Public fields, not properties: each one is assigned once by the constructor and can be
    /// overwritten by handlers.
    /// </summary>
    public class IMsTscAxEvents_OnDisconnectedEvent
    {
        public int DiscReason;

        public IMsTscAxEvents_OnDisconnectedEvent(
            int discReason
        )
        {
            this.DiscReason = discReason;
        }
    }

    public class IMsTscAxEvents_OnFatalErrorEvent
    {
        public int ErrorCode;

        public IMsTscAxEvents_OnFatalErrorEvent(int errorCode
        )
        {
            this.ErrorCode = errorCode;
        }
    }

    public class IMsTscAxEvents_OnWarningEvent
    {
        public int WarningCode;

        public IMsTscAxEvents_OnWarningEvent(int warningCode)
        {
            this.WarningCode = warningCode;
        }
    }
}
