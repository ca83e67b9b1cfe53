/*
 * Declares a logger that records a message together with a LogType.
 */
namespace Cytenia.SDK.Interfaces {
    public interface ILogger {
        void SaveLog(string message, LogType type);
    }
}
