/*
 * Managed wrapper for a view loaded from a nib, built either around an existing native handle or
 * by decoding it from an archive; it has no behaviour of its own.
 */
using System;

using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectGoToAssistComputerView")]
    public partial class SelectGoToAssistComputerView : BaseView
    {
        #region Constructors

        public SelectGoToAssistComputerView (IntPtr handle) : base (handle)
		{
		}

        /// <summary>
        /// Called when created from UnmanagedCode
        /// </summary>
        /// <param name="coder">Coder.</param>
        [Export("initWithCoder:")]
		public SelectGoToAssistComputerView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
}
