using System;
using System.Globalization;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The console service Kernel hands out: runs the start's arguments and the ones a second instance or an
    /// Apple URL event hands on. The tree's only argument form is the custom-scheme link (rdm://...), which
    /// ProtocolHandlerManager parses into AutoOpenManager's pending request; the main window runs it when it is
    /// ready. Other arguments (macOS adds its own, e.g. -psn_..., -NSDocumentRevisionsDebugMode) are not this
    /// application's and are passed over. No console command exists in this version, so a run never returns an
    /// exit code and the start goes on (ConsoleMode and IsJump stay false).
    /// </summary>
    public class ConsoleService : IConsoleService
    {
        public string ServiceName => "ConsoleService";

        public bool ConsoleMode { get; private set; }

        public bool IsJump { get; private set; }

        /// <summary>
        /// Clears the console state before the next run (RDMProxy), so a previous run's state does not carry over.
        /// </summary>
        public void Reset()
        {
            ConsoleMode = false;
            IsJump = false;
        }

        public int? Run(string[] args)
        {
            int? exitCode = null;

            foreach (var argument in args ?? Array.Empty<string>())
            {
                if (!string.IsNullOrEmpty(argument) && argument.StartsWith(CustomExtensionManager.ExtensionProtocol, true, CultureInfo.InvariantCulture))
                {
                    exitCode = ProtocolHandlerManager.Process(argument) ?? exitCode;
                }
            }

            return exitCode;
        }
    }
}
