/*
 * A viewer that takes debug and profiler text lines and reports whether it is visible.
 */
namespace Core
{
    public interface IProfilingViewer
    {
        bool Visible { get; }
        void LogDebug(string text);
        void LogProfiler(string text);
    }
}
