/*
 * Brackets a section of code in the debug log. Construction writes "<text>::Begin" and Dispose
 * writes "<text>::End", both with the same level and force flag, so a using block marks where the
 * section starts and ends.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public record DebugLogger : System.IDisposable
    {
        private readonly DebugLevel level;
        private readonly string text;
        private readonly bool force;

        public DebugLogger(string text, DebugLevel level = DebugLevel.Info, bool force = false)
        {
            this.text = text;
            this.level = level;
            this.force = force;

            LogManager.LogDebug(this.text + "::Begin", this.level, this.force);
        }
        public void Dispose()
        {
            LogManager.LogDebug(this.text + "::End", this.level, this.force);
        }
    }
}
