/*
 * Read-only result of a yes/no prompt with a don't-ask-again flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IDontAskAgainYesNoQuestionResult
    {
        bool DontAskAgain { get; }

        bool Cancel { get; }
    }
}
