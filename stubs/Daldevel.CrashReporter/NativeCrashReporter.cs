// Stand-in for the maker's native crash reporter, which is not to be had. The real one catches native crashes
// (signals) and reports them; this one only keeps whether reporting is on, so the start and the shutdown run.
// Managed exceptions are not its business: the start routes them to its own error handler.

namespace Client
{
	public static class NativeCrashReporter
	{
		public static bool IsEnabled { get; private set; }

		public static void Enable() => IsEnabled = true;

		public static void Disable() => IsEnabled = false;
	}
}
