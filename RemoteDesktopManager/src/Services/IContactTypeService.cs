/*
 * Declares lookups for contact types keyed by a ContactConnectionType and string subtype, and
 * contact-name formatting from either an ID string or a contact Connection.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IContactTypeService : IService
    {
        ContactTypeDescriptor[] Descriptors { get; }

        ContactTypeDescriptor Find(ContactConnectionType connectionType, string connectionSubType);
        string FormatContactName(string contactID);
        string FormatContactName(Connection contactConnection);
        string GetTypeID(ContactConnectionType connectionType, string connectionSubType);
    }
}
