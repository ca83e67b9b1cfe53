using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// What the entry editor opens on and how: the entry, whether it is new or a template, and how
	/// the edited entry goes back (replaced, added, tree updated).
	/// </summary>
	public class ConnectionEditorParameters : IConnectionEditorParameters
	{
		public Connection Connection { get; set; }

		public ConnectionEditMode ConnectionEditMode { get; set; }

		public ConnectionEditMethod ConnectionEditMethod { get; set; }

		public bool IsNew { get; set; }

		public bool IsTemplate { get; set; }

		public bool LocalTemplate { get; set; }

		public bool ShowSidebar { get; set; }

		/// <summary>
		/// Whether the type of the entry may be changed in the editor; it may not unless asked.
		/// </summary>
		public bool CanChangeType { get; set; }

		public ConnectionOverrideMode ConnectionOverrideMode { get; set; }

		/// <summary>
		/// The editor edits one of the user's own credentials (My account settings), as these say.
		/// </summary>
		public bool IsMyDefaultCredentialsMode { get; set; }

		public bool IsMyDefaultPrivateKeyMode { get; set; }

		public bool IsMyPrivilegedCredentialsMode { get; set; }

		public MyAccountSettingsCredentialMode MyAccountSettingsCredentialMode { get; set; } = MyAccountSettingsCredentialMode.Disable;

		/// <summary>
		/// The general tab is shown unless turned off.
		/// </summary>
		public bool ShowGeneralTab { get; set; } = true;
	}
}
