/*
 * The concrete view type behind the connection-selection controller, which casts its base View to
 * this class; it carries no outlets or logic of its own.
 */
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectConnectionsWithCheckBoxView")]
    public class SelectConnectionsWithCheckBoxView : Client.BaseView
    {
        #region Constructors

        public SelectConnectionsWithCheckBoxView(System.IntPtr handle)
            : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public SelectConnectionsWithCheckBoxView(NSCoder coder)
            : base(coder)
        {

        }

        #endregion

        #region Outlets

        void ReleaseDesignerOutlets()
        {
        }

        #endregion
	}
}
