/*
 * Hosts an embedded PowerShell terminal for a connection. Setup creates the terminal, so it must
 * run before Connect, Disconnect, Close or DispatchInput use it. Connect launches the process with
 * the stored arguments. Once the process starts, OnReady focuses the terminal, and a background
 * thread waits for the process to exit and then closes the connection result on the UI thread
 * unless it is already closed.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Client.Views.Controls.Terminals;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Pango;

namespace Client.Views.Embedded
{
	public class EmbeddedPowershellView : BaseEmbeddedView
	{
		/// <summary>
		/// Key-release flag; DispatchInput skips events that carry it, so each key is sent once.
		/// </summary>
		private const uint KEYEVENTF_KEYUP = 0x0002;

		private readonly string args;
		private EmbeddedPowerShellTerminal terminal;

		public EmbeddedPowershellView(EmbeddedConnectionResult result, string processArgs = null) : base(result)
		{
			this.args = processArgs;
		}

		public override bool CanTypeClipboard => true;

		public override void Close()
		{
			base.Close();
			this.terminal.TerminalProcess.Kill();
		}

        public override bool Connect()
		{
			this.terminal.Launch(this.args);
			return true;
		}

		public override void Disconnect()
		{
			base.Disconnect();
			this.terminal.TerminalProcess.Kill();
		}

		public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
		{
			base.Setup(engine, connection, mode);

			// Uses the connection's own terminal font when its font mode selects it, otherwise the
			// global terminal font option.
			this.terminal = new EmbeddedPowerShellTerminal
			{
				WorkingDirectory = connection.PowerShell.WorkingDirectory,
				Font = FontDescription.FromString(connection.Terminal.FontMode == TerminalFontMode.ConnectionFont ? connection.Terminal.Font : OptionManager.Options.Terminal.Font)
			};

			this.terminal.ProcessStarted += OnReady;

			this.Add(this.terminal);

			return true;
		}
		
		public override void DispatchInput(INPUT[] inputs)
		{
			foreach (var input in inputs)
			{
				var i = input;
				if ((i.Data.Keyboard.Flags & KEYEVENTF_KEYUP) != 0)
				{
					continue;
				}

				// The scan field is cast to a char and sent to the child process as text; for
				// example, a value of 65 feeds "A".
				this.terminal.FeedChild(((char)i.Data.Keyboard.Scan).ToString());
			}
		}

		private void OnReady(Process ps)
		{
			//Grab the input focus
			this.terminal.GrabFocus();

			// WaitForExit blocks, so the wait runs on its own thread.
			new Thread(o =>
			{
				ps.WaitForExit();
				if (this.ConnectionResult.IsClosed)
				{
					return;
				}

				ThreadManager.Invoke(() => this.ConnectionResult.Close());
			}).Start();
		}
    }
}
