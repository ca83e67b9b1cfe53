using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The contact kinds Kernel hands out (every ContactTypeDescriptor class of the core and of this program), and the
    /// contacts' names as the entries that link to them show them. It calls ContactTypeManager nowhere (that manager
    /// hands on to it).
    /// </summary>
    public class ContactTypeService : IContactTypeService
    {
        private ContactTypeDescriptor[] descriptors;

        public string ServiceName => "ContactTypeService";

        public ContactTypeDescriptor[] Descriptors => descriptors ??= DescriptorLoader.CreateAll<ContactTypeDescriptor>();

        /// <summary>
        /// The kind of that type and subtype (the contact descriptors match on neither by themselves).
        /// </summary>
        public ContactTypeDescriptor Find(ContactConnectionType connectionType, string connectionSubType)
            => Descriptors.FirstOrDefault(d => d.ConnectionType == connectionType && string.Equals(d.SubType, connectionSubType ?? string.Empty, System.StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The name of the global contact with that ID; empty when none has it.
        /// </summary>
        public string FormatContactName(string contactID)
        {
            if (string.IsNullOrEmpty(contactID))
            {
                return string.Empty;
            }

            var contact = EngineCurrencyManager.CurrentUIEngine?.GlobalContacts
                .FirstOrDefault(c => string.Equals(c.ID.ToString(), contactID, StringComparison.OrdinalIgnoreCase));
            return FormatContactName(contact);
        }

        /// <summary>
        /// A contact is shown under its entry's name, with its variables expanded.
        /// </summary>
        public string FormatContactName(Connection contactConnection) => contactConnection?.GetNameExpanded() ?? string.Empty;

        /// <summary>
        /// The kind's name followed by its subtype, as the other registries build theirs.
        /// </summary>
        public string GetTypeID(ContactConnectionType connectionType, string connectionSubType)
            => string.IsNullOrEmpty(connectionSubType) ? connectionType.ToString() : connectionType + connectionSubType;
    }
}
