/*
 * Declares an IService with three read-only flags, reporting local and shared access separately
 * from overall access.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPasswordTemplateService : IService
    {
        bool HasAccess { get; }
        bool HasLocalAccess { get; }
        bool HasSharedAccess { get; }
    }
}
