using System;
using System.Linq;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client;

public partial class SelectCyberArkSafeViewController
{
	private const int SafesPerPage = 50;

	/// <summary>
	/// Loads the page pageNumber (from zero) of the safes matching searchValue into the list; totalPages
	/// becomes the last page's number. A failed fetch leaves the list empty and the page count as it was.
	/// </summary>
	private void RefreshData()
	{
		Kernel.UIService.ShowWaitProgress(MsgResources.LoadingSafeList);
		try
		{
			safeArrayController.Clear();
			var (safes, resultCount) = CyberArkManager.GetSafes(context, SafesPerPage, pageNumber * SafesPerPage, searchValue ?? string.Empty);
			if (safes == null)
			{
				return;
			}

			cyberArkSafeCache = new SortableBindingList<CyberArkSafe>(safes.ToList());
			safeArrayController.AddRange(safes.Select(safe => new CyberArkSafeModel(Engine, safe)));

			var pages = (int)Math.Ceiling((decimal)(resultCount ?? 0) / SafesPerPage);
			totalPages = Math.Max(pages - 1, 0);
			PageValue = (pageNumber + 1) + " / " + Math.Max(pages, 1);
		}
		finally
		{
			Kernel.UIService.HideWaitProgress();
		}
	}
}
