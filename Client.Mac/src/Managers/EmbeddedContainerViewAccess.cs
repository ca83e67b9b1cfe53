using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The ID of the entry an embedded tab hosts, as the session menu matches tabs to entries.
	/// </summary>
	public static class EmbeddedContainerViewAccess
	{
		extension(IEmbeddedContainerView view)
		{
			public Guid ConnectionID => view.Connection?.ID ?? Guid.Empty;
		}
	}
}
