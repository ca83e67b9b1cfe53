using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	public partial class ProfileService
	{
		/// <summary>
		/// indentMessage indents the text by a tab; force writes it to an open viewer whatever the profiler level.
		/// </summary>
		public void LogDebug(string text, ProfilerLevel level, bool indentMessage, bool force = false)
		{
			if (indentMessage)
			{
				text = "\t" + text;
			}

			if (force && ProfileManager.Visible)
			{
				ProfileManager.Viewer.LogProfiler(text);
				return;
			}

			ProfileManager.LogDebug(text, level);
		}
	}
}
