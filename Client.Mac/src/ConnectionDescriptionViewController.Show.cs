using AppKit;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	public partial class ConnectionDescriptionViewController
	{
		/// <summary>
		/// Shows the entry's description once the previous one is popped: its page when the entry has a
		/// description address, else its text. With no entry nothing is shown over the view's own text.
		/// </summary>
		private void ShowDescriptionView()
		{
			if (ConnectionModel == null)
				return;

			NSView descriptionView = string.IsNullOrEmpty(lastDescriptionUrl) ? descriptionTextScrollView : descriptionWebView;
			View.PushChildView(descriptionView, RDMChildViewAnimationEffect.None, null);
		}
	}
}
