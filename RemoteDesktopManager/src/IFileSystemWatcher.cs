/*
 * Abstracts change watching on files: a Changed event, the path, filter and NotifyFilters to
 * watch, a Latency span, and EnableRaisingEvents to switch events on or off.
 */
using System.IO;

namespace Daldevel.RemoteDesktopManager
{
    public interface IFileSystemWatcher
    {
        event FileSystemEventHandler Changed;

        bool EnableRaisingEvents { get; set; }
        string Filter { get; set; }
        System.TimeSpan Latency { get; set; }
        NotifyFilters NotifyFilter { get; set; }
        string Path { get; set; }
    }
}
