using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class DataSourceDiagnosticWindowController
	{
		/// <summary>
		/// Lists the folders the data source holds more than once (the diagnostic service finds them), one row
		/// per duplicate, as the Linux diagnostic window does; the list is shown on the main thread like the
		/// other results.
		/// </summary>
		void AnalyseDuplicateGroups()
		{
			duplicateGroupList.Clear();
			duplicateGroupList.AddRange(DiagnosticManager.AnalyseDuplicateGroups().Select(connection => new SessionGroupDetails
			{
				ID = connection.ID.ToString(),
				Name = connection.Name,
				GroupName = connection.Group,
			}));

			ThreadManager.Invoke(() =>
			{
				acDuplicateFolders.Content = NSArray.FromNSObjects(duplicateGroupList.ToArray());
			});
		}
	}
}
