/*
 * Declares challenge results: one carries a friendly name and text, the other a response, and both
 * expose Cancel.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IUserChallengeResult
    {
        bool Cancel { get;  }
        string FriendlyName { get; }
        string FriendlyText { get; }
    }

    public interface IUserChallengeQuestionResult
    {
        bool Cancel { get; }
        string Response { get; }
    }
}
