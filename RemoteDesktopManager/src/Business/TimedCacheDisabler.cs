using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Turns a cache off for the lifetime of a using block and back on at disposal; a null cache is
	/// ignored.
	/// </summary>
	public class TimedCacheDisabler<T> : IDisposable
	{
		private readonly TimedCache<T> timedCache;

		public TimedCacheDisabler(TimedCache<T> timedCache)
		{
			this.timedCache = timedCache;

			timedCache?.DisableCache();
		}

		/// <summary>
		/// Enables the cache even if it was already disabled before this object was created.
		/// </summary>
		public void Dispose()
		{
			timedCache?.EnableCache();
		}
	}

	public static class TimedCacheSettings
	{
		/// <summary>
		/// If set to true this will disable all TimedCache
		/// </summary>
		public static Func<bool> KillSwitch { get; set; }
	}
}
