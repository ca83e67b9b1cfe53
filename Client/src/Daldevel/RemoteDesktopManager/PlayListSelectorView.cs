/*
 * Nib-backed view for the play list selector, registered with Objective-C and adding no behavior
 * to BaseView.
 */
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PlayListSelectorView")]
    public class PlayListSelectorView : BaseView
    {
        #region Constructors

        public PlayListSelectorView(System.IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PlayListSelectorView(NSCoder coder) : base(coder)
        {
		}
		#endregion
	}
}
