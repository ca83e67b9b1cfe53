using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How the entry editor ended: Edited when the entry was saved.
	/// </summary>
	public class ConnectionEditorResult : IConnectionEditorResult
	{
		public bool Edited { get; set; }
	}
}
