using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	public partial class UIService
	{
		/// <summary>
		/// The embedded tab that hosts the entry's session, or null when none is open.
		/// </summary>
		public static IEmbeddedContainerView GetEmbeddedContainerFromConnection(Connection connection)
		{
			return EmbeddedViewManager.GetFormConnectionContainer(connection) as IEmbeddedContainerView;
		}
	}
}
