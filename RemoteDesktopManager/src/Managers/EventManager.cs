/*
 * Hands an entry's event handling to the kernel's EventService. This covers the security warning,
 * the risky-event check, and the OnConnectionInit, OnBeforeConnect, OnAfterConnect and
 * OnBeforeDisconnect steps, each returning the service's bool. ExecuteTypingMacro is the
 * exception: it reads the entry's Events settings and passes them to SendKeyManager.
 */
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class EventManager
    {
        internal static void CheckEventSecurityWarning(Connection connection)
        {
            EventService.CheckEventSecurityWarning(connection);
        }

        internal static bool ContainsRiskyEvent(Connection connection)
        {
            return EventService.ContainsRiskyEvent(connection);
        }

        /// <summary>
        /// The only Execute method that also takes the engine. OnBeforeConnect takes the
        /// open-session comment instead.
        /// </summary>
        internal static bool ExecuteOnAfterConnect(Connection connection, ConnectionEngine engine)
        {
            return EventService.ExecuteOnAfterConnect(connection, engine);
        }

        internal static bool ExecuteOnBeforeConnect(Connection connection, OpenSessionComment prompt)
        {
            return EventService.ExecuteOnBeforeConnect(connection, prompt);
        }

        internal static bool ExecuteOnBeforeDisconnect(Connection connection)
        {
            return EventService.ExecuteOnBeforeDisconnect(connection);
        }

        internal static bool ExecuteOnConnectionInit(Connection connection)
        {
            return EventService.ExecuteOnConnectionInit(connection);
        }

        /// <summary>
        /// Types the entry's after-connection typing macro into the focused window, with the
        /// entry's key and command delays, as the macro session tool types its own.
        /// </summary>
        internal static void ExecuteTypingMacro(Connection connection)
        {
            // The macro text, key delay and command delay all come from the entry's Events
            // settings, and the entry's AllowPasswordVariable flag goes last.
            SendKeyManager.Send(connection.Events.AfterConnectionTypingMacro, connection.Events.AfterConnectionTypingMacroDelayValue,
                connection.Events.AfterConnectionTypingMacroCommandDelayValue, connection, connection.AllowPasswordVariable);
        }

    }
}
