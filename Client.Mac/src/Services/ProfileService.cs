using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;
using Core;

namespace Daldevel.RemoteDesktopManager.Services
{
#region ProfileService
	/// <summary>
	/// Every profiling call forwards to the static ProfileManager, so all ProfileService instances
	/// share one profiler state.
	/// </summary>
	public partial class ProfileService : IProfileService
	{
		public ProfileService()
		{
		}

		/// <summary>
		/// Returns the fixed string "CLEAR".
		/// </summary>
		public string CLEAR
		{
			get { return "CLEAR"; }
		}

		#region IService Implementation

		public string ServiceName
		{
			get { return "ProfileService"; }
		}

		#endregion

		#region IProfileService Implementation

		/// <summary>
		/// Get whether the profile feature is enabled
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return ProfileManager.IsEnabled;
			}
		}

		/// <summary>
		/// Gets whether the remote profiler feature is enabled
		/// </summary>
		public bool IsRemoteEnabled
		{
			get
			{
				return ProfileManager.IsRemoteEnabled;
			}
		}

		/// <summary>
		/// Gets the profiling viewer window if enabled.
		/// </summary>
		public IProfilingViewer Viewer
		{
			get
			{
				return ProfileManager.Viewer;
			}
			set => ProfileManager.Viewer = (ProfilingViewerWindowController)value;
		}

		/// <summary>
		/// Gets whether profile level is enable.
		/// </summary>
		/// <param name="level">The level to evaluate.</param>
		public bool IsProfilerLevel(ProfilerLevel level)
		{
			return ProfileManager.IsProfilerLevel(level);
		}

		/// <summary>
		/// Logs the text with the profiler.
		/// </summary>
		/// <param name="text">Text to be logged.</param>
		/// <param name="level">The profiling level to log the text.</param>
		public void LogDebug(string text, ProfilerLevel level = ProfilerLevel.MESSAGE_INFORMATION)
		{
			ProfileManager.LogDebug(text, level);
		}

		/// <summary>
		/// Shows the time of the profile timer since the start stop or since the last show line.
		/// </summary>
		/// <param name="name">The name of the timer.</param>
		public void ShowProfileTime(string name)
		{
			ProfileManager.ShowProfileTime(name);
		}

		/// <summary>
		/// Shows the result windows of the list of profiling.
		/// </summary>
		public void ShowProfiles()
		{
			ProfileManager.ShowProfiles();
		}

		/// <summary>
		/// Shows the profiler viewer.
		/// Will work if the profiler viewer is enabled (rdm.ini).
		/// </summary>
		public void ShowViewer()
		{
			ProfileManager.ShowViewer();
		}

		/// <summary>
		/// Starts the profile.
		/// </summary>
		/// <param name="name">Name of the profile.</param>
		public void StartProfile(string name)
		{
			ProfileManager.StartProfile(name);
		}

		/// <summary>
		/// Sets a flag for a profile timer.
		/// </summary>
		/// <param name="name">The name of the timer.</param>
		public void StartProfileLine(string name)
		{
			// Pair with StopProfileLine using the same name, since the name identifies the timer
			// flag.
			ProfileManager.StartProfileLine(name);
		}

		/// <summary>
		/// Stops the profile.
		/// </summary>
		/// <param name="name">The name of the profile.</param>
        /// <param name="debugOnly">Used to restrict to profilers with debug level equal or less than current profiler level otherwise all profilers will stop and display</param>
		public void StopProfile(string name, bool debugOnly)
		{
			ProfileManager.StopProfile(name, debugOnly);
		}

		/// <summary>
		/// Removes the profile timer flag.
		/// </summary>
		/// <param name="name">The name of the timer.</param>
		public void StopProfileLine(string name)
		{
			ProfileManager.StopProfileLine(name);
        }

        #endregion
    }
    #endregion
}
