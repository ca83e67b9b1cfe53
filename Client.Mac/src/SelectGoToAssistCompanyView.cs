/*
 * Managed wrapper for the view that the company selection controller loads from its nib; it has no
 * behaviour of its own.
 */
using System;

using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectGoToAssistCompanyView")]
    public partial class SelectGoToAssistCompanyView : BaseView
    {
        /// <summary>
        /// Used when the runtime wraps an existing native view instance by its handle.
        /// </summary>
        public SelectGoToAssistCompanyView (IntPtr handle) : base (handle)
		{
		}

        /// <summary>
        /// Called when created from UnmanagedCode
        /// </summary>
        /// <param name="coder">Coder.</param>
        [Export("initWithCoder:")]
		public SelectGoToAssistCompanyView(NSCoder coder) : base(coder)
		{
		}
	}
}
