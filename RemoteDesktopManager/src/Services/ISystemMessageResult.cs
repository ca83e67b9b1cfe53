/*
 * Carries the one settable choice from a system message: don't show it again.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISystemMessageResult
    {
        bool DontShowMessageAgain { get; set; }
    }
}
