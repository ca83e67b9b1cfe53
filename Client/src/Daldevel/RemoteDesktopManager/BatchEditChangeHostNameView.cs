/*
 * Gives the host-name controller a concrete view type that its View property casts to; nothing is
 * added beyond the two native constructors.
 */
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditChangeHostNameView")]
    public class BatchEditChangeHostNameView : Client.BaseView
    {
        #region Constructors

        public BatchEditChangeHostNameView(System.IntPtr handle)
            : base(handle)
        {

        }

        /// <summary>
        /// Runs when the view is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public BatchEditChangeHostNameView(NSCoder coder)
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
