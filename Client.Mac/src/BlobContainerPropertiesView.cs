/*
 * Managed wrapper for the view that the blob container properties controller loads from its nib;
 * it adds no behaviour of its own.
 */
using System;

using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BlobContainerPropertiesView")]
    public partial class BlobContainerPropertiesView : BaseView
    {
        /// <summary>
        /// Used when the runtime wraps an existing native view instance by its handle.
        /// </summary>
        public BlobContainerPropertiesView (IntPtr handle) : base (handle)
		{
		}

        /// <summary>
        /// Called when created from UnmanagedCode
        /// </summary>
        /// <param name="coder">Coder.</param>
        [Export("initWithCoder:")]
		public BlobContainerPropertiesView(NSCoder coder) : base(coder)
		{
		}
	}
}
