#pragma warning disable 1591

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class PromptAuthenticationViewController
	{
		[Outlet]
		AppKit.NSCollectionView cvQuestions { get; set; }

		[Outlet]
		Client.HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (cvQuestions != null)
			{
				cvQuestions.Dispose();
				cvQuestions = null;
			}
		}
	}
}
#pragma warning restore 1591
