/*
 * Managed wrapper for the view the group selection controller loads from its nib; it adds no
 * behaviour of its own.
 */
using System;

using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SpiceworksSelectGroup")]
    public partial class SpiceworksSelectGroup : BaseView
    {
        #region Constructors

        /// <summary>
        /// Used when the runtime wraps an existing native view instance by its handle.
        /// </summary>
        public SpiceworksSelectGroup (IntPtr handle) : base (handle)
		{
		}

        /// <summary>
        /// Called when created from UnmanagedCode
        /// </summary>
        /// <param name="coder">Coder.</param>
        [Export("initWithCoder:")]
		public SpiceworksSelectGroup(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
}
