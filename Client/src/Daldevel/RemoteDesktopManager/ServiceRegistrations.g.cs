using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Rpc;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Managers.CategoryColorCoding;

namespace Daldevel.RemoteDesktopManager;

public static class GeneratedServiceRegistrations
{
    public static void Enumerate(IServiceRegistrationVisitor visitor)
    {
        visitor.Visit<BookmarkManager, BookmarkManager>(@default: false);
        visitor.Visit<CategoryColorCodingManager, CategoryColorCodingManager>(@default: false);
    }

    public static (Type Service, Type[] Interfaces)[] Registrations { get; } = new (Type, Type[])[]
    {
        (typeof(BookmarkManager), [
            typeof(BookmarkManager)
        ]),
        (typeof(CategoryColorCodingManager), [
            typeof(CategoryColorCodingManager)
        ]),
    };
}
