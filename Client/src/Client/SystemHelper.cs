using System;
using System.IO;
using Foundation;
using Daldevel.RemoteDesktopManager;

namespace Client
{
	/// <summary>
	/// The macOS release the application runs on, the releases the views compare it with, and the
	/// wait state shown while a long load runs.
	/// </summary>
	public static class SystemHelper
	{
		public static readonly Version OSXYosemite = new Version(10, 10);
		public static readonly Version MacOSSierra = new Version(10, 12);
		public static readonly Version MacOSCatalina = new Version(10, 15);
		public static readonly Version MacOSBigSur = new Version(11, 0);
		public static readonly Version MacOSBigSur11_3 = new Version(11, 3);

		public static Version GetOSXVersion() => Environment.OSVersion.Version;

		/// <summary>
		/// The bundle's Contents/MacOS folder, where the executable and its tools live.
		/// </summary>
		public static string GetContentFolder() => Path.GetDirectoryName(NSBundle.MainBundle.ExecutablePath);

		public static void SetWaitCursor(string message) => Kernel.UIService.ShowWaitProgress(message);

		public static void ResetDefaultCursor() => Kernel.UIService.HideWaitProgress();
	}
}
