using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	partial class PromptAuthenticationView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class PromptAuthenticationViewController
	{
		[Outlet]
		NSCollectionView cvQuestions { get; set; }

		[Outlet]
		HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}

			if (cvQuestions != null) {
				cvQuestions.Dispose ();
				cvQuestions = null;
			}
		}
	}
}
