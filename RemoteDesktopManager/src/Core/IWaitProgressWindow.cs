/*
 * A wait window whose message text and int progress value can be updated by the caller.
 */
namespace Core
{
    public interface IWaitProgressWindow
    {
        void SetMessage(string message);
        void SetProgress(int progress);
    }
}
