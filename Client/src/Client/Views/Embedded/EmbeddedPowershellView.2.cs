/*
 * Hosts a PowerShell terminal inside an embedded connection view. Setup must run first because it
 * creates the terminal, picks its font and working directory and subscribes OnReady; Connect then
 * launches it with the arguments given to the constructor. When the process starts, OnReady
 * focuses the terminal and a background thread waits for the process to exit, then closes the
 * connection unless it is closed already. Close and Disconnect kill the terminal process.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Client.Views.Controls.Terminals;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Pango;
using Daldevel.RemoteDesktopManager.Managers;
using Action=System.Action;

namespace Client.Views.Embedded
{
    public class EmbeddedPowershellView : BaseEmbeddedView
    {
        #region Variables

        /// <summary>
        /// Passed unchanged to terminal.Launch by Connect; may be null.
        /// </summary>
        private readonly string args;
        private EmbeddedPowerShellTerminal terminal;

        #endregion

        #region Constructor

        public EmbeddedPowershellView(EmbeddedConnectionResult result, string processArgs = null) : base(result)
        {
            args = processArgs;
        }

        #endregion

        #region Properties

        public override bool CanTypeClipboard => true;

        #endregion

        #region Methods

        public override void Close()
        {
            base.Close();
            terminal.TerminalProcess.Kill();
        }

        public override bool Connect()
        {
            terminal.Launch(args);
            return true;
        }

        public override void Disconnect()
        {
            base.Disconnect();
            terminal.TerminalProcess.Kill();
        }

        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            base.Setup(connection, mode);
            // A custom font mode uses the connection's font; any other mode uses the global
            // terminal font option.
            terminal = new EmbeddedPowerShellTerminal
            {
                WorkingDirectory = connection.PowerShell.WorkingDirectory,
                Font = FontDescription.FromString(connection.Terminal.FontMode == TerminalFontMode.Custom
                    ? connection.Terminal.Font
                    : OptionManager.Options.Terminal.Font)
            };
            terminal.ProcessStarted += OnReady;

            Add(terminal);
            return true;
        }

        public override void DispatchInput(INPUT[] inputs)
        {
            // Key-up events are skipped; each key-down's scan value is cast to a char and fed to
            // the terminal.
            foreach (INPUT item in inputs)
            {
                if ((item.Data.Keyboard.Flags & Constants.KEYEVENTF_KEYUP) != 0)
                {
                    continue;
                }
                terminal.FeedChild(((char)item.Data.Keyboard.Scan).ToString());
            }
        }

        private void OnReady(Process ps)
        {
            terminal.GrabFocus();
            // A separate thread keeps WaitForExit from blocking; the close call goes through
            // ThreadManager.Invoke.
            new Thread(() =>
            {
                ps.WaitForExit();
                // Skips closing when the result is already closed, as after Close or Disconnect
                // kill the process.
                if (ConnectionResult.IsClosed)
                {
                    return;
                }
                ThreadManager.Invoke(ConnectionResult.Close);
            }).Start();
        }

        #endregion
    }
}
