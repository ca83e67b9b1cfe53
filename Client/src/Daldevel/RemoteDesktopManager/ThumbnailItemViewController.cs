/*
 * A view controller for a thumbnail item. It loads the ThumbnailItemView nib and exposes that
 * nib's root view with its concrete type.
 */
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(ThumbnailItemViewController))]
    public partial class ThumbnailItemViewController : BaseViewController
    {
        public ThumbnailItemViewController (NativeHandle handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public ThumbnailItemViewController (NSCoder coder) : base (coder)
        {
        }
        
        /// <summary>
        /// Loads the nib named "ThumbnailItemView" from the main bundle.
        /// </summary>
        public ThumbnailItemViewController (ConnectionEngine engine) : base(engine, "ThumbnailItemView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The cast holds only when the nib's root view is a ThumbnailItemView.
        /// </summary>
        public new ThumbnailItemView View => (ThumbnailItemView)base.View;
    }
}
