/*
 * A nib-backed view for the single-name prompt; NewNameViewController drives its header, label and
 * text value.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;

    using AppKit;

    using Foundation;

    [Register("NewNameView")]
    public class NewNameView : Client.BaseView
    {
        #region Constructors

        public NewNameView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public NewNameView(NSCoder coder)
            : base(coder)
        {
        }

        #endregion

        /// <summary>
        /// No outlets are declared on this view, so there is nothing to release.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }
}
