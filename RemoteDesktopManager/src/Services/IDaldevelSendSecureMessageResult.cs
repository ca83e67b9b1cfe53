/*
 * Read-only result of composing a secure message: cancel flag, the message and an array of
 * recipient strings.
 */
using Daldevel.RemoteDesktopManager.Business;
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IDaldevelSendSecureMessageResult
    {
        bool Cancel { get; }
        DataSourceMessage Message { get; }
        string[] Recipients { get; }
    }
}
