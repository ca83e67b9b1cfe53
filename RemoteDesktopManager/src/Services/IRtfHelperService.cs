/*
 * Declares a service that converts RTF markup to plain text.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRtfHelperService : IService
    {
        string ToText(string rtf);
    }
}
