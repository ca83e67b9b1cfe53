using System;
using AppKit;
using Core;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Locking the user interface behind the wait window (MessageBox's), as GlobalManager.AsyncLockUI asks.
	/// </summary>
	public static partial class DialogHelper
	{
		/// <summary>
		/// Shows the wait window until Unlock.
		/// </summary>
		public static void Lock(string title)
		{
			Client.MessageBox.ShowWaitProgress(title);
		}

		/// <summary>
		/// Shows the wait window after the delay (seconds), unless Unlock came first.
		/// </summary>
		public static void Lock(string title, int secondDelay)
		{
			Client.MessageBox.ShowWaitProgress(title, secondDelay * 1000);
		}

		public static void Lock(Action action, string title)
		{
			Client.MessageBox.ShowWaitProgress(title, action, null);
		}

		public static void Lock(NSWindow owner, Action action, string title)
		{
			Client.MessageBox.ShowWaitProgress(title, action, owner);
		}

		public static void Lock(Action<IWaitProgressWindow> action, int delay, string title)
		{
			Lock(null, action, delay, title);
		}

		/// <summary>
		/// Runs the action behind a wait window that shows only once the delay (milliseconds) has passed
		/// while the action still runs; the action reports its progress through the window.
		/// </summary>
		public static void Lock(NSWindow owner, Action<IWaitProgressWindow> action, int delay, string title)
		{
			using var controller = new WaitProgressWindowController(0, title);
			var running = true;
			using var timer = new System.Threading.Timer(_ => NSApplication.SharedApplication.BeginInvokeOnMainThread(() =>
			{
				if (running)
				{
					controller.ShowWindow(owner);
				}
			}), null, Math.Max(0, delay), System.Threading.Timeout.Infinite);

			try
			{
				action?.Invoke(controller);
			}
			finally
			{
				running = false;
				controller.Close();
			}
		}

		public static void Unlock()
		{
			Client.MessageBox.HideWaitProgress();
		}
	}
}
