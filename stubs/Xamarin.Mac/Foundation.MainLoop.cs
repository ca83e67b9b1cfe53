// Stand-in for the main thread's run loop that NSApplication.Main turns on macOS. No window server sends events
// here: the loop runs what is scheduled on the main thread (timers made there and the work sent to it) until
// NSApplication.Terminate stops it.
using System.Runtime.ExceptionServices;

namespace Foundation
{
	/// <summary>
	/// The main thread's run loop: NSApplication.Main turns it on the thread that called it. Work is run in the order it
	/// falls due; an exception thrown by work nobody waits for is reported and the loop goes on, as AppKit reports an
	/// exception raised while it dispatches.
	/// </summary>
	static class MainLoop
	{
		static readonly object gate = new();
		static readonly PriorityQueue<Action, (DateTime due, long order)> work = new();
		static long order;
		static int threadId = -1;
		static bool stopping;

		/// <summary>Set once NSApplication.Main has begun: the thread that called it is the main thread from then on.</summary>
		internal static bool Started => threadId != -1;

		/// <summary>Set while the loop turns (after the launch).</summary>
		internal static bool Running { get; private set; }

		internal static bool IsMainThread => Environment.CurrentManagedThreadId == threadId;

		internal static void Start() => threadId = Environment.CurrentManagedThreadId;

		internal static void Post(Action action, TimeSpan delay = default)
		{
			lock (gate)
			{
				work.Enqueue(action, (DateTime.UtcNow + delay, order++));
				Monitor.PulseAll(gate);
			}
		}

		/// <summary>Runs the action on the main thread and waits for it, its exception thrown to the caller; at once
		/// when called there or when no loop turns.</summary>
		internal static void Invoke(Action action)
		{
			if (!Running || IsMainThread)
			{
				action();
				return;
			}

			ExceptionDispatchInfo error = null;
			using var done = new ManualResetEventSlim();
			Post(() =>
			{
				try { action(); }
				catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
				finally { done.Set(); }
			});
			done.Wait();
			error?.Throw();
		}

		/// <summary>Queued for the loop's next turn once Main has begun; else at once, since no loop will turn.</summary>
		internal static void BeginInvoke(Action action)
		{
			if (Started)
			{
				Post(action);
			}
			else
			{
				action();
			}
		}

		/// <summary>Turns the loop until Stop.</summary>
		internal static void Run()
		{
			Running = true;
			while (true)
			{
				Action next;
				lock (gate)
				{
					while (true)
					{
						if (stopping)
						{
							stopping = false;
							Running = false;
							return;
						}

						if (work.TryPeek(out _, out var key))
						{
							var wait = key.due - DateTime.UtcNow;
							if (wait <= TimeSpan.Zero)
							{
								next = work.Dequeue();
								break;
							}

							Monitor.Wait(gate, wait);
						}
						else
						{
							Monitor.Wait(gate);
						}
					}
				}

				try
				{
					next();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
				}
			}
		}

		/// <summary>Ends the loop's turning (nothing to stop before Main has begun).</summary>
		internal static void Stop()
		{
			if (!Started)
			{
				return;
			}

			lock (gate)
			{
				stopping = true;
				Monitor.PulseAll(gate);
			}
		}
	}
}
