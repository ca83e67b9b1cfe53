using System;
using System.Runtime.InteropServices;
using System.Timers;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Reports how long the user has left the machine idle. Once started, it checks every ten
	/// seconds and raises ApplicationIdle while the idle time is above zero.
	/// </summary>
	public static class ApplicationIdleTimer
	{
		public class ApplicationIdleEventArgs : EventArgs
		{
			public ApplicationIdleEventArgs(TimeSpan idleDuration)
			{
				IdleDuration = idleDuration;
			}

			public TimeSpan IdleDuration { get; }
		}

		public delegate void ApplicationIdleEventHandler(ApplicationIdleEventArgs e);

		// kCGEventSourceStateCombinedSessionState and kCGAnyInputEventType.
		private const int CombinedSessionState = 0;
		private const uint AnyInputEventType = uint.MaxValue;

		private static Timer timer;

		public static event ApplicationIdleEventHandler ApplicationIdle;

		[DllImport("/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices")]
		private static extern double CGEventSourceSecondsSinceLastEventType(int stateID, uint eventType);

		/// <summary>
		/// Milliseconds since the last keyboard or mouse event; 0 where the system can't tell.
		/// </summary>
		public static long GetIdleTime()
		{
			try
			{
				return (long)(CGEventSourceSecondsSinceLastEventType(CombinedSessionState, AnyInputEventType) * 1000);
			}
			catch (DllNotFoundException)
			{
				return 0;
			}
			catch (EntryPointNotFoundException)
			{
				return 0;
			}
		}

		public static void Start()
		{
			if (timer != null)
			{
				return;
			}

			timer = new Timer(10000) { AutoReset = true };
			timer.Elapsed += (sender, e) =>
			{
				var idleTime = GetIdleTime();
				if (idleTime > 0)
				{
					ApplicationIdle?.Invoke(new ApplicationIdleEventArgs(TimeSpan.FromMilliseconds(idleTime)));
				}
			};
			timer.Start();
		}
	}
}
