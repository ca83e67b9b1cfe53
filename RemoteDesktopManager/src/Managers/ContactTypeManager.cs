using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static facade over ContactTypeService for contact descriptors, display names and type IDs.
    /// </summary>
    internal static class ContactTypeManager
    {
        internal static ContactTypeDescriptor[] Descriptors => ContactTypeService.Descriptors;

        /// <summary>Shows a contact's credentials for editing, or only for viewing.</summary>
        internal static void EditContactCredentials(global::RemoteDesktopManager.AddOn.CredentialInfo credentialInfo, bool isViewMode) => UIService.EditContactCredentials(credentialInfo, isViewMode);

        /// <summary>
        /// Overloads: one formats a name from a contact ID, the other from the contact connection
        /// itself.
        /// </summary>
        internal static string FormatContactName(string contactID)
        {
            return ContactTypeService.FormatContactName(contactID);
        }

        internal static string FormatContactName(Connection contactConnection)
        {
            return ContactTypeService.FormatContactName(contactConnection);
        }

        /// <summary>
        /// Takes ContactConnectionType, not ConnectionType, so it builds contact type IDs only.
        /// </summary>
        internal static string GetTypeID(ContactConnectionType connectionType, string connectionSubType)
        {
            return ContactTypeService.GetTypeID(connectionType, connectionSubType);
        }

        /// <summary>
        /// The name a software licence's contact shows: its own name when custom, else the linked contact's.
        /// </summary>
        internal static string GetSoftwareContactName(ConnectionEngine engine, SoftwareContactItem softwareContact)
        {
            return softwareContact.GetFormattedName(engine);
        }
    }
}
