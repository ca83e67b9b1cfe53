// Stand-in for the Cytenia SDK (not to be had): where the host registers the store the SDK keeps its settings
// (the workspace's session) in, and the logger it reports to.
using Cytenia.SDK.Interfaces;

namespace Cytenia.SDK.Helpers
{
    public static class KeyValueHelper
    {
        public static IKeyValueStore Store { get; private set; }

        public static void RegisterStore(IKeyValueStore store) => Store = store;
    }

    public static class LogHelper
    {
        public static ILogger Logger { get; private set; }

        public static void RegisterLogger(ILogger logger) => Logger = logger;

        public static void Log(string message, LogType type) => Logger?.SaveLog(message, type);
    }
}
