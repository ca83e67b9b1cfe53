/*
 * Forwards data entry work to the kernel's DataEntryConnectionTypeService. This covers descriptors
 * and templates, creating an entry of a given kind, lookups, and the Touch methods that record a
 * copy, a view or supplied login credentials on an entry. Two members work locally.
 * GetDefaultAction maps the entry's DataEntryAction to an OpenConnectionMode by enum name.
 * TouchCopySerial reuses TouchCopyCustomData with the Serial label.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class DataEntryConnectionTypeManager
    {
        internal static DataEntryConnectionTypeDescriptor[] Descriptors => DataEntryConnectionTypeService.Descriptors;

        internal static DataEntryTemplate[] Templates => DataEntryConnectionTypeService.Templates;

        internal static Connection CreateConnection(DataEntryConnectionType connectionType)
        {
            return DataEntryConnectionTypeService.CreateConnection(connectionType);
        }

        /// <summary>
        /// The open mode of the data entry's own default action, matched by name (View, CopyPassword, ViewDashboard,
        /// Edit); Default, a null entry and the actions no open mode is named after give the default open.
        /// </summary>
        internal static OpenConnectionMode GetDefaultAction(Connection connection)
        {
            // A null entry or a missing DataEntry falls back to DataEntryAction.Default before any
            // name matching.
            var action = connection?.DataEntry?.DefaultAction ?? DataEntryAction.Default;

            // Enum.TryParse compares the action's member name, case-sensitively, with
            // OpenConnectionMode's names. For example, an Edit action gives
            // OpenConnectionMode.Edit when that name exists there, and a name with no match gives
            // Default.
            return System.Enum.TryParse(action.ToString(), out OpenConnectionMode mode) ? mode : OpenConnectionMode.Default;
        }

        internal static DataEntryConnectionTypeDescriptor Find(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return DataEntryConnectionTypeService.Find(connectionType, connectionSubType);
        }

        internal static ConnectionCustomAction[] GetEnabledClipboardCustomAction(Connection connection)
        {
            return DataEntryConnectionTypeService.GetEnabledClipboardCustomAction(connection);
        }

        internal static string GetHost(Connection connection)
        {
            // The service's second argument is always false here, and callers cannot change it.
            return DataEntryConnectionTypeService.GetHost(connection, false);
        }

        internal static string GetTypeID(DataEntryConnectionType connectionType,string subType)
        {
            return DataEntryConnectionTypeService.GetTypeID(connectionType, subType);
        }

        internal static void SuppliedLoginCredentials(Connection connection, OpenSessionComment comment)
        {
            DataEntryConnectionTypeService.SuppliedLoginCredentials(connection, comment);
        }

        /// <summary>
        /// When logMessage is omitted, the Open, Close and Log flags are all set. prompt may be
        /// null.
        /// </summary>
        internal static void TouchCopyCustomData(Connection connection, string customDataLabel, OpenSessionComment prompt = null, ConnectionLogMessage logMessage = ConnectionLogMessage.Open | ConnectionLogMessage.Close | ConnectionLogMessage.Log)
        {
            DataEntryConnectionTypeService.TouchCopyCustomData(connection, customDataLabel, prompt, logMessage);
        }

        internal static void TouchLoginCredentials(Connection connection, OpenSessionComment prompt)
        {
            DataEntryConnectionTypeService.TouchLoginCredentials(connection, prompt);
        }

        /// <summary>
        /// Records that the entry's password was shown, with the reveal comment.
        /// </summary>
        internal static void TouchViewPassword(Connection connection, OpenSessionComment prompt)
        {
            DataEntryConnectionTypeService.TouchViewPassword(connection, prompt);
        }

        internal static void TouchCopyDomain(Connection connection, OpenSessionComment prompt, string description = null)
        {
            DataEntryConnectionTypeService.TouchCopyDomain(connection, prompt, description);
        }

        internal static void TouchCopyPassword(Connection connection, OpenSessionComment prompt, string description = null)
        {
            DataEntryConnectionTypeService.TouchCopyPassword(connection, prompt, description);
        }

        internal static void TouchCopyUserName(Connection connection, OpenSessionComment prompt, string description = null)
        {
            // Unlike the domain and password forms, this call passes a fourth argument, null, to
            // the service.
            DataEntryConnectionTypeService.TouchCopyUserName(connection, prompt, description, null);
        }

        /// <summary>
        /// The serial is logged as the copied datum labelled Serial.
        /// </summary>
        internal static void TouchCopySerial(Connection connection, OpenSessionComment prompt = null)
        {
            // prompt, possibly null, is passed on, and logMessage takes its default of Open, Close
            // and Log.
            TouchCopyCustomData(connection, Properties.UIResources.lblSerial, prompt);
        }
    }
}
